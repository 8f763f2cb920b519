/*
 * One game-mode entry in the level-select scroll list, for the level that LevelSelectPanel holds
 * when this entry is enabled. Setting ItemIndex decides the lock state, shows stars or a lock, and
 * picks the foreground frame and the title. Mode 0 is always open, and each later mode opens once
 * the mode before it on the same level has a stored star count above zero. A tap on an open mode
 * passes it to LevelSelectPanel as an eGameMode.
 */
using UnityEngine;

public class LevelModeSelector : MonoBehaviour
{
	private const int MAX_STARS = 3;
	
	public UIButton btnItem = null;
	public PackedSprite sprImageBg = null;
	public PackedSprite sprImageFg = null;
	public PackedSprite sprBar = null;
	public PackedSprite sprLock = null;
	public PackedSprite[] sprStars = null;
	public TextMesh txtTitle = null;
	public TextMesh txtSelect = null;
	
	private int itemIndex = 0;
	
	private eLevelName currentLevel = eLevelName.NULL;
	
	public int ItemIndex
	{
		set { itemIndex = value; UpdateSelector(); }
	}
	
	private void OnEnable()
	{
		// The level is captured once, when the entry is enabled; the unlock check, the star keys
		// and the race foreground frames all read this copy.
		currentLevel = LevelSelectPanel.instance.CurrentLevel;
	}
	
	private void Start()
	{
		btnItem.SetInputDelegate(OnTouchedDelegate);

		if(LevelSelectPanel.instance != null)
		{
			// The background frame number equals the level's enum value, or 0 when no panel
			// instance exists.
			sprImageBg.PlayAnim((int)currentLevel);
		}
		else
		{
			sprImageBg.PlayAnim(0);
		}
	}
	
	/// <summary>
	/// Example: mode 2 of level 1 opens when the key GameInfo_StarCount_1_1 holds 1 or more, and a
	/// missing key reads as 0.
	/// </summary>
	private bool ModeIsUnlocked(int modeIndex)
	{
		bool bUnlocked = false;
		
		if(modeIndex == 0)
		{
			bUnlocked = true;
		}
		else
		{
			// only unlock the next mode if the previous mode has at least one star
			string strKey = string.Format("GameInfo_StarCount_{0}_{1}", (int)currentLevel, modeIndex-1);
			int numStars = PlayerPrefs.GetInt(strKey,0);
			if(numStars > 0)
			{
				bUnlocked = true;
			}
		}
		
		return bUnlocked;
	}
	
	private void OnTouchedDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			sprBar.PlayAnim(1);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			sprBar.PlayAnim(0);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sprBar.PlayAnim(0);

			// A tap on a locked mode selects nothing, but the click feedback below still runs.
			if(ModeIsUnlocked(itemIndex))
			{
				LevelSelectPanel.instance.OnGameModeSelectedEvent((eGameMode)itemIndex);
			}
				
			MainMenuManager.instance.OnButtonClickEvent();
		}
	}

	private void UpdateStars()
	{
		// The key combines the level and the mode, and a missing key yields 0 stars.
		string strKey = string.Format("GameInfo_StarCount_{0}_{1}", (int)currentLevel, itemIndex);
		int numStars = PlayerPrefs.GetInt(strKey);

		// Expects sprStars to hold at least MAX_STARS entries; with numStars 2, stars 0 and 1 play
		// frame 1 and star 2 plays frame 0.
		for(int iStar = 0; iStar < MAX_STARS; ++iStar)
		{
			sprStars[iStar].gameObject.SetActive(true);
			if(iStar < numStars)
			{
				sprStars[iStar].PlayAnim(1);
			}
			else
			{
				sprStars[iStar].PlayAnim(0);
			}
		}
	}

	private void HideStars()
	{
		for(int iStar = 0; iStar < MAX_STARS; ++iStar)
		{
			sprStars[iStar].gameObject.SetActive(false);
		}
	}

	private void ShowLockState()
	{
		if(ModeIsUnlocked(itemIndex))
		{
			UpdateStars();
			sprLock.gameObject.SetActive(false);
			txtSelect.text = string.Empty;
		}
		else
		{
			HideStars();
			sprLock.gameObject.SetActive(true);
			txtSelect.text = TextManager.GetText("LOCKED");
		}
	}

	private void UpdateSelector()
	{
		int imageFgIndex = 0;
		// The lock state is set first, so the stars and the select text reflect the current index
		// before the title is chosen.
		ShowLockState();
		
		switch (itemIndex)
		{
		case 0:
			sprImageFg.PlayAnim(0);
			txtTitle.text = TextManager.GetText("GAME_MODE_TIME_TRIAL_FWD");
			break;
		case 1:
			sprImageFg.PlayAnim(1);
			txtTitle.text = TextManager.GetText("GAME_MODE_TIME_TRIAL_BWD");
			break;
		case 2:
			// Race modes use frames that depend on the level, after time-trial frames 0 and 1;
			// level 1 gives frame 4 here and frame 5 for the backward race.
			imageFgIndex = 2 * (int)currentLevel + 2;
			sprImageFg.PlayAnim(imageFgIndex);
			txtTitle.text = TextManager.GetText("GAME_MODE_RACE_FWD");
			break;
		case 3:
			imageFgIndex = 2 * (int)currentLevel + 3;
			sprImageFg.PlayAnim(imageFgIndex);
			// A level not listed here leaves the title text unchanged.
			switch(currentLevel)
			{
			case eLevelName.INFINITE_OCEAN:
				txtTitle.text = TextManager.GetText("GAME_MODE_RACE_BWD");
				break;
			case eLevelName.SHARK_EYE_MOUNTAIN:
				txtTitle.text = TextManager.GetText("GAME_MODE_RACE_BWD_SEM");
				break;
			case eLevelName.PILLAR_OF_CONTROL:
				txtTitle.text = TextManager.GetText("GAME_MODE_RACE_BWD_POC");
				break;
			case eLevelName.PILLAR_OF_BALANCE:
				txtTitle.text = TextManager.GetText("GAME_MODE_RACE_BWD_POB");
				break;
			case eLevelName.TRACK_05:
				txtTitle.text = TextManager.GetText("GAME_MODE_RACE_BWD_T5");
				break;
			}
			break;
		// Any index outside 0 to 3 gets the forward time-trial frame and title.
		default:
			sprImageFg.PlayAnim(0);
			txtTitle.text = TextManager.GetText("GAME_MODE_TIME_TRIAL_FWD");
			break;
		}
	}
}
