/*
 * Front-end controller that runs a small state machine: it fades in once, idles until the start
 * button asks to exit, then fades out and loads a track scene chosen from the saved track index.
 * Toggle buttons are filled from PlayerPrefs shortly after enabling and write 0 or 1 back when
 * changed. Test buttons pick one of three sprites to show, and the web test buttons start a single
 * request that Update polls and logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrontEndManager : MonoBehaviour {

	/// <summary>
	/// FS_INIT and FS_EXIT_TO_GAME each last one frame because they start a transition and move on
	/// at once; FS_EXITING_TO_GAME waits for the transition to end.
	/// </summary>
	enum eFEState
	{
		FS_INIT,
		FS_IDLE,
		FS_EXIT_TO_GAME,
		FS_EXITING_TO_GAME
	};

	eFEState m_State;
	
	/// <summary>
	/// m_TestTextures and m_TestTextureButtons must each hold at least three entries, since
	/// UpdateTTSelection indexes 0 to 2 directly.
	/// </summary>
	public SimpleSprite[] m_TestTextures;
	public UIButton[] m_TestTextureButtons;
	int m_TestTextureSelection = 1;

	/// <summary>
	/// Holds one request at a time; starting another replaces the reference, so Update only reports
	/// the newest one.
	/// </summary>
	WWW m_CurrentRequest;

	public UIStateToggleBtn tglGameMode;
	public UIStateToggleBtn tglGameDirection;
	public UIStateToggleBtn tglTrackNumber;

	void OnEnable()
	{
		// The 0.05 second delay lets the toggle buttons finish their own setup before
		// SetToggleButtonStates sets their states.
		Invoke("SetToggleButtonStates", 0.05f);
	}

	void Start ()
	{		
		StartCoroutine( UpdateTTSelection() );
	}
	
	void OnButtonGetHeartInfo()
	{
		m_CurrentRequest = new WWW("http://dev.alnero.example/app/hearts");
	}
	void OnButtonPostHeartInfo(int NumHearts, int NumCharityHearts)
	{
		Hashtable headers = new Hashtable();
		headers.Add("Content-Type", "application/json");
		headers.Add("X-Alnero-App","YOUR_APP_ID");

		string country = "uk";
		int hearts = NumHearts;
		int blue = NumCharityHearts;
		List<string>achievedList = new List<string>();
		achievedList.Add("testachievement1");

		string achievedString = string.Empty;
		// Quotes each entry and puts commas only between entries, so ["a","b"] becomes "a","b"
		// with quotes, and an empty list leaves the string empty.
		for(int i=0; i<achievedList.Count; i++)
		{
			string achievement = achievedList[i];
			if(i < achievedList.Count-1)
			{
				achievedString = achievedString + "\"" + achievement + "\"" + ",";
			}
			else
			{
				achievedString = achievedString + "\"" + achievement + "\"";
			}
		}

		// The doubled braces are literal braces for string.Format, so uk, 3 and 1 give {"country":
		// "uk" , "hearts": 3 , "blue": 1 , "achieved":["testachievement1"]}.
		string dataString = 
			string.Format("{{\"country\": \"{0}\" , \"hearts\": {1} , \"blue\": {2} , \"achieved\":[{3}]}}", 
			              country, hearts, blue, achievedString);
		Debug.Log(dataString);
		byte[] pData = System.Text.Encoding.UTF8.GetBytes(dataString.ToCharArray());
		WWWForm debugForm = new WWWForm();
		debugForm.AddField("paramdata", dataString);
		// Passing a body makes this WWW a POST, with the JSON content-type header added above.
		m_CurrentRequest = new WWW("http://dev.alnero.example/app/hearts", pData, headers);
	}
	void OnButtonGetCouponInfo()
	{
		m_CurrentRequest = new WWW("http://dev.alnero.example/app/coupon?code=12345");
	}
	
	
	void Update()
	{
		
		if(m_CurrentRequest != null)
		{
            if (m_CurrentRequest.isDone)
			{
                if (m_CurrentRequest.error == null)
                {
                    Debug.Log("Web request completed OK: " + m_CurrentRequest.text);
                }
                else
                {
                    Debug.Log("Web request failed: " + m_CurrentRequest.error);
                }
                // Clearing the reference after completion makes sure each result is logged only
                // once.
                m_CurrentRequest = null;
			}
		}

		switch(m_State)
		{
			case eFEState.FS_INIT:
			{
				TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.3f);
				m_State = eFEState.FS_IDLE;

			}	break;

			case eFEState.FS_IDLE:
			{
			}	break;

			case eFEState.FS_EXIT_TO_GAME:
			{
				TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.3f);
				m_State = eFEState.FS_EXITING_TO_GAME;
			}	break;

			case eFEState.FS_EXITING_TO_GAME:
			{
				if( !TransitionManager.instance.IsInTransition() )
				{
					// The state goes back to FS_INIT before the scene load, so a manager that is
					// still alive would fade in again.
					m_State = eFEState.FS_INIT;
					// A missing key or an index of 0 loads Track1, and any other saved value loads
					// Track2.
					if(PlayerPrefs.HasKey("GameInfo_TrackIndex"))
					{
						if(PlayerPrefs.GetInt("GameInfo_TrackIndex")==0)
						{
							Application.LoadLevel( "Track1" );
						}
						else
						{
							Application.LoadLevel( "Track2" );
						}
					}
					else
					{						
						Application.LoadLevel( "Track1" );
					}
				}
			} break;
		}
	}

	void OnButtonTextureTestA()
	{
		m_TestTextureSelection = 0;
		StartCoroutine( UpdateTTSelection() );
	}

	void OnButtonTextureTestB()
	{
		m_TestTextureSelection = 1;
		StartCoroutine( UpdateTTSelection() );
	}

	void OnButtonTextureTestC()
	{
		m_TestTextureSelection = 2;
		StartCoroutine( UpdateTTSelection() );
	}

	/// <summary>
	/// Hides all three sprites and whitens all buttons, then after 0.2 seconds shows the current
	/// selection. The field is read after the wait, so quick taps that overlap all end on the
	/// latest choice.
	/// </summary>
	IEnumerator UpdateTTSelection()
	{

		m_TestTextures[0].active = false;
		m_TestTextures[1].active = false;
		m_TestTextures[2].active = false;

		m_TestTextureButtons[0].SetColor( Color.white );
		m_TestTextureButtons[1].SetColor( Color.white );
		m_TestTextureButtons[2].SetColor( Color.white );

		yield return new WaitForSeconds(0.2f);

		m_TestTextureButtons[m_TestTextureSelection].SetColor( Color.green );
		m_TestTextures[m_TestTextureSelection].active = true;
	}

	void OnButtonStartGame()
	{
		Debug.Log("StartGame");
		m_State = eFEState.FS_EXIT_TO_GAME;
	}

	void OnButtonShowGC()
	{
	}

	/// <summary>
	/// Each toggle is set only if its key exists. Mode and direction treat values of zero or less
	/// as state 0, while the track index uses state 0 only for exactly 0.
	/// </summary>
	void SetToggleButtonStates()
	{
        if (PlayerPrefs.HasKey("GameInfo_RaceMode"))
        {
            if (PlayerPrefs.GetInt("GameInfo_RaceMode") <= 0)
            {
                tglGameMode.SetToggleState(0);
            }
            else
            {
                tglGameMode.SetToggleState(1);
            }
        }
        if (PlayerPrefs.HasKey("GameInfo_TrackDirection"))
        {
            if (PlayerPrefs.GetInt("GameInfo_TrackDirection") <= 0)
            {
                tglGameDirection.SetToggleState(0);
            }
            else
            {
                tglGameDirection.SetToggleState(1);
            }
        }
        if (PlayerPrefs.HasKey("GameInfo_TrackIndex"))
        {
            if (PlayerPrefs.GetInt("GameInfo_TrackIndex") == 0)
            {
                tglTrackNumber.SetToggleState(0);
            }
            else
            {
                tglTrackNumber.SetToggleState(1);
            }
        }
	}

	/// <summary>
	/// These handlers store only 0 or 1, which SetToggleButtonStates and the scene choice in Update
	/// read back.
	/// </summary>
	void OnGameModeEvent()
	{
		if (tglGameMode.StateNum == 0)
		{
			PlayerPrefs.SetInt("GameInfo_RaceMode", 0);
		}
		else
		{
			PlayerPrefs.SetInt("GameInfo_RaceMode", 1);
		}
	}

	void OnGameTrackNumberEvent()
	{
		if (tglTrackNumber.StateNum == 0)
		{
			PlayerPrefs.SetInt("GameInfo_TrackIndex", 0);
		}
		else
		{
			PlayerPrefs.SetInt("GameInfo_TrackIndex", 1);
		}
	}

	void OnGameDirectionEvent()
	{
		if (tglGameDirection.StateNum == 0)
		{
			PlayerPrefs.SetInt("GameInfo_TrackDirection", 0);
		}
		else
		{
			PlayerPrefs.SetInt("GameInfo_TrackDirection", 1);
		}
	}
}
