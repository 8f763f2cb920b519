/*
 * Runs the main menu through a small state machine. Button handlers and popup callbacks set
 * currentState, and Update acts on it once per frame, then drops to IDLE. Restoring purchases goes
 * from a confirmation popup, to OK starting the restore with input locked, to a result message
 * whose OK reopens options. Heart totals live in PlayerPrefs and are shown on enable and after
 * awards. Navigation buttons act only while the popup GUI state is NORMAL.
 */
using UnityEngine;


public class MainMenuPanel : EMS_Panel
{
	enum ePanelState
	{
		ENTER_MENU = 0,
		IDLE,
		OPTIONS,
		RESTORE_ITEMS_REQUEST,
		RESTORE_ITEMS,
		RESTORING_ITEMS,
		
		NUM_STATES = 6,
		NULL
	} ;

    public static MainMenuPanel instance = null;

	public TextMesh		txtSirenixHeartCounter;
	public TextMesh		txtHeartCounter;

	public GameObject	objCouponCodeButton;	
	public GameObject	objOptionsButton;
	public bool			EnableNewsButton;

	/// <summary>
	/// Update ignores NULL, so nothing happens until Start sets ENTER_MENU and the next Update
	/// starts the fade-in.
	/// </summary>
	ePanelState			currentState		= ePanelState.NULL;	

    /// <summary>
    /// The meaning of OK depends on which state raised the popup, so the state is read before it is
    /// changed.
    /// </summary>
    public override void OnPopupOkEvent()
    {	
		switch ( currentState )
		{
		case ePanelState.RESTORE_ITEMS :
			
			switch ( IAPManager.instance.Platform )
			{
			case IAPManager.eIAPPlatform.IOS :
				break;
			}
			
			// The delegate is set before the restore starts so that completion reaches
			// DelegateRestoreCompleted.
			IAPManager.DelegateRestoreCompleted	= new IAPManager.IAPManagerRestoreEventDelegate( DelegateRestoreCompleted );
			IAPManager.instance.				RestoreCompletedTransactions();
			
			// While in RESTORING_ITEMS, the OK on the result message returns to OPTIONS, which
			// reopens the options panel.
			currentState			= ePanelState.RESTORING_ITEMS;
			
			// Input stays locked until DelegateRestoreCompleted unlocks it.
			UIManager.instance.		LockInput	();
			
			break;
			
		case ePanelState.RESTORING_ITEMS :
			currentState			= ePanelState.OPTIONS;
			break;
			
		default :
			currentState = ePanelState.NULL;
			break;
		}	
	}

    public override void OnPopupNoEvent()
    {

    }

    /// <summary>
    /// Cancelling the restore confirmation returns to the options panel, and any other cancel
    /// resets to NULL.
    /// </summary>
    public override void OnPopupCancelEvent()
    {
		switch ( currentState )
		{
		case ePanelState.RESTORE_ITEMS :
			currentState			= ePanelState.OPTIONS;
			break;
			
		default :
			currentState = ePanelState.NULL;
			break;
		}	
    }
	
	public void	OnRestorePurchasesEvent()
	{
		Debug.Log ( "Restoring Purchases" );
		
		// The next Update shows the confirmation popup for this request.
		currentState				= ePanelState.RESTORE_ITEMS_REQUEST; 
	}

	/// <summary>
	/// A missing key counts as 0. For example, stored values of 10 and 3 with 5 awarded become 15
	/// and 8, and the counter shows 15.
	/// </summary>
	public void OnAwardHeartsEvent( int numHearts )
	{
		int		currNumHeartsCollected	= 0;
		int		lastNumHeartsCollected	= 0;
		
		if ( PlayerPrefs.HasKey( "GameInfo_NumHeartsCollected" ) == true )
			currNumHeartsCollected		= PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" );
		
		if ( PlayerPrefs.HasKey( "GameInfo_LastNumHeartsCollected" ) == true )
			lastNumHeartsCollected		= PlayerPrefs.GetInt( "GameInfo_LastNumHeartsCollected" );
		
		currNumHeartsCollected	+= numHearts;
		lastNumHeartsCollected	+= numHearts;
		
		PlayerPrefs.SetInt ( "GameInfo_NumHeartsCollected", 	currNumHeartsCollected 	);
		PlayerPrefs.SetInt ( "GameInfo_LastNumHeartsCollected", lastNumHeartsCollected );
			
		txtHeartCounter.		text 	= currNumHeartsCollected.ToString();
	}
	
	/// <summary>
	/// This panel owns the message, so its OK comes back to OnPopupOkEvent while the state is
	/// RESTORING_ITEMS.
	/// </summary>
	public void DelegateRestoreCompleted( bool isSuccess, eIAPReturnCode ErrorCode )
	
	{	
		switch ( IAPManager.instance.Platform )
		{
		case IAPManager.eIAPPlatform.IOS :
			break;
		}
		
		if ( isSuccess == true )
		{			
			Debug.Log ( "DelegateRestoreCompleted ... Success!" );	
			PopupManager.instance.	ShowMessageOk( this, TextManager.GetText( "MSG_RESTORE_PURCHASES_SUCCESS" ) );
		}
		
		else
		{
			Debug.Log ( "DelegateRestoreCompleted ... Failure!" );		
			PopupManager.instance.	ShowMessageOk( this, TextManager.GetText( "MSG_RESTORE_PURCHASES_FAILURE" ) );
		}
		
		UIManager.instance.		UnlockInput	();		
	}

	/// <summary>
	/// Counters are reloaded on every enable and show "0" when no value has been saved yet.
	/// </summary>
	protected override void OnEnable() 
	{
		base.		OnEnable();
		
		if ( PlayerPrefs.HasKey( "GameInfo_NumHeartsCollected" ) == true )
			txtHeartCounter.					text 	= PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ).ToString();
		
		else
			txtHeartCounter.					text 	= "0";
		
		if ( PlayerPrefs.HasKey( "GameInfo_NumCharityHeartsCollected" ) == true )
			txtSirenixHeartCounter.				text 	= PlayerPrefs.GetInt( "GameInfo_NumCharityHeartsCollected" ).ToString();
		
		else
			txtSirenixHeartCounter.				text 	= "0";
	}

    protected override void Start() 
	{
		base.Start();        
        
		instance			= this;
		
		// Availability is first checked after 0.5 seconds, and CheckSettings reschedules itself
		// every 5 seconds until settings exist.
		Invoke ( "CheckSettings", 0.5f );
			
		currentState		= ePanelState.ENTER_MENU;
    }

	/// <summary>
	/// Each acting state runs once and then changes state, so a popup or transition starts only
	/// once per request.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		switch ( currentState )
		{
		case ePanelState.IDLE :
			break;
		
		case ePanelState.ENTER_MENU :
			TransitionManager.instance.		StartTransition	( TransitionManager.eTransitionType.TT_FADEIN, 0.5f );
					
			currentState					= ePanelState.IDLE;
			break;
		
		case ePanelState.OPTIONS :
			PopupManager.instance.			ShowOptionsPanel( this );
			
			currentState					= ePanelState.IDLE;
			break;
		
		case ePanelState.RESTORE_ITEMS_REQUEST :
			PopupManager.instance.ShowMessageCancelOk( this, TextManager.GetText( "MSG_RESTORE_PREVIOUS_PURCHASES" ) );
			
			// With RESTORE_ITEMS set, the popup's OK or Cancel is handled as the restore
			// confirmation.
			currentState = ePanelState.RESTORE_ITEMS;		
			break;
		}
		
	}


	void OnPlayEvent()
	{
		if ( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{	
			// isNextPanelSet stops repeated taps from scheduling more than one panel change.
			if ( isNextPanelSet == false )
			{
				MainMenuManager.instance.OnButtonClickEvent();
		
				isNextPanelSet	= true;
				nextPanel		= "LevelSelectPanel";
				Invoke ( "GoToPanel", 0f );	
			}
		}
	}
		
	void OnShopEvent()
	{	
		if ( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{	
			if ( isNextPanelSet == false )
			{
				FlurryWrapper.Log( "SHOP_ENTERED" );
					
				MainMenuManager.instance.OnButtonClickEvent();
		
				isNextPanelSet	= true;
				nextPanel		= "ShopPanel";
				Invoke ( "GoToPanel", 0f );	
			}
		}
	}

	void OnAchievementsEvent()
	{
		if ( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{	
			if ( isNextPanelSet == false )
			{
				MainMenuManager.instance.OnButtonClickEvent();
		
				isNextPanelSet	= true;
				nextPanel		= "AchievementsPanel";
				Invoke ( "GoToPanel", 0f );			
			}
		}
	}
		
	void OnOptionsEvent()
	{	
		if ( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{	
			MainMenuManager.instance.OnButtonClickEvent();
		
			// Update shows the options panel on the next frame.
			currentState = ePanelState.OPTIONS;		
		}
	}
	
	void OnCharityHeartsEvent()
	{	
		if ( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{	
			MainMenuManager.instance.OnButtonClickEvent();

			PopupManager.instance.ShowCharityHeartsPanel( null );
		}
	}
	
	void OnCouponCodesEvent()
	{
		if ( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{	
			MainMenuManager.instance.OnButtonClickEvent();
	
			PopupManager.instance.ShowCouponCodesPanel( null );
		}
	}
	
	void CheckSettings ()
	{
		bool		isAvailable;
		
		isAvailable	= WebServiceHandler.instance.SettingsAvailable();
		
		if ( isAvailable == false ) 
		{
			Debug.Log( "No settings yet" );
			Invoke ( "CheckSettings", 5.0f );
			return;
		}
	}
}
