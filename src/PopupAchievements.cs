/*
 * Fills the achievement popup with the three achievements of the current track and jewel. On show,
 * the bars and counter are blanked at once and DelayedInit is scheduled 0.05 s later. DelayedInit
 * reads track and jewel from AchievementsPanel, titles and descriptions from MainMenuManager, and
 * completion flags from PlayerPrefs. It then sets the ticks, the n/3 counter, the jewel sprite and
 * the bar colour.
 */
using UnityEngine;

public class PopupAchievements : PopupMessagePanel
{
	/* EditorPublicVariables */
	public PackedSprite sprJewel;
	public PopupAchievementBar[] achievementBars;
	public TextMesh txtJewelCounter;
	
	/* EditorPrivateVariables */

	/* PublicVariables */
	
	/* PrivateVariables */
	private Color winxOrange = Color.white;
	private Color winxBlue = Color.white;
	private Color winxRed = Color.white;
	private Color winxGreen = Color.white;
	private Color winxPurple = Color.white;
	
	/* Accessors */

	/* Mutators */

	/* UnityMessages */
	public override void Start()
	{
		base.Start();
		// Until Start runs, each of these colour fields stays white.
		winxOrange = ColorExtensions.ColorFromRGB(winxOrange, 255, 203, 165, 255);
		winxBlue = ColorExtensions.ColorFromRGB(winxBlue, 187, 233, 251, 255);
		winxRed = ColorExtensions.ColorFromRGB(winxRed, 255, 177, 177, 255);
		winxGreen = ColorExtensions.ColorFromRGB(winxGreen, 161, 236, 172, 255);
		winxPurple = ColorExtensions.ColorFromRGB(winxPurple, 234, 191, 255, 255);

		// Assumes at least three bars are assigned, as does every loop in this class.
		for (int i = 0; i < 3; i++)
		{
			achievementBars[i].BackgroundColour = winxOrange;
		}
	}

	/* PublicMethods */
	public override void OnShowPanelEvent(IPopupPanel target)
	{
        // Blanking first means the previous popup's text and ticks do not show while DelayedInit
        // is pending.
        ClearAchievements();
        Invoke("DelayedInit", 0.05f);
		base.OnShowPanelEvent(target);
	}
	
	/* PrivateMethods */
	private void ClearAchievements()
    {
        txtJewelCounter.text = string.Empty;
        sprJewel.gameObject.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            achievementBars[i].Title = string.Empty;
            achievementBars[i].Description = string.Empty;
            achievementBars[i].TickActivated = false;
        }
	}
	
	private void DelayedInit()
	{
		int track = AchievementsPanel.instance.CurrentTrack;
		int jewel = AchievementsPanel.instance.CurrentJewel;
		// Each jewel owns three consecutive achievement numbers counted from one. Jewel 2 gives 7,
		// so the keys end in 07, 08 and 09.
		int achievementNumber = (jewel * 3) + 1;
		string preFix = string.Empty, key = string.Empty;
		int completeCount = 0;
		string[] titles = MainMenuManager.instance.GetLevelAchievementNames(track, jewel);
		string[] descs = MainMenuManager.instance.GetLevelAchievementDescriptions(track, jewel);
		
		switch ((eAchievementStories)track)
        {
            case eAchievementStories.INDOOR_OUTDOOR_CHALL:
				preFix = "ACHIEVE_IO_";
				break;
			case eAchievementStories.SEASONS_FAIRIES:
				preFix = "ACHIEVE_SEM_";
				break;
			case eAchievementStories.POC3:
				preFix = "ACHIEVE_POC_";
				break;
			case eAchievementStories.POB2:
				preFix = "ACHIEVE_POB_";
				break;
			case eAchievementStories.TRACK5:
				preFix = "ACHIEVE_T5_";
				break;
			// An unknown track falls back to the first track's prefix.
			default:
				preFix = "ACHIEVE_IO_";
				break;
        }
		
		for (int i = 0; i < 3; i++)
		{
			achievementBars[i].Title = titles[i];
			achievementBars[i].Description = descs[i];
			// With prefix ACHIEVE_IO_, achievementNumber 4 and i = 1, the key is ACHIEVE_IO_05. A
			// missing key reads as 0 and counts as not done.
			key = preFix + (achievementNumber + i).ToString("00");
			if (PlayerPrefs.GetInt(key) > 0)
			{
				achievementBars[i].TickActivated = true;
				completeCount++;
			}
			else
			{
				achievementBars[i].TickActivated = false;
			}
		}
		txtJewelCounter.text = completeCount + "/3";
		sprJewel.gameObject.SetActive(true);
		// The jewel index is used directly as the jewel sprite's animation index.
		sprJewel.PlayAnim(jewel);


		Color achievementBarBgColour;
		switch ((eAchievementStories)jewel)
		{
		case eAchievementStories.INDOOR_OUTDOOR_CHALL:
			achievementBarBgColour = winxOrange;
			break;
		case eAchievementStories.SEASONS_FAIRIES:
			achievementBarBgColour = winxBlue;
			break;
		case eAchievementStories.POC3:
			achievementBarBgColour = winxRed;
			break;
		case eAchievementStories.POB2:
			achievementBarBgColour = winxGreen;
			break;
		case eAchievementStories.TRACK5:
		default:
			achievementBarBgColour = winxPurple;
			break;
		}
		
		for(int i = 0; i < 3; i++)
		{
			achievementBars[i].BackgroundColour = achievementBarBgColour;
		}
	}
}
