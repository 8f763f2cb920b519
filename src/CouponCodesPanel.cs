/*
 * Panel whose Main Menu handler asks the panel manager to bring in the main menu panel, while its
 * music, sound and settings handlers only log the tap.
 */
using UnityEngine;

public class CouponCodesPanel : EMS_Panel
{
	protected override void OnEnable()
	{
		base.OnEnable();

		if(isStartEventComplete)
		{}
	}

	protected override void Start()
	{
		base.Start();
	}
	
	void OnMainMenuEvent()
	{
		Debug.Log("Main Menu Tapped!");
		
		panelManager.BringIn("MainMenuPanel");
	}	
	
	void OnMusicOnOffEvent()
	{
		Debug.Log("Music On Off Tapped!");
	}

	void OnSoundOnOffEvent()
	{
		Debug.Log("Sound On Off Tapped!");
	}

	void OnSettingsEvent()
	{
		Debug.Log("Settings Tapped!");
	}

}
