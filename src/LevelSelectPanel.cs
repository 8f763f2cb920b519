/*
 * Drives the level, mode and fairy pickers as a state machine of delegates. Update calls the
 * current state each frame. Each state runs its setup once when entering, swaps in the pending
 * state when exiting, and otherwise does its ongoing work. The selector items call the public
 * On...SelectedEvent methods, which move the machine through level, mode and fairy selection to
 * ExitToGame. ExitToGame saves the choices to PlayerPrefs and loads the loading scene.
 */
using UnityEngine;

public class LevelSelectPanel : EMS_Panel
{
	/// <summary>
	/// Assigned in Start, not Awake, and read by the selector items when they are tapped or
	/// enabled.
	/// </summary>
	public static LevelSelectPanel instance = null;

    /// <summary>
    /// Each state is a parameterless method that Update invokes once per frame.
    /// </summary>
    private delegate void State();
    private State stateInit;
    private State stateLevelSelect;
    private State stateModeSelect;
    private State stateFairySelect;
    private State stateExitToGame;

    /// <summary>
    /// nextState holds the target recorded by ChangeState until the current state's exit branch
    /// adopts it.
    /// </summary>
    private State currentState;
    private State nextState;

    /// <summary>
    /// When bEnteringState is set, the next call runs a state's setup once. When bExitingState is
    /// set, the next call switches currentState and sets entering again, so the new state's setup
    /// runs one frame later.
    /// </summary>
    private bool bEnteringState;
    private bool bExitingState;

    /// <summary>
    /// These selections are exposed read-only and are written to PlayerPrefs when the game starts.
    /// </summary>
    private eLevelName currentLevelSelected = eLevelName.NULL;
    private eGameMode currentGameModeSelected = eGameMode.NULL;
    private eFairy currentFairySelected = eFairy.NULL;
	
	public UIScrollList scrollList = null;
	public GameObject pfbLevelItem = null;
	public GameObject pfbGameModeItem = null;
	public GameObject pfbFairyItem = null;
	public LangSwitch LanguageTitle;
	
	public eLevelName CurrentLevel
	{
		get { return currentLevelSelected; }
	}
	
	public eGameMode CurrentGameMode
	{
		get { return currentGameModeSelected; }
	}
	
	public eFairy CurrentFairy
	{
		get { return currentFairySelected; }
	}
	
	/// <summary>
	/// Delegate equality compares the method and the target, so this matches only while LevelSelect
	/// is running.
	/// </summary>
	public bool IsLevelStateActive
	{
		get 
		{ 
			if (currentState == stateLevelSelect)
				return true; 
			else
				return false; 
		}
	}
	
	public bool IsModeStateActive
	{
		get 
		{ 
			if (currentState == stateModeSelect)
				return true; 
			else
				return false; 
		}
	}

    public void OnLevelSelectedEvent(eLevelName level)
    {
        currentLevelSelected = level;
        ChangeStateToModeSelect();
    }

    public void OnGameModeSelectedEvent(eGameMode mode)
    {
        currentGameModeSelected = mode;
        ChangeStateToFairySelect();
    }

    public void OnFairySelectedEvent(eFairy fairy)
    {
        currentFairySelected = fairy;
        ChangeState(stateExitToGame);
    }

    /// <summary>
    /// The state delegates are created here, so they exist before OnEnable or Update can use them.
    /// </summary>
    private void Awake()
    {
        stateInit = new State(Init);
        stateLevelSelect = new State(LevelSelect);
        stateModeSelect = new State(ModeSelect);
        stateFairySelect = new State(FairySelect);
        stateExitToGame = new State(ExitToGame);

        // The machine starts in Init with its setup pending.
        currentState = nextState = stateInit;
        bEnteringState = true;
        bExitingState = false;
    }
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// This uses whichever state was current when the panel was last active.
		SetTitleSprites();
		// Every enable goes back through Init. The old state exits into Init, Init idles for one
		// frame, then moves to LevelSelect, whose setup rebuilds the list.
		ChangeState(stateInit);
	}

    protected override void Start()
    {
        base.Start();
        // Until Start runs, instance still refers to null or to an earlier panel.
        instance = this;
    }

    protected override void Update()
    {
        currentState();
    }

    /// <summary>
    /// The switch is not immediate: the current state completes it on its next call, and if this is
    /// called twice before that call, only the last target is kept.
    /// </summary>
    private void ChangeState(State newState)
    {
        nextState = newState;
        bEnteringState = false;
        bExitingState = true;
    }

    private void ChangeStateToModeSelect()
    {
        ChangeState(stateModeSelect);
    }

    private void ChangeStateToFairySelect()
    {
        ChangeState(stateFairySelect);
    }

    /// <summary>
    /// Works as a back button: from level select it leaves for the main menu, from mode select it
    /// returns to levels, and from any other state it returns to modes.
    /// </summary>
    private void OnMainMenuEvent()
    {
        if (currentState == stateLevelSelect)
        {
            // The leave happens only while the popup GUI is in its normal state and no panel
            // change is already pending, so repeated taps queue just one change.
            if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL && !isNextPanelSet)
            {
                MainMenuManager.instance.OnButtonClickEvent();
                isNextPanelSet = true;
                nextPanel = "MainMenuPanel";
			
                currentLevelSelected = eLevelName.INFINITE_OCEAN;
                currentGameModeSelected = eGameMode.TIME_TRIAL_FWD;
                currentFairySelected = eFairy.BLOOM;
                // GoToPanel is run through Unity's Invoke instead of being called directly.
                Invoke("GoToPanel", 0);
            }
        }
        else if (currentState == stateModeSelect)
        {
            ChangeState(stateLevelSelect);
        }
        else
        {
            ChangeState(stateModeSelect);
        }
    }
	
	/// <summary>
	/// Builds the list for whichever state is current, so it must be called after currentState is
	/// set, as each state's setup does. Levels come from NumLevels, and there are 4 modes and 6
	/// fairies; each item's ItemIndex setter fills in its own visuals. Only the level prefab is
	/// checked for null.
	/// </summary>
	private void PopulateScrollList()
	{
		if(null == (Object)pfbLevelItem)
		{
			Debug.Log("Warning: null reference for default list-item prefab.");
			return; // no default item to instantiate
		}
		
		if(null != scrollList && scrollList.Count > 0)
		{
			// Existing items are removed first, so re-entering a state never stacks duplicate
			// entries.
			scrollList.ClearList(true);
		}
		
		UIListItemContainer newItem = null;
		
		if(currentState == stateLevelSelect)
		{
			int numItems = MainMenuManager.instance.NumLevels;
			if(numItems > 0)
			{
				for(int iItem = 0; iItem < numItems; ++iItem)
				{
					newItem = (UIListItemContainer)scrollList.CreateItem(pfbLevelItem);
					LevelSelector itemControl = newItem.GetComponent<LevelSelector>();
					itemControl.ItemIndex = iItem;
				}
			}
		}
		else if(currentState == stateModeSelect)
		{
			int numItems = 4;
			if(numItems > 0)
			{
				for(int iItem = 0; iItem < numItems; ++iItem)
				{
					newItem = (UIListItemContainer)scrollList.CreateItem(pfbGameModeItem);
					LevelModeSelector itemControl = newItem.GetComponent<LevelModeSelector>();
					itemControl.ItemIndex = iItem;
				}
			}
		}
		else
		{
			int numItems = 6;
			if(numItems > 0)
			{
				for(int iItem = 0; iItem < numItems; ++iItem)
				{
					newItem = (UIListItemContainer)scrollList.CreateItem(pfbFairyItem);
					LevelFairySelector itemControl = newItem.GetComponent<LevelFairySelector>();
					itemControl.ItemIndex = iItem;
				}
			}
		}
	}
	
	private void SetTitleSprites()
	{
		SpriteText textItem = null;
		// Nothing is written when the language switch has no chosen object, or when that object
		// has no SpriteText.
		if(null != LanguageTitle.ChosenObject)
		{
			textItem = LanguageTitle.ChosenObject.GetComponent<SpriteText>();
		}
		
		if(null == textItem)
		{
			return;
		}

		// Only fairy select has its own title; every other state shows the level-select title.
		if(currentState == stateFairySelect)
		{
			textItem.Text = TextManager.GetText("FAIRY_SELECT");
		}
		else
		{
			textItem.Text = TextManager.GetText("LEVEL_SELECT");
		}
	}
	
    /// <summary>
    /// Runs across frames: setup on the first call, a move to LevelSelect on the next idle call,
    /// then the switch on the call after that.
    /// </summary>
    private void Init()
    {
        if (bEnteringState == true)
        {
            bEnteringState = false;
        }
        else if (bExitingState == true)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
        else
        {
			ChangeState(stateLevelSelect);
        }
    }

    private void LevelSelect()
    {
        if (bEnteringState == true)
        {
            bEnteringState = false;
			currentLevelSelected = eLevelName.NULL;
            // Entering level select resets every selection to the first level, forward time trial
            // and the first fairy.
            currentLevelSelected = eLevelName.INFINITE_OCEAN;
            currentGameModeSelected = eGameMode.TIME_TRIAL_FWD;
            currentFairySelected = eFairy.BLOOM;
			SetTitleSprites();
			PopulateScrollList();
        }
        else if (bExitingState == true)
        {
            bEnteringState = true;
            bExitingState = false;
			
			// The list is cleared only when leaving level select; the mode and fairy lists are
			// replaced by PopulateScrollList clearing the list when the next state builds its own.
			if(null != scrollList && scrollList.Count > 0)
			{
				scrollList.ClearList(true);
			}
            currentState = nextState;
        }
    }

    private void ModeSelect()
    {
        if (bEnteringState == true)
        {
            bEnteringState = false;
			SetTitleSprites();
			PopulateScrollList();
        }
        else if (bExitingState == true)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
    }

    private void FairySelect()
    {
        if (bEnteringState == true)
        {
            bEnteringState = false;
			SetTitleSprites();
			PopulateScrollList();
        }
        else if (bExitingState == true)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
    }

    /// <summary>
    /// Setup starts a 0.5 second fade-out, and the idle branch polls each frame until the
    /// transition ends before starting the game.
    /// </summary>
    private void ExitToGame()
    {
        if (bEnteringState == true)
        {
            bEnteringState = false;
            TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.5f);
        }
        else if (bExitingState == true)
        {
            bEnteringState = true;
            bExitingState = false;
            currentState = nextState;
        }
        else
        {
            if (!TransitionManager.instance.IsInTransition())
            {
                // The level and fairy are stored as their enum values, and the spells pack as the
                // number of HEART_DOUBLER items owned.
                PlayerPrefs.SetInt("GameInfo_TrackIndex", (int)currentLevelSelected);
                PlayerPrefs.SetInt("GameInfo_SpellsPack", InventoryManager.Instance.HowMany("HEART_DOUBLER"));
                PlayerPrefs.SetInt("GameInfo_Fairy", (int)currentFairySelected);

                // Each mode maps to RaceMode 0 for time trial or 1 for race, and to TrackDirection
                // 0 for forward or 1 for backward; any other mode writes neither key.
                switch (currentGameModeSelected)
                {
                    case eGameMode.TIME_TRIAL_FWD:
                        PlayerPrefs.SetInt("GameInfo_RaceMode", 0);
                        PlayerPrefs.SetInt("GameInfo_TrackDirection", 0);
                        break;
                    case eGameMode.TIME_TRIAL_BWD:
                        PlayerPrefs.SetInt("GameInfo_RaceMode", 0);
                        PlayerPrefs.SetInt("GameInfo_TrackDirection", 1);
                        break;
                    case eGameMode.RACE_FWD:
                        PlayerPrefs.SetInt("GameInfo_RaceMode", 1);
                        PlayerPrefs.SetInt("GameInfo_TrackDirection", 0);
                        break;
                    case eGameMode.RACE_BWD:
                        PlayerPrefs.SetInt("GameInfo_RaceMode", 1);
                        PlayerPrefs.SetInt("GameInfo_TrackDirection", 1);
                        break;
                }

                // loading screen will load the level itself
                PlayerPrefs.SetString("GameInfo_LoadingScene", "Game");
                Application.LoadLevel("LoadingScreen");
            }
        }
    }
}
