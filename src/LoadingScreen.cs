/*
 * Runs a loading scene: it fades in, starts an asynchronous load of the next scene with activation
 * held back, animates a progress bar, and activates the scene once loading is nearly done and play
 * has been pressed or a timeout has passed. The target comes from PlayerPrefs and defaults to
 * "Game", which becomes a numbered track scene; any other value loads "MainMenu". The first
 * measured load time for each target is saved and used on later runs to pace the bar by elapsed
 * time. "Game" loads also show a random localized message.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	private bool bLoadingLevel;
	public UISlider ProgressSlider;
	public GameObject parentMsgBox;
	public TextMesh msgBoxText;
	public TextMesh msgBoxTextBottom;
	public GameObject msgSpr1;
	public GameObject msgSpr2;
	/// <summary>
	/// Seconds until play counts as pressed, so the load continues without input.
	/// </summary>
	float PlayTimeout = 6.0f;

	AsyncOperation LevelSync;
	bool bLoadComplete;
	bool bSceneActivated;
	bool bPlayPressed;

	float RecordedLoadingTime;
	bool bHasPreviousLoadingTime;
	float PreviousLoadingTime;

	public bool testMode = false;
	int testMsgIndex = 0;

	// Use this for initialization
	void Start () 
	{
		TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.3f);
		ProgressSlider.Value = 0.0f;
		bLoadComplete = false;
		bSceneActivated = false;
		PlayTimeout = 6.0f;


		string sLevelToLoad = "Game";
		if(PlayerPrefs.HasKey("GameInfo_LoadingScene"))
		{
			sLevelToLoad = PlayerPrefs.GetString("GameInfo_LoadingScene");
		}

		msgSpr1.SetActive(false);
		msgSpr2.SetActive(false);

		// reset loading animation
		RecordedLoadingTime = 0.0f;
		bHasPreviousLoadingTime = false;
		PreviousLoadingTime = 0.0f;

		// set up loading animation time stuff

		string LoadTimeKey = "GameInfo_LoadTime_" + sLevelToLoad;
		
		if(PlayerPrefs.HasKey(LoadTimeKey))
		{
			PreviousLoadingTime = PlayerPrefs.GetFloat(LoadTimeKey);
			bHasPreviousLoadingTime = true;
		}

		if(sLevelToLoad == "Game")
		{
			// pick a random message to show
			parentMsgBox.SetActive(true);
			bPlayPressed = false;

			
			// The integer overload excludes the upper bound, so this gives 0 to 9, the same range
			// the test cycle uses.
			int MsgIndex = Random.Range(0,10);


			SetMsgBoxText(MsgIndex);

		}
		else 
		{
			parentMsgBox.SetActive(false);
			// Other targets skip the message and proceed as soon as loading allows.
			bPlayPressed = true;
		}		
	}

	void SetMsgBoxText(int MsgIndex)
	{
		string KeyString = "LOADING_MSG_" + MsgIndex;
		string TextToUse = TextManager.GetText(KeyString);

		// Text before the first '#' goes to the top line, which is raised to make room for the
		// bottom line.
		int DividerIndex = TextToUse.IndexOf("#");
		if(DividerIndex >= 0)
		{
			msgBoxText.transform.localPosition = new Vector3(0.0f, 40.0f, -0.1f);
			msgBoxText.text = TextToUse.Substring(0,DividerIndex);

			msgBoxTextBottom.gameObject.SetActive(true);
			// This takes everything after the '#': for "ab#cd", Length is 5 and DividerIndex is 2,
			// giving Substring(3, 2), which is "cd".
			msgBoxTextBottom.text = TextToUse.Substring(DividerIndex+1, (TextToUse.Length - 1) - DividerIndex );
			
		}
		else
		{
			msgBoxText.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			msgBoxText.text = TextToUse;
			msgBoxTextBottom.gameObject.SetActive(false);
		}


		msgSpr1.SetActive(false);
		msgSpr2.SetActive(false);

		if(MsgIndex == 2)
		{
			msgSpr1.SetActive(true);
		}

		if(MsgIndex == 4)
		{
			msgSpr2.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

		if(testMode)
		{
			if(Input.GetKeyDown(KeyCode.W))
			{
				testMsgIndex++;
				if(testMsgIndex > 9)
				{
					testMsgIndex = 0;
				}
			}
			// Test mode redraws the message every frame and returns before any loading starts.
			SetMsgBoxText(testMsgIndex);
		}

		if(testMode)
		{
			return;
		}

		PlayTimeout -= Time.deltaTime;
		if(PlayTimeout < 0.0f)
		{
			bPlayPressed = true;
		}

		if(bLoadComplete)
		{
			if(TransitionManager.instance.IsInTransition() == false)
			{
				// wait for transition to finish
				
				if(bSceneActivated == false)
				{
					string sLevelToLoad = "Game";
					if(PlayerPrefs.HasKey("GameInfo_LoadingScene"))
					{
						sLevelToLoad = PlayerPrefs.GetString("GameInfo_LoadingScene");
					}

						string LoadTimeKey = "GameInfo_LoadTime_" + sLevelToLoad;
						
						
						// Only the first measured time is stored, and later loads never overwrite
						// it.
						if(!PlayerPrefs.HasKey(LoadTimeKey))
						{
							
							PlayerPrefs.SetFloat(LoadTimeKey, RecordedLoadingTime);
						}
					
						
					bSceneActivated = true;
					// Activation waits until the fade-out has finished.
					LevelSync.allowSceneActivation = true;
				}
			}
		}
		else 
		{
			if(TransitionManager.instance.IsInTransition() == false)
			{
				if(bLoadingLevel)
				{
					// With scene activation disabled, Unity holds progress at 0.9, so 0.85 is
					// treated as loaded.
					if(LevelSync.progress <= 0.85f)
					{
						RecordedLoadingTime += Time.deltaTime;

						if(bHasPreviousLoadingTime)
						{
							
							// The bar is mapped into the range 0.065 to 0.94. For example, with a
							// previous time of 4s and 2s elapsed, the result is 0.5 * 0.875 +
							// 0.065 = 0.5025.
							float percentComplete = RecordedLoadingTime / PreviousLoadingTime;
							
							float MapLoadingBar = (percentComplete * (0.94f - 0.065f)) + 0.065f;
							
							float bar_complete = Mathf.Clamp(MapLoadingBar, 0.065f, 0.94f);
							
							ProgressSlider.Value = bar_complete;
						}
						else
						{
							// Progress is rescaled so that 0.85 maps to 1, then eased toward the
							// target rather than jumping.
							float remapped_progress = LevelSync.progress * ( 1.0f / 0.85f);
							float bar_complete = (remapped_progress * (0.94f - 0.065f)) + 0.065f;
							bar_complete = Mathf.Clamp(bar_complete, 0.065f, 0.94f);
							ProgressSlider.Value = Mathf.Lerp(ProgressSlider.Value,  bar_complete, 4.0f * Time.deltaTime);
						}

					}
					else
					{
						if(bPlayPressed)
						{
							// end loading
							TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.3f);

							ProgressSlider.Value = 1.0f;						
							// This sends the next frames into the activation branch once the
							// fade-out ends.
							bLoadComplete = true;

							
						}
						else
						{
							ProgressSlider.Value = Mathf.Lerp(ProgressSlider.Value,  1.0f, 4.0f * Time.deltaTime);
						}

					}
				}
				else
				{
					// load the scene
					bLoadingLevel = true;	
					
					
					string sLevelToLoad = PlayerPrefs.GetString("GameInfo_LoadingScene", "Game");
					string LevelToLoad = "MainMenu";
					if(sLevelToLoad == "Game")
					{
						// The stored index is offset by one, so index 0 loads "Track1".
						int NewTrackNum = PlayerPrefs.GetInt("GameInfo_TrackIndex", 0) + 1;
						LevelToLoad = "Track" + NewTrackNum.ToString();
					}						
						
					LevelSync = Application.LoadLevelAsync(LevelToLoad);
					LevelSync.allowSceneActivation = false;
				}					
			}
		}
	}
	
	/// <summary>
	/// Lets play start before PlayTimeout runs out.
	/// </summary>
	void OnPlayEvent()
	{
		bPlayPressed = true;
	}
}
