/*
 * Shows the five achievement jewels of one level at a time and lets the player step through levels
 * with previous and next buttons that wrap around. Each jewel's complete and to-be-viewed flags
 * come from MainMenuManager, which forwards to the level's LevelData PlayerPrefs flags. Tapping a
 * jewel marks its three achievements as viewed, then opens the achievements popup through
 * PopupManager. Start publishes the static instance and reads the track count, so previous and
 * next rely on Start having run.
 */
using UnityEngine;

public class AchievementsPanel : EMS_Panel
{
	//
	// Variables assigned through Unity inspector
	public UIButton[] btnJewels;
	/// <summary>
	/// Index i matches a jewel in each array, and each array needs at least five entries. btnJewels
	/// is hidden for a complete jewel, while btnJewelsTransparent is hidden for an incomplete one.
	/// </summary>
	public UIButton[] btnJewelsTransparent;
    public PackedSprite[] sprJewelsStatus;
	public TextMesh txtLevel;
	public SimpleSprite sprStarShell;
	public Texture2D texStarShell;
	public Texture2D texStarShellCompleted;


	//
	// Internal variables - Do not assign through Unity inspector
	public static AchievementsPanel instance = null;
	private int currentJewel;
	private int currentLevel;
	private int numTracks;

	/// <summary>
	/// Exposes currentLevel under the name CurrentTrack.
	/// </summary>
	public int CurrentTrack { get { return currentLevel; } }
	public int CurrentJewel { get { return currentJewel; } }


	protected override void OnEnable()
	{
		base.OnEnable();

		// Skips the refresh until the base class reports that its start event is complete, because
		// Start does the same reset and update on first activation. Later re-enables always go
		// back to level 0.
		if ( isStartEventComplete )
		{
			ResetLevelTexts();	
			UpdateJewelsStatus( currentLevel );
		}
	}

	protected override void Start()
    {
		base.Start();

		instance = this;
        ResetLevelTexts();
        UpdateJewelsStatus( currentLevel );
		// Read after the first jewel update, and used only by the previous and next wrap-around.
		numTracks = MainMenuManager.instance.NumLevels;
    }

	#region Unity "On" events
	
	private void OnMainMenuEvent()
	{
		Debug.Log( "Main Menu Tapped!" );
		if ( false == isNextPanelSet )
		{
			MainMenuManager.instance.OnButtonClickEvent();

			isNextPanelSet = true;
			nextPanel = "MainMenuPanel";
			Invoke( "GoToPanel", 0.0f );
		}
	}
	
	private void OnPreviousLevelEvent()
	{
		int track = currentLevel - 1;
		// Wraps from the first level to the last, so with 5 tracks, pressing previous on level 0
		// shows level 4.
		if ( track < 0 )
		{
			track = numTracks - 1;
		}

		UpdateJewelsStatus( track );
		txtLevel.text = MainMenuManager.instance.GetLevelName( track );
		currentLevel = track;

		MainMenuManager.instance.OnButtonClickEvent();
	}
	
	private void OnNextLevelEvent()
	{
		int track = currentLevel + 1;
        // Wraps past the last level back to level 0.
        if ( track >= numTracks )
		{
			track = 0;
		}

		UpdateJewelsStatus( track );
		txtLevel.text = MainMenuManager.instance.GetLevelName( track );
		currentLevel = track;

		MainMenuManager.instance.OnButtonClickEvent();
	}
	#endregion

	
	private void ResetLevelTexts()
	{
		currentLevel = 0;
		txtLevel.text =  MainMenuManager.instance.GetLevelName( currentLevel );
	}

	/// <summary>
	/// Counts complete jewels over exactly five slots. The star shell swaps to its completed
	/// texture only when all five are complete.
	/// </summary>
	private void UpdateJewelsStatus( int levelIndex )
	{
		bool isComplete;
		bool isToBeViewed = false;
		int completeCount = 0;

		for( int i = 0; i < 5; i++ )
		{
			MainMenuManager.instance.GetLevelAchievementJewelStatus( levelIndex, i, out isComplete, out isToBeViewed );

			if ( isComplete )
			{
				completeCount++;
			}

			btnJewels[ i ].Hide( isComplete );
            btnJewelsTransparent[ i ].Hide( !isComplete );
            sprJewelsStatus[ i ].Hide( !isToBeViewed );
		}

		sprStarShell.SetTexture( completeCount < 5 ? texStarShell : texStarShellCompleted );
	}

	private void OnJewel01Event()
	{
        ViewAchievements( 0 );
	}

	private void OnJewel02Event()
	{
        ViewAchievements( 1 );
	}

	private void OnJewel03Event()
	{
        ViewAchievements( 2 );
	}

	private void OnJewel04Event()
	{
        ViewAchievements( 3 );
	}
	private void OnJewel05Event()
	{
        ViewAchievements( 4 );
	}

    private void ViewAchievements(int jewelIndex)
    {
        currentJewel = jewelIndex;
        // Maps the jewel to the first of its three 1-based achievement numbers. Jewel index 2
        // gives 7, so the keys end in "07", "08" and "09", padded by the "00" format.
        int jewel = currentJewel * 3 + 1;
		string achName = string.Empty;
		string strIndex = string.Empty;

		// Levels 0 to 4 each get their own key prefix, and any other level falls back to the level
		// 0 prefix.
		switch( currentLevel )
		{
			case 0 : achName = "ACHIEVE_IO_"; break;
			case 1 : achName = "ACHIEVE_SEM_"; break;
			case 2 : achName = "ACHIEVE_POC_"; break;
			case 3 : achName = "ACHIEVE_POB_"; break;
			case 4 : achName = "ACHIEVE_T5_"; break;
			default: achName = "ACHIEVE_IO_"; break;
		}

		for( int i = 0; i < 3; i++ )
		{
			strIndex = achName + ( jewel + i ).ToString( "00" );
			// Any achievement stored above 0 is set to 2. LevelData.GetJewelStatus counts a value
			// above 1 as complete and viewed, so the jewel stops reporting itself as to be viewed.
			// A value of 0 or a missing key stays unchanged.
			if ( PlayerPrefs.GetInt( strIndex ) > 0 )
			{
				PlayerPrefs.SetInt( strIndex, 2 );
			}
		}

        // Hides the marker directly, without recalculating the status from PlayerPrefs.
        sprJewelsStatus[currentJewel].Hide(true);
		PopupManager.instance.ShowAchievementsPanel( this );
		MainMenuManager.instance.OnButtonClickEvent();
    }
}
