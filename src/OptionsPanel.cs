/*
 * Options panel that drives itself with delegate states run once per frame from Update. Music and
 * sound toggles are filled from PlayerPrefs when Init is entered, and changes go to
 * MainMenuManager only in the normal GUI state. Restoring purchases takes two steps: a cancel/ok
 * popup, then, on OK, an IAP restore with input locked, which ends in DelegateRestoreCompleted.
 * That callback reconciles the gamer pack with its items, shows a result message, unlocks input
 * and clears the popup action.
 */
using UnityEngine;

public class OptionsPanel : EMS_Panel
{
				// Prepare and state machine

	delegate void State();
	/// <summary>
	/// Each state function handles entry on its first call, stays idle while running, and switches
	/// to nextState once an exit has been requested.
	/// </summary>
	State stateInit;
	State stateOptions;
	State stateRestorePurchases;
	
	State currentState;
	State previousState;
	State nextState;
	
	/// <summary>
	/// ChangeState sets bExitingState, and the running state clears it and sets bEnteringState when
	/// it hands over, so the new state runs its entry code on the following frame.
	/// </summary>
	bool bEnteringState;
	bool bExitingState;
	
	public UIStateToggleBtn tglMusicOnOff;
	public UIStateToggleBtn tglSoundOnOff;

	public SpriteText dummyText;
	public UIScrollList scrollListCredits;
	public GameObject pfbListItem;

    float counterInit;

    // POPUP TOOL

    enum ePopupAction
    {
        RESTORE_ITEMS,
        RESTORING_ITEMS,
        NUM_ACTIONS,
        NULL
    };
    /// <summary>
    /// Records which popup is open. RESTORING_ITEMS also marks a restore in progress, and both the
    /// main menu and restore handlers ignore taps while it is set.
    /// </summary>
    ePopupAction currentPopupAction = ePopupAction.NULL;

    public override void OnPopupOkEvent()
    {
        switch (currentPopupAction)
        {
            case ePopupAction.RESTORE_ITEMS:
                {
					Debug.Log("DEBUG - OK RESTORING ITEMS");

					// The callback is registered before the restore starts, so a result that
					// arrives quickly still reaches this panel.
					IAPManager.DelegateRestoreCompleted = DelegateRestoreCompleted;
					IAPManager.instance.RestoreCompletedTransactions();
					
					currentPopupAction = ePopupAction.RESTORING_ITEMS;
					UIManager.instance.LockInput();
                }
                // Returning here skips the reset below, so RESTORING_ITEMS stays set until
                // DelegateRestoreCompleted clears it.
                return;
        }
		// For any other action, OK simply dismisses the popup.
		currentPopupAction = ePopupAction.NULL;
    }

    public override void OnPopupNoEvent()
    {
    }

    public override void OnPopupCancelEvent()
    {
        currentPopupAction = ePopupAction.NULL;
    }

				// Awake function
	void Awake()
	{
		// setup all the states
		stateInit = Init;
		stateOptions = Options;
		stateRestorePurchases = RestorePurchases;
		
		// Starting in Init with bEnteringState true makes the first Update run Init's toggle
		// setup.
		currentState = previousState = nextState = stateInit;
		
		bEnteringState = true;
		bExitingState = false;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if(isStartEventComplete)
		{
			// Enabling the panel again after its start event re-enters Init, so the toggles match
			// PlayerPrefs once more.
			ChangeState(stateInit);
		}
	}

	protected override void Start()
	{
		base.Start();

		// The credits list is filled 0.1 seconds after Start instead of at once.
		Invoke("PopulateScrollList", 0.1f);
	}

	protected override void Update()
	{
		// update state machine
		currentState();
	}

	/// <summary>
	/// Does not switch right away; the running state makes the switch on its next call. From Init,
	/// frame 1 sets up the toggles, frame 2 requests Options, frame 3 switches, and frame 4 runs
	/// Options' entry.
	/// </summary>
	void ChangeState(State newState)
	{
		previousState = currentState;
		nextState = newState;
		
		bEnteringState = false;
		bExitingState = true;
	}
	
	void OnMainMenuEvent()
	{
		if(currentPopupAction==ePopupAction.RESTORING_ITEMS)
			return;
		
		// If the panel is not yet in Options, a tap only moves it there; in Options,
		// isNextPanelSet makes sure GoToPanel is scheduled only once.
		if( currentState == stateOptions )
		{
			if( isNextPanelSet == false )
			{
				isNextPanelSet = true;
				nextPanel = "MainMenuPanel";
				Invoke("GoToPanel", 0.1f);
			}
		}
		else
		{
			ChangeState(stateOptions);
		}
		
		scrollListCredits.ScrollToItem(5, 0.0f);
	}

	void OnRestorePurchasesEvent()
	{
        if (currentPopupAction == ePopupAction.RESTORING_ITEMS)
            return;
		
        Debug.Log("Restoring Purchases");
        currentPopupAction = ePopupAction.RESTORE_ITEMS;
        PopupManager.instance.ShowMessageCancelOk(this, TextManager.GetText("MSG_RESTORE_PREVIOUS_PURCHASES") );
	}
	
	/// <summary>
	/// The credits text is built in dummyText, and its DisplayString becomes the single item in the
	/// scroll list.
	/// </summary>
	void PopulateScrollList()
	{
		scrollListCredits.ClearList(false);
		
		dummyText.Text = TextManager.GetText("MSG_CREDITS");
		dummyText.Text += "\n";
		dummyText.Text += TextManager.GetText("MSG_CREDITS2");
		dummyText.Text += "\n\nv1.0.0";
		
		string ticker = dummyText.DisplayString;
		scrollListCredits.CreateItem(pfbListItem, ticker);
		scrollListCredits.ScrollToItem(5, 0.0f);
	}

	void OnMusicOnOffEvent()
	{
		// Outside the normal GUI state the tap is not applied; a popup is shown and the toggle is
		// set back to the opposite of its current state.
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			if(tglMusicOnOff.StateNum == 0)
			{
				MainMenuManager.instance.SetMusicOn(false);
			}
			else
			{
				MainMenuManager.instance.SetMusicOn(true);
			}
		}
		else
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("NULL"));
			
			// reset the music toggle
			if(tglMusicOnOff.StateNum == 0)
			{
				tglMusicOnOff.SetToggleState( 1 );
			}
			else
			{
				tglMusicOnOff.SetToggleState( 0 );
			}
		}
	}
	
	void OnSoundOnOffEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			if(tglSoundOnOff.StateNum == 0)
			{
				MainMenuManager.instance.SetSoundOn(false);
			}
			else
			{
				MainMenuManager.instance.SetSoundOn(true);
			}
		}
		else
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("NULL"));
			if(tglSoundOnOff.StateNum == 0)
			{
				tglSoundOnOff.SetToggleState( 1 );
			}
			else
			{
				tglSoundOnOff.SetToggleState( 0 );
			}
		}
	}

	/// <summary>
	/// On success, owning the pack forces both of its items to 1, and otherwise owning both items
	/// grants the pack. Inventory is saved only when something changed. On failure, only FAILED and
	/// NO_CONNECTION show a message. Input is unlocked and the action cleared in every case.
	/// </summary>
	public void DelegateRestoreCompleted(bool isSuccess, eIAPReturnCode errorCode)
    {
		if (isSuccess)
        {
			Debug.Log("DelegateRestoreCompleted ... Success!");
			
			// Handle Gamer Pack Specific Unlock Code
			InventoryItem level01 = IAPManager.instance.GetInventoryItem( eShoppingItemLevels.SHARK_EYE_MOUNTAIN.ToString() );
			InventoryItem fairy01 = IAPManager.instance.GetInventoryItem( eShoppingItemFairies.STELLA.ToString() );
			InventoryItem pack01 = IAPManager.instance.GetInventoryItem( eShoppingItemPacks.GAMER_PACK1.ToString() );
			
			// If we have the pack, make sure everything in it is unlocked
			if( pack01.CurrentQuantity >= 1 )
			{
				level01.CurrentQuantity = 1;
				fairy01.CurrentQuantity = 1;
				IAPManager.instance.SaveInventory();
			}
			// If the user has purchased everything in the pack individually, unlock the pack
			// Items only have a quantity of one right now but this allows for possibly more
			else if( level01.CurrentQuantity >= 1 && fairy01.CurrentQuantity >= 1 )
			{
				pack01.CurrentQuantity = 1;
				IAPManager.instance.SaveInventory();
			}
			
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_RESTORE_PURCHASES_SUCCESS") );
		}
		else
		{
            Debug.Log("DelegateRestoreCompleted ... Failure!");
            if (errorCode == eIAPReturnCode.FAILED)
            {
                PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_RESTORE_PURCHASES_FAILURE"));
            }
            else if (errorCode == eIAPReturnCode.NO_CONNECTION)
            {
                PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_NOT_AVAILABLE"));
            }
		}
		
		UIManager.instance.UnlockInput();
        currentPopupAction = ePopupAction.NULL;
    }

	// State FUNCTION: Init()
	// Start. Initalizes all objects.
	void Init()
	{	
		// The toggle entry code runs once; a missing MusicOn or SoundOn key reads as 0, which sets
		// the toggle off.
		if( bEnteringState )
		{
			bEnteringState = false;
			
			// Music On Off Toggle
			if(PlayerPrefs.GetInt("MusicOn") > 0)
			{
				tglMusicOnOff.SetToggleState( 1 );
			}
			else
			{
				tglMusicOnOff.SetToggleState( 0 );
			}
			
			// Sound On Off Toggle
			if(PlayerPrefs.GetInt("SoundOn") > 0)
			{
				tglSoundOnOff.SetToggleState( 1 );
			}
			else
			{
				tglSoundOnOff.SetToggleState( 0 );
			}
		}
		else if( false == bExitingState )
		{
			ChangeState(stateOptions);
		}
		else
		{
			bEnteringState = true;
			bExitingState = false;
			currentState = nextState;
		}
	}

	// State FUNCTION: Options()
	// Lets the user select options
	void Options()
	{
		// Entering Options unlocks input, and the state then stays here until ChangeState asks to
		// exit.
		if( bEnteringState )
		{
			bEnteringState = false;
			UIManager.instance.UnlockInput();
		}
		else if( bExitingState )
		{
			bEnteringState = true;
			bExitingState = false;
			currentState = nextState;
		}
	}

	// State FUNCTION: RestorePurchases()
	// Restore previously restored purchases
	void RestorePurchases()
	{	
		// Has no entry or running work and only passes control on when asked to exit.
		if( bEnteringState )
		{
			bEnteringState = false;
		}
		else if( bExitingState )
		{
			bEnteringState = true;
			bExitingState = false;
			currentState = nextState;
		}
	}
}
