/*
 * A panel built on EMS_Panel that adds nothing to enabling or starting; its handlers only log,
 * except the main menu one, which brings in MainMenuPanel.
 */
using UnityEngine;

public class CharityHeartsPanel : EMS_Panel
{
    protected override void OnEnable()
    {
        base.OnEnable();
        if (isStartEventComplete)
        {
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    private void OnMainMenuEvent()
    {
        Debug.Log("Main Menu Tapped!");

        // panelManager is assigned in the base Start, so this handler relies on Start having run
        // first.
        panelManager.BringIn("MainMenuPanel");
    }

    private void OnMusicOnOffEvent()
    {
        Debug.Log("Music On Off Tapped!");
    }

    private void OnSoundOnOffEvent()
    {
        Debug.Log("Sound On Off Tapped!");
    }

    private void OnSettingsEvent()
    {
        Debug.Log("Settings Tapped!");
    }
}
