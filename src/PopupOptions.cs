/*
 * Options popup that copies saved music, sound and control settings into its toggles and radio
 * buttons on each enable after Start, writes control changes back to PlayerPrefs, and builds a
 * scrolling credits list. Start registers OnControlChangeEvent on both radio buttons, while the
 * music and sound toggles only reach MainMenuManager when PopupManager reports the NORMAL GUI
 * state. The credits list is built once from localized text split into lines, where a '#' marks a
 * styled heading and a '$' marks a logo slot. The remaining handlers close the popup to restore
 * purchases or open external pages.
 */
using UnityEngine;

public class PopupOptions : PopupMessagePanel
{
	// ____________________ BEGIN INSPECTOR _____________________
	public UIStateToggleBtn tglMusicOnOff;
	public UIStateToggleBtn tglSoundOnOff;
	public UIRadioBtn rBtnControlTilt;
	public UIRadioBtn rBtnControlThumbstick;
    public GameObject btnRestorePurchases;

    public UIScrollList scrollListCredits;
    public GameObject pfbListItem;
    public GameObject pfbListItemLogoEMS;
    public GameObject pfbListItemLogoTSU;
    
	// ____________________ END INSPECTOR _____________________
	private bool isScrollListPopulated = false;
    /// <summary>
    /// Shown after a 'v' as the last credits line.
    /// </summary>
    public string CreditsVersionNumber = "1.2.1";
	/// <summary>
	/// Only defers to the base, so closing follows PopupMessagePanel.OnOkEvent.
	/// </summary>
	public override void OnOkEvent()
	{
		base.OnOkEvent();
	}
	
	public override void OnEnable()
	{
		// Skipped on the first enable, which Unity runs before Start; this override sets no button
		// captions.
		if( isStartEventComplete )
		{
            // Any stored value above 0 means on; a missing key reads as 0, so the toggle shows
            // off.
            if( PlayerPrefs.GetInt("MusicOn") > 0 )
            {
                tglMusicOnOff.SetToggleState(1);
            }
            else
            {
                tglMusicOnOff.SetToggleState(0);
            }

            if( PlayerPrefs.GetInt("SoundOn") > 0 )
            {
                tglSoundOnOff.SetToggleState(1);
            }
            else
            {
                tglSoundOnOff.SetToggleState(0);
            }


            // Saved mode 0 selects thumbstick; any other value, or no saved key, selects tilt.
            if( PlayerPrefs.HasKey("ControlMode") )
            {
                switch( PlayerPrefs.GetInt("ControlMode") )
                {
                case 0:
                    rBtnControlThumbstick.Value = true;
					break;					
				case 1:
				case 2:
				case 3:
				default:
                    rBtnControlTilt.Value = true;
                    break;
                }
            }
            else
            {
                rBtnControlTilt.Value = true;
            }

            if( !isScrollListPopulated )
            {
                PopulateScrollList();
            }
            // Runs on every enable after Start, after any first-time build, which itself scrolls
            // to item 0.
            scrollListCredits.ScrollToItem(1, 0.0f);

        }

        // Runs on every enable, including the first; hides the restore-purchases button when
        // IAPManager reports that Android platform value.
        if( IAPManager.instance != null && 
            IAPManager.instance.AndroidPlatform == IAPManager.eIAPPlatform.ANDROID_GOOGLE &&
			btnRestorePurchases != null )
		{
			btnRestorePurchases.SetActive(false);
		}
    }

    public override void Start()
    {
        base.Start();

        // Both radio buttons share one handler, which tells them apart by reference.
        if( rBtnControlTilt != null && rBtnControlThumbstick != null )
        {
            rBtnControlTilt.AddValueChangedDelegate(OnControlChangeEvent);
            rBtnControlThumbstick.AddValueChangedDelegate(OnControlChangeEvent);
        }        
    }

    private void PopulateScrollList()
    {
        scrollListCredits.ClearList( false );

        string strOut = TextManager.GetText("MSG_CREDITS");
        // When MSG_CREDITS does not end in a newline, these five newlines split into four empty
        // list items between the two credit blocks; the two below give one empty item before the
        // version line.
        strOut += "\n\n\n\n\n";
        strOut += TextManager.GetText( "MSG_CREDITSWINX" );
        strOut += "\n\n";
        strOut += "v" + CreditsVersionNumber;

        // Each line becomes one list item. A line with a '#' becomes a heading showing the text
        // before its first '#', so 'Art#' shows 'Art'. A line with a '$' and no '#' becomes a logo
        // with no text.
        string[] splitLines = strOut.Split('\n');

        UIListItem item = null;
        bool    bCustomText = false;
        bool    bCustomLogo = false;
        int     logoCount = 0;
        int     hashPos = 0;
        string  txtValue = string.Empty;
        Color   white = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        foreach ( string line in splitLines )
        {
            bCustomText = false;
            bCustomLogo = false;

            if( line.Contains("#") )
            {
                // We have a font setting/change
                bCustomText = true;
                hashPos = line.IndexOf("#");
                txtValue = line.Substring(0, hashPos);

            }
            else if( line.Contains("$") )
            {
                // We have logo swap command
                bCustomLogo = true;
                txtValue = string.Empty;
            }
            else
            {
                txtValue = line;
            }

            if( bCustomText )
            {
                item = (UIListItem)scrollListCredits.CreateItem( pfbListItem, txtValue );

                // Two specific heading texts get size 30 and a darker purple; every other heading
                // gets size 26 and a lighter purple.
                if( txtValue == "Alnero Studios" || txtValue == "Bluefield Games" )
                {
                    item.spriteText.SetCharacterSize( 30.0f );
                    item.spriteText.SetColor( white.ColorFromRGB(63, 29, 105, 255) );
                }
                else
                {
                    item.spriteText.SetCharacterSize( 26.0f );
                    item.spriteText.SetColor( white.ColorFromRGB(124, 75, 181, 255) );
                }
            }
            else if( bCustomLogo )
            {
                // The first '$' line places the pfbListItemLogoTSU prefab, and every later one
                // places pfbListItemLogoEMS.
                if( logoCount == 0)
                {
                    scrollListCredits.CreateItem( pfbListItemLogoTSU );
                }
                else
                {
                    scrollListCredits.CreateItem( pfbListItemLogoEMS );
                }
                logoCount++;

            }
            else
            {
                // Plain lines, including empty ones, become default text items.
                item = (UIListItem)scrollListCredits.CreateItem( pfbListItem, txtValue );
            }
        }

        scrollListCredits.ScrollToItem(0, 0.0f);

        isScrollListPopulated = true;
    }
    
	/// <summary>
	/// In NORMAL GUI state, StateNum 0 turns music off and any other state turns it on; in any
	/// other GUI state the toggle is flipped back, undoing the click.
	/// </summary>
	void OnMusicOnOffEvent()
	{ 
		if( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{
			if( tglMusicOnOff.StateNum == 0 )
			{
				MainMenuManager.instance.SetMusicOn(false);
			}
			else
			{
				MainMenuManager.instance.SetMusicOn(true);
			}
		}
		else
		{
			if( tglMusicOnOff.StateNum == 0 )
			{
				tglMusicOnOff.SetToggleState(1);
			}
			else
			{
				tglMusicOnOff.SetToggleState(0);
			}
		}
	}
	
	/// <summary>
	/// Same rule as OnMusicOnOffEvent, applied to sound.
	/// </summary>
	void OnSoundOnOffEvent()
	{
		if( PopupManager.instance.CurrentGuiState == eGuiState.NORMAL )
		{
			if( tglSoundOnOff.StateNum == 0 )
			{
				MainMenuManager.instance.SetSoundOn(false);
			}
			else
			{
				MainMenuManager.instance.SetSoundOn(true);
			}
		}
		else
		{
			if( tglSoundOnOff.StateNum == 0 )
			{
				tglSoundOnOff.SetToggleState(1);
			}
			else
			{
				tglSoundOnOff.SetToggleState(0);
			}
		}
	}


	/// <summary>
	/// Writes only for the button that is now selected, so a callback from a button that is not
	/// selected saves nothing; tilt stores 3, which OnEnable reads back as tilt.
	/// </summary>
	void OnControlChangeEvent( IUIObject obj )
    {
        if( object.ReferenceEquals(obj, rBtnControlTilt) && rBtnControlTilt.Value )
        {
            PlayerPrefs.SetInt("ControlMode", 3); // accel
        }        

        if( object.ReferenceEquals(obj, rBtnControlThumbstick) && rBtnControlThumbstick.Value )
        {
            PlayerPrefs.SetInt("ControlMode", 0); // thumbstick
        }
	}

	/// <summary>
	/// Closes the popup through OnOkEvent first, then asks the main menu panel to restore
	/// purchases.
	/// </summary>
	void OnRestorePreviousPurchases()
    {
        OnOkEvent();
        MainMenuPanel.instance.OnRestorePurchasesEvent();
    }

    /// <summary>
    /// Opens the game's social page in the system browser via Application.OpenURL; the three
    /// handlers below do the same for their own pages.
    /// </summary>
    void OnFacebookEvent()
    {
                string theURL = "https://www.facebook.com/examplegame";
                Application.OpenURL(theURL);
    }

    void OnTwitterEvent()
    {
                string theURL = "https://twitter.com/examplegame";
                Application.OpenURL(theURL);
    }

    void OnYoutubeEvent()
    {
                string theURL = "https://www.youtube.com/examplegame";
                Application.OpenURL(theURL);
    }

    void OnGaltelorClubEvent()
    {
                string theURL = "http://www.examplegame.example/";
                Application.OpenURL(theURL);
    }
}
