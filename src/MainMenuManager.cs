using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Track indexes used by the panels index levelsData in inspector order.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
	//
	// Variables assigned through Unity inspector
	public UIPanelManager menuPanelManager;
	public AudioClip clipButtonClick;
    public LevelData[] levelsData;


	//
	// Internal variables - Do not assign through Unity inspector
	public static MainMenuManager instance;
	private List<AudioSource> audioSourceList;
	private AudioSource audioSource;
	private int numLevels;


	/// <summary>
	/// Property containing the number of levels in the main menu.
	/// </summary>
	public int NumLevels { get { return numLevels; } }

	/// <summary>
	/// Method gets the localized level name for index provided.
	/// </summary>
	/// <param name="levelIndex"></param>
	/// <returns></returns>
	public string GetLevelName( int levelIndex )
	{
		return GetLevelName( levelsData[ levelIndex ].levelEnum );
	}

	/// <summary>
	/// Method gets all the achievement names for the level & jewel indexes provided.
	/// </summary>
	/// <param name="levelIndex"></param>
	/// <param name="jewelIndex"></param>
	/// <returns>Array of strings containing the achievement names, where 3 achievements will be set up per jewel in the level</returns>
	public string[] GetLevelAchievementNames( int levelIndex, int jewelIndex )
	{
		return levelsData[ levelIndex ].GetJewelAchievementNames( jewelIndex );
	}

	/// <summary>
	/// Method gets all the achievement descriptions for the level and jewel indexes provided.
	/// </summary>
	/// <param name="levelIndex"></param>
	/// <param name="jewelIndex"></param>
	/// <returns>Array of strings containing the achievement descriptions, where 3 achievements will be set up per jewel in the level</returns>
	public string[] GetLevelAchievementDescriptions( int levelIndex, int jewelIndex )
	{
		return levelsData[ levelIndex ].GetJewelAchievementDescriptions( jewelIndex );
	}

	public void GetLevelAchievementJewelStatus( int levelIndex, int jewelIndex, out bool isJewelComplete, out bool isJewelToBeViewed )
	{
		levelsData[ levelIndex ].GetJewelStatus( jewelIndex, out isJewelComplete, out isJewelToBeViewed );
	}

	/// <summary>
	/// Method called whenever a user has triggered a button event.
	/// </summary>
	public void OnButtonClickEvent()
	{
		// SoundOn is stored as 1 or -1, and only exactly 1 plays the click. A missing key reads 0,
		// so there is no click until Start writes the default.
		if ( PlayerPrefs.GetInt( "SoundOn" ) == 1 )
		{
			audioSource.PlayOneShot( clipButtonClick );
		}
	}

	/// <summary>
	/// Method turns the menu music on or off.
	/// Method also sets prefs accordingly.
	/// </summary>
	/// <param name="isMusicOn">If set to <c>true</c> is music on.</param>
	public void SetMusicOn( bool isMusicOn )
	{
		// Turning music on also resets VolMusic to full volume.
		if ( true == isMusicOn )
		{
			PlayerPrefs.SetFloat( "VolMusic", 1.0f );
			MusicManager.instance.PlayMusic( 0 );
		}
		else
		{
			MusicManager.instance.StopMusic();
		}

		// Stored as 1 or -1, and Start reads it back as "> 0".
		int trueVal = true == isMusicOn ? 1 : -1;
		PlayerPrefs.SetInt( "MusicOn", trueVal );
	}

	/// <summary>
	/// Method sets the volumes of all GUI audio sources found in the UI.
	/// Method also sets prefs accordingly.
	/// </summary>
	/// <param name="isSoundOn">If set to <c>true</c> is sound on.</param>
	public void SetSoundOn( bool isSoundOn )
	{
		// Before Start builds the list this returns early, so the SoundOn pref is not written
		// either.
		if ( null == audioSourceList )
		{
			return;
		}
		
		foreach( AudioSource source in audioSourceList )
		{
			source.volume = true == isSoundOn ? 1.0f : 0.0f;
		}

		if ( isSoundOn )
		{
			PlayerPrefs.SetInt( "SoundOn", 1 );
		}
		else
		{
			PlayerPrefs.SetInt( "SoundOn", -1 );
		}
	}

    private void Awake()
    {
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;

		// numLevels ends equal to the number of entries in levelsData, so levelsData must be
		// assigned. It is set in Awake, before the panels read NumLevels in their Start.
		foreach( LevelData level in levelsData )
		{
			numLevels++;
		}
		Debug.Log( "Main Menu Manager: number of tracks included: " + numLevels );
    }

	void OnEnable()
	{
		// instance is set in OnEnable, so it is available to other components' Start methods.
		MainMenuManager.instance = this;
	}

	void Start()
	{
		audioSource = gameObject.GetComponent<AudioSource>();

		audioSourceList = new List<AudioSource>();
		// Both named objects must exist and be active at Start. GameObject.Find returns null
		// otherwise, and reading its transform throws.
		AudioSourceSearch( GameObject.Find( "CameraMenuPanels" ).transform );
        AudioSourceSearch( GameObject.Find( "CameraPopupPanels" ).transform );

		// Defaults are written only when the keys are absent, so a first run starts with sound and
		// music on.
		if ( false == PlayerPrefs.HasKey( "SoundOn" ) )
		{
			PlayerPrefs.SetInt( "SoundOn", 1 );
		}
		if ( false == PlayerPrefs.HasKey( "MusicOn" ) )
		{ 
			PlayerPrefs.SetInt( "MusicOn", 1 );
		}

		SetSoundOn( PlayerPrefs.GetInt( "SoundOn" ) > 0 );
		SetMusicOn( PlayerPrefs.GetInt( "MusicOn" ) > 0 );
	}

	void Update()
	{
		// Delete Player Prefs
		if ( Input.GetKeyDown( KeyCode.D ) )
		{
			// Left Alt + D wipes every PlayerPrefs key, including achievement progress and
			// settings.
			if ( Input.GetKey( KeyCode.LeftAlt ) ) 
			{
				PlayerPrefs.DeleteAll();
				Debug.Log( "Deleted PlayerPrefs" );
			}
		}
	}


	/// <summary>
	/// Method returns the localized name of the level enum provided.
	/// </summary>
	/// <param name="levelName"></param>
	/// <returns></returns>
	private string GetLevelName( eLevelName levelName )
	{
		return TextManager.GetText( "LEVEL_" + levelName.ToString() );
	}

	/// <summary>
	/// Method recursively searches gameobject names and finds all audiosources for GUI sounds
	/// </summary>
	/// <param name="obj">Object retrieved from the previous call</param>
	private void AudioSourceSearch( Transform obj )
	{
		AudioSource source = obj.GetComponent<AudioSource>();
		if ( null != source )
		{
			// Sources on an object named "Managers" are left out, so SetSoundOn does not change
			// their volume.
			if ( source.gameObject.name != "Managers" )
			{
				audioSourceList.Add( source );
			}
		}

		// Recursing into every child collects sources from the whole hierarchy under each camera.
		foreach( Transform child in obj )
		{
			AudioSourceSearch( child );
		}
	}
}
