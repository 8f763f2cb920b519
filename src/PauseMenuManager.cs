/*
 * Runs the pause menu. The button handlers record a pressed flag and an index (restart 0, resume
 * 1, exit 2, help 3), which other code polls with WasButtonPressed and GetButtonPressed and clears
 * with Reset. SetPanelActive(true) clears the flag and shows the panel. It then builds the mode
 * and track labels from the stored race settings and the current track index, points the music and
 * sound toggles back at this object, and sets their state from PlayerPrefs. The toggle handlers
 * write preferences, then tell the music manager or every active MuteSoundFX to update its volume.
 */
using System;
using UnityEngine;

public class PauseMenuManager : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so the last PauseMenuManager to wake is the one returned.
	/// </summary>
	public static PauseMenuManager instance;

	public GameObject mainPanelObject;
	public UIPanelManager panelManager;

	public UIStateToggleBtn btnAudioToggle;

	public GameObject btnDPad_LRUD;
	public GameObject btnDPad_Accel;

	bool bButtonPressed;
	/// <summary>
	/// Only meaningful while bButtonPressed is true, because Reset also leaves it at 0, the same
	/// value as restart.
	/// </summary>
	int ButtonIndex;
	
	// Use this for initialization
	void Awake () {
		instance = this;
	}

	public void Reset()
	{
		bButtonPressed = false;
        ButtonIndex = 0;
    }

	public int GetButtonPressed()
	{
		return ButtonIndex;
	}

	public bool WasButtonPressed()
	{
		return bButtonPressed;
	}

	public void SetAudioTogglePressed()
	{
	}
	
	/// <summary>
	/// Reads the toggle's state after it has changed: state 0 stores MusicOn 0 and VolMusic 0.0,
	/// and any other state stores 1 and 1.0.
	/// </summary>
	public void SetMusicTogglePressed()
	{
		UIStateToggleBtn Btn = GameObject.Find("btnMusicToggle").GetComponent<UIStateToggleBtn>();
		
		if (Btn.StateNum == 0)
		{
			PlayerPrefs.SetInt("MusicOn", 0);
		}
		else
		{
			PlayerPrefs.SetInt("MusicOn", 1);
		}

		// Volume is taken from the stored flag rather than the button, so the music manager reads
		// the value just written.
		if (PlayerPrefs.GetInt("MusicOn") > 0)
		{
			PlayerPrefs.SetFloat("VolMusic", 1.0f);
		}
		else
		{
			PlayerPrefs.SetFloat("VolMusic", 0.0f);
		}
		
		MusicManager.instance.UpdateVolume();
	}
	
	/// <summary>
	/// Sound off is stored as -1 rather than 0. Readers test for greater than 0, so -1 and a
	/// missing key both mean off.
	/// </summary>
	public void SetSoundTogglePressed()
	{
		UIStateToggleBtn Btn = GameObject.Find("btnSfxToggle").GetComponent<UIStateToggleBtn>();
		if (Btn.StateNum == 0)
		{
			PlayerPrefs.SetInt("SoundOn", -1);
		}
		else
		{
			PlayerPrefs.SetInt("SoundOn", 1);
		}
		ResetSoundLevels();
	}

	void ResetSoundLevels()
	{
		// The default of 0 here only affects the log output when the key has never been written.
		Dbug.log("ResetSoundLevels {0}", PlayerPrefs.GetInt("SoundOn", 0));

		// FindObjectsOfType returns only active objects, so inactive MuteSoundFX components keep
		// their old volume.
		MuteSoundFX[] MuteSoundFXArray = FindObjectsOfType(typeof(MuteSoundFX)) as MuteSoundFX[];
		foreach (var SoundFXInst in MuteSoundFXArray)
		{
			SoundFXInst.ResetVolume();
		}
	}

	public void SetRestartButtonPressed()
	{
		bButtonPressed = true;
        ButtonIndex = 0;
    }

	public void SetResumeButtonPressed()
	{
		bButtonPressed = true;
        ButtonIndex = 1;
    }

	public void SetExitButtonPressed()
	{
		bButtonPressed = true;
        ButtonIndex = 2;
    }

	public void SetHelpButtonPressed()
	{
		bButtonPressed = true;
        ButtonIndex = 3;
    }

	/// <summary>
	/// Opening resets the pressed flag so a stale choice from the last pause is not reported again;
	/// closing only dismisses the panel, leaving mainPanelObject active and the flag as it was.
	/// </summary>
	public void SetPanelActive(bool bActive)
	{
		if (bActive)
		{
			bButtonPressed = false;

			mainPanelObject.SetActive(true);

			panelManager.BringIn("PanelPauseMenu");

			bool bTimeTrial = false;
			// A missing key counts as race mode, because only a stored 0 means time trial.
			if (PlayerPrefs.HasKey("GameInfo_RaceMode"))
			{
				if (PlayerPrefs.GetInt("GameInfo_RaceMode") == 0)
					bTimeTrial = true;
			}
			
			bool bReverseDirection = false;
			if (PlayerPrefs.HasKey("GameInfo_TrackDirection"))
			{
				if (PlayerPrefs.GetInt("GameInfo_TrackDirection") == 1)
					bReverseDirection = true;
			}
			
			// Dynamic Text
			TextMesh txtControlScheme = GameObject.Find("txtControlSystem").GetComponent<TextMesh>();
			TextMesh txtGameMode = GameObject.Find("txtGameMode").GetComponent<TextMesh>();
			
			// ModeLabel is a text key, not display text. For example, race mode 1, direction 1 and
			// track 2 give "GAME_MODE_RACE_BWD_POC".
			string ModeLabel;
			if (bTimeTrial)
			{
				if (bReverseDirection)
					ModeLabel = "GAME_MODE_TIME_TRIAL_BWD";
				else
					ModeLabel = "GAME_MODE_TIME_TRIAL_FWD";
			}
			else
			{
				if (bReverseDirection)
					ModeLabel = "GAME_MODE_RACE_BWD";
				else
					ModeLabel = "GAME_MODE_RACE_FWD";
			}
			
			string TrackLabel = string.Empty;
			// A track index outside 0 to 4 leaves TrackLabel empty and ModeLabel without a track
			// suffix.
			switch (TrackManager.instance.m_TrackIndex)
			{
			case 0:
				TrackLabel = TextManager.GetText("LEVEL_INFINITE_OCEAN");
				break;
			case 1:
				TrackLabel = TextManager.GetText("LEVEL_SHARK_EYE_MOUNTAIN");
				if (!bTimeTrial && bReverseDirection)
				{
					ModeLabel += "_SEM";
				}
				break;
			case 2:
				TrackLabel = TextManager.GetText("LEVEL_PILLAR_OF_CONTROL");
				if (!bTimeTrial && bReverseDirection)
				{
					ModeLabel += "_POC";
				}
				break;
			case 3:
				TrackLabel = TextManager.GetText("LEVEL_PILLAR_OF_BALANCE");
				if (!bTimeTrial && bReverseDirection)
				{
					ModeLabel += "_POB";
				}
				break;
			case 4:
				TrackLabel = TextManager.GetText("LEVEL_TRACK_05");
				if (!bTimeTrial && bReverseDirection)
				{
					ModeLabel += "_T5";
				}
				break;
			}
			// Each space becomes a newline, so every word of the track name sits on its own line
			// of the object found as txtControlSystem.
			txtControlScheme.text = TrackLabel.Replace(" ", "\n");
			txtGameMode.text = TextManager.GetText(ModeLabel);
			
			UIStateToggleBtn MusicBtn = GameObject.Find("btnMusicToggle").GetComponent<UIStateToggleBtn>();
			UIStateToggleBtn SoundBtn = GameObject.Find("btnSfxToggle").GetComponent<UIStateToggleBtn>();
			
			// The toggles call back by method name, and they are rewired to this instance each
			// time the panel opens.
			MusicBtn.scriptWithMethodToInvoke = this;
			SoundBtn.scriptWithMethodToInvoke = this;
			MusicBtn.methodToInvoke = "SetMusicTogglePressed";
			SoundBtn.methodToInvoke = "SetSoundTogglePressed";
			
			if (PlayerPrefs.GetInt("MusicOn") > 0)
			{
				MusicBtn.SetToggleState(1);
			}
			else
			{
				MusicBtn.SetToggleState(0);
			}
			
			if (PlayerPrefs.GetInt("SoundOn") > 0)
			{
				SoundBtn.SetToggleState(1);
			}
			else
			{
				SoundBtn.SetToggleState(0);
			}
			
			// Reapplies the sound levels so effects match the toggle states just restored.
			ResetSoundLevels();
		}
		else
		{
			panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		}
	}

	void Start () 
	{}

	void Update () 
	{}
	
	void OnPostRender() 
	{}	
}
