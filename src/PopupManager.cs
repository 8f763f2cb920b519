using UnityEngine;


/// <summary>
/// Only one popup is shown at a time. Every Show method does nothing while a popup is active, and
/// the flag clears only when the popup calls PopupClosed.
/// </summary>
public class PopupManager : MonoBehaviour
{
	//
	// Variables assigned through Unity inspector
	public PopupMessagePanel popupMsgOkPanel;
	public PopupMessagePanel popupMsgCancelOkPanel;
	public PopupAchievements popupAchievementsPanel;
	public PopupBuyShopItem popupBuyItemPanel;
	public PopupCharityHearts popupCharityHeartsPanel;
	public PopupCouponCodes popupCouponCodesPanel;
	public PopupOptions popupOtionsPanel;
	

	//
	// Internal variables - Do not assign through Unity inspector
	public static PopupManager instance;
	private bool isPopupPanelActive;
	private eGuiState currentGuiState = eGuiState.NORMAL;


	public eGuiState CurrentGuiState { get { return currentGuiState; } }

	#region Unity Events

	/// <summary>
	/// Event called when the 'Help' button is pressed.
	/// </summary>
	public void OnHelpEvent()
	{
		switch ( currentGuiState )
		{
		// Help toggles between NORMAL and HELP. Any other state resets to NORMAL.
		case eGuiState.NORMAL : currentGuiState = eGuiState.HELP; break;
		case eGuiState.HELP : currentGuiState = eGuiState.NORMAL; break;
		default: currentGuiState = eGuiState.NORMAL; break;
		}
	}

	/// <summary>
	/// Method sets the current state of the GUI.
	/// </summary>
	/// <param name="state"></param>
	public void SetMenuState( eGuiState state )
	{
		// Only NORMAL and HELP are accepted, and anything else is stored as NORMAL.
		switch ( state )
		{
		case eGuiState.NORMAL : 
		case eGuiState.HELP : 
				currentGuiState = state;
				break;

		default: 
				currentGuiState = eGuiState.NORMAL;
				break;
		}
	}

	#endregion

	/// <summary>
	/// Method called from the popup panel when closing. Used to set the popup active flag.
	/// </summary>
	public void PopupClosed()
	{
		isPopupPanelActive = false;
	}

	/// <summary>
	/// Method returns a bool value in regards to a popup panel being active, if so no other event will occur
	/// </summary>
	/// <returns></returns>
	internal bool GetPopupPanelActive()
	{
		return isPopupPanelActive;
	}

	/// <summary>
	/// Method shows a popup panel with an 'ok' button.
	/// </summary>
	/// <param name="target"></param>
	/// <param name="message"></param>
	public void ShowMessageOk( IPopupPanel target, string message )
	{
		if ( IgnoreCallForPopupPanel( message ) )
		{
			return;
		}

		// Showing a popup always leaves help mode.
		currentGuiState = eGuiState.NORMAL;
		// The flag is set before the panel is shown, so any show request made during
		// OnShowPanelEvent is ignored.
		isPopupPanelActive = true;
		popupMsgOkPanel.OnShowPanelEvent( target, message );
	}

	public void ShowMessageOk( IPopupPanel target, string message, float fontSize )
	{
		if ( IgnoreCallForPopupPanel( message ) )
		{
			return;
		}

		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupMsgOkPanel.OnShowPanelEvent( target, message, fontSize );
	}

	public void ShowMessagesOk( IPopupPanel target, string message01, string message02 )
	{
		// Only the first message is checked, so the second may be empty.
		if ( IgnoreCallForPopupPanel( message01 ) )
		{
			return;
		}

		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupMsgOkPanel.OnShowPanelEvent( target, message01, message02, string.Empty );
	}

	/// <summary>
	/// Method shows a popup panel with a 'cancel' & 'ok' button.
	/// </summary>
	/// <param name="target"></param>
	/// <param name="message"></param>
	public void ShowMessageCancelOk( IPopupPanel target, string message )
	{
		if ( IgnoreCallForPopupPanel( message ) )
		{
			return;
		}
		
		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupMsgCancelOkPanel.OnShowPanelEvent( target, message );
	}

	public void ShowMessageCancelOk( IPopupPanel target, string message, float fontSize )
	{
		if ( IgnoreCallForPopupPanel( message ) )
		{
			return;
		}
		
		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupMsgCancelOkPanel.OnShowPanelEvent( target, message, fontSize );
	}

	/// <summary>
	/// Method to show the achievements popup panel.
	/// </summary>
	/// <param name="target"></param>
	public void ShowAchievementsPanel( IPopupPanel target )
	{
		// Panels without text skip the message check and test only the active flag.
		if ( true == isPopupPanelActive )
		{
			return;
		}

		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupAchievementsPanel.OnShowPanelEvent( target );
	}

	/// <summary>
	/// Method to show the buy item popup panel.
	/// </summary>
	/// <param name="target"></param>
	/// <param name="itemDescription"></param>
	/// <param name="itemName"></param>
	public void ShowBuyItemPanel( IPopupPanel target, eShoppingCategory shopCategory, string itemDescription, string itemName, string itemPrice )
	{
		if ( true == isPopupPanelActive )
		{
			return;
		}
		
		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupBuyItemPanel.OnShowPanelEvent( target, shopCategory, itemDescription, itemName, itemPrice );
	}

	/// <summary>
	/// Method to show the charity hearts popup panel.
	/// </summary>
	/// <param name="target"></param>
	public void ShowCharityHeartsPanel( IPopupPanel target )
	{
		if ( true == isPopupPanelActive )
		{
			return;
		}
		
		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupCharityHeartsPanel.OnShowPanelEvent( target );
	}

	/// <summary>
	/// Method to show the coupon codes popup panel.
	/// </summary>
	/// <param name="target"></param>
	public void ShowCouponCodesPanel( IPopupPanel target )
	{
		if ( true == isPopupPanelActive )
		{
			return;
		}
		
		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupCouponCodesPanel.OnShowPanelEvent( target );
	}

	/// <summary>
	/// Method to show the options popup panel.
	/// </summary>
	/// <param name="target"></param>
	public void ShowOptionsPanel( IPopupPanel target )
	{
		if ( true == isPopupPanelActive )
		{
			return;
		}
		
		currentGuiState = eGuiState.NORMAL;
		isPopupPanelActive = true;
		popupOtionsPanel.OnShowPanelEvent( target );
	}

	private void OnEnable()
	{
		PopupManager.instance = this;
		// Re-enabling resets the GUI state but leaves isPopupPanelActive unchanged.
		currentGuiState = eGuiState.NORMAL;
	}

	/// <summary>
	/// Method checks calling details of the popup panel and returns TRUE if not valid.
	/// </summary>
	/// <param name="message"></param>
	/// <returns></returns>
	private bool IgnoreCallForPopupPanel( string message )
	{		
		if ( true == isPopupPanelActive )
		{
			return true;
		}

		Dbug.assert( string.Empty != message, "Warning: PopupManager: 'null' message received." );
		// Null and empty messages are both refused, so no popup opens for them.
		if ( null == message || string.Empty == message )
		{
			return true;
		}
		
		return false;
	}
}
