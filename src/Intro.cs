/*
 * Plays the intro: it fades a publisher screen in and out, then the m_EMScreen screen, and then
 * loads the LoadingScreen scene with MainMenu stored as the scene to load next. Start fills in
 * missing PlayerPrefs defaults, keeps the display awake, starts a FlurryWrapper session and sets
 * the target frame rate to 60. Update counts m_StateTimer down and switches on m_CurState. Change
 * sets the next state and its timer together, and clicks can jump to IS_END. All fades go through
 * TransitionManager.instance.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
    public GameObject m_EMScreen;
    public GameObject m_PublisherScreen;
	
	public enum eIntroState
	{
		IS_FADEIN_PUBLISHER,
		IS_WAIT_PUBLISHER,
		IS_FADEOUT_PUBLISHER,
        IS_FADEIN_EM,
        IS_WAIT_EM,
        IS_FADEOUT_EM,
        IS_FADEIN_TITLE,
        IS_WAIT_TITLE,
        IS_FADEOUT_TITLE,
		IS_END
	}
	private eIntroState m_CurState;
	private float m_StateTimer;
	
	/// <summary>
	/// Writes the default only when the key is absent, so values the player already saved are kept.
	/// </summary>
	void DefaultPref( string key, int defaultValue )
	{
		if( !PlayerPrefs.HasKey( key ) )
			PlayerPrefs.SetInt( key, defaultValue );
	}
	void DefaultPref( string key, string defaultValue )
	{
		if( !PlayerPrefs.HasKey( key ) )
			PlayerPrefs.SetString( key, defaultValue );
	}
	
	void Start()
	{
		m_CurState = eIntroState.IS_FADEIN_PUBLISHER;
		m_StateTimer = 0.0f;
		
		m_EMScreen.SetActive( false );
        m_PublisherScreen.SetActive( false );

        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;

		DefaultPref( "ControlMode", (int)ControlManager.eTiltControlType.ETCT_STEER_NORMAL );
		DefaultPref( "GameInfo_TrackDirection", (int)eDirection.ED_CLOCKWISE );
		DefaultPref( "GameInfo_RaceMode", (int)ePlayMode.EPM_ARCADE );
		DefaultPref( "GameInfo_NumHeartsCollected", 0 );
		DefaultPref( "GameInfo_LastNumHeartsCollected", 0 );
		DefaultPref( "GameInfo_NumCharityHeartsCollected", 0 );
		DefaultPref( "GameInfo_LastNumCharityHeartsCollected", 0 );
		DefaultPref( "GameInfo_AchievementsCollected", string.Empty );

		FlurryWrapper.StartSession();

		Application.targetFrameRate = 60;

		TextManager.GetText("INGAME_NICE");
	}
	
	private void Change( eIntroState newState, float timer )
	{
		m_CurState = newState;
		m_StateTimer = timer;
	}
	
	void Update()
	{
		// Update times
		m_StateTimer -= Time.deltaTime;
		// Timeout means the duration passed to Change has run out, so a timer of 0 times out on
		// the very next frame.
		bool Timeout = ( m_StateTimer < 0.0f );
		
		switch( m_CurState )
		{
			// Fade-in states last a single frame. They show the screen, start a 0.5 s fade-in and
			// move to the waiting state with a 3.5 s hold.
			case eIntroState.IS_FADEIN_PUBLISHER:
				m_PublisherScreen.SetActive( true );
				TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEIN, 0.5f );
				Change( eIntroState.IS_WAIT_PUBLISHER, 3.5f);
				break;
			
			case eIntroState.IS_WAIT_PUBLISHER:
				if( Timeout )
				{
					// Start the fade out
					TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEOUT, 0.5f );
					// The 0.6 s hold outlasts the 0.5 s fade-out, so the screen is fully covered
					// before it is hidden.
					Change( eIntroState.IS_FADEOUT_PUBLISHER, 0.6f );
				}
				else if( ( m_StateTimer < 2.8f ) && ( Input.GetMouseButtonDown(0) ) )
				{
					// Quick skip to the title
					TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEOUT, 0.5f );
					Change( eIntroState.IS_END, 0.0f );
				}
				break;
			
			case eIntroState.IS_FADEOUT_PUBLISHER:
				if( Timeout )
				{
					m_PublisherScreen.SetActive( false );
					Change( eIntroState.IS_FADEIN_EM, 0.0f );
				}
				else if( Input.GetMouseButtonDown(0) )
				{
					Change( eIntroState.IS_END, 0.0f );
				}
				break;
			
			case eIntroState.IS_FADEIN_EM:
				m_EMScreen.SetActive( true );
				TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEIN, 0.5f );
				Change( eIntroState.IS_WAIT_EM, 3.5f);
				break;

			case eIntroState.IS_WAIT_EM:
				if( Timeout )
				{
				    TransitionManager.instance.m_SolidColour = Color.black;
					
					// Start the fade out
					TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEOUT, 0.5f );
					Change( eIntroState.IS_FADEOUT_EM, 0.6f );
				}
				else if( Input.GetMouseButtonDown(0) )
				{
					// Start the fade out
					TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEOUT, 0.5f );
					Change( eIntroState.IS_END, 0.0f );
				}
				break;	
			
			case eIntroState.IS_FADEOUT_EM:
				if( Timeout || (Input.GetMouseButtonDown(0)) )
				{
					m_EMScreen.SetActive( false );
					Change( eIntroState.IS_END, 0.0f );			
				}
				break;
			
			case eIntroState.IS_END:
				if( Timeout )
				{
					// TransitionManager ignores this request while another fade-out is still
					// running.
					TransitionManager.instance.StartTransition( TransitionManager.eTransitionType.TT_FADEOUT, 2.0f );
                    // A large timer keeps Timeout false, so the scene load is not requested again
                    // on later frames.
                    m_StateTimer = 10000.0f;
					PlayerPrefs.SetString( "GameInfo_LoadingScene", "MainMenu" );
					Application.LoadLevel( "LoadingScreen" );
				}
                break;
		}
	}
}
