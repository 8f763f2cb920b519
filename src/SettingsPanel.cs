/*
 * Handles the settings screen's buttons. The main-menu button brings in MainMenuPanel through the
 * inherited panelManager, and the music, sound and settings buttons only log their taps.
 */
using UnityEngine;

public class SettingsPanel : EMS_Panel
{
    protected override void OnEnable()
    {
        base.OnEnable();

        if (isStartEventComplete == true)
        {
        }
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
