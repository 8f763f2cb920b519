using UnityEngine;
using ChartboostSDK;

// Manages the Advertising objects, and allows a single point of access to show an ad and detect if an ad is showing
//
// Ads may be one of three types:
//      Standard Ad - a simple image panel with a URL from WebService
//      Video Ad - a video which will reward the player after viewing from start to finish
//      Chartboost Ad - uses the Chartboost framework: http://www.chartboost.com
//
// A Standard Ad may be shown on it's own in normal operation when InterstitialAdManager.ShowAd() is called with freqency of the setting "InterstitialFreq".
// If the InterstitialAdManager.m_showVideoAds and/or InterstitialAdManager.m_showChartBoost are set TRUE then a Standard Ad may
// be interleaved with the video and/or chartboost adds. For example, if AdsBetweenHouseAds is 2 the pattern of ads displayed would be:
//      Standard Ad, 2 * Video/Chart) 
//
// The type of ad to be selected is thus:
//      if no Video or Chartboost ads available, show Standard Ad
//      if available > chance to show Standard Ad?
//          if Standard Ad > show it and reset counter of ads shown
//       if Video > show it and incr counter of ads shown
//       if Chartboost > show it and incr counter of ads shown



public class InterstitialAdManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awoken instance is the one other code reaches.
    /// </summary>
    public static InterstitialAdManager instance = null;
    private static bool OverideAdsForLanguage = false;
    
    public GameObject AdvertObject = null;   // if exists - contains a texture object which in-turn contains the TextureFromWebService component
    public GameObject ClickObject = null;	 // if exist, marks the black background of the ad panel where non-link ads inside the panel will be clickable, where a link ad will open the external link
    
    /// <summary>
    /// Static, so the count of external ads since the last standard ad survives scene reloads and
    /// new instances. ShowAd resets it only when it picks a standard ad.
    /// </summary>
    static int m_adsSinceHouseAd = 0;
    
    /// <summary>
    /// Static guards, so AdColony.Configure and the first Chartboost cache run only once per
    /// process even if this manager is created again.
    /// </summary>
    static bool AdColonySetUp = false;
    static bool ChartboostSetUp = false;
    
    bool m_showVideoAds = false;
    bool m_showChartBoost = false;
    bool m_videoPlaying = false;
    
    GameObject m_PopupRewardMessage;
    TextMesh m_txtMessageReward;
    GameObject m_pfbBtnVideoOk;
    GameObject m_objClickConsume;
	
	/// <summary>
	/// Start sets this from the percent setting "InterstitialFreq": 40 becomes 0.4, and 0.2 when
	/// HasWFS is true.
	/// </summary>
	float P_interstitial = 1; 		// probability setting - 1 is always, 0 is never (expressed as a % when received)
	int AdsBetweenHouseAds = 2; 	// the number of external ads to be shown between House Ads

	// AdColony keys for live apps
	static string AdColonyID = "YOUR_ADCOLONY_APP_ID";
    static string GoogleAppID = "YOUR_ADCOLONY_APP_ID";
	static string AmazonAppID = "YOUR_ADCOLONY_AMAZON_APP_ID";

    static string AdColonyZoneIDrewardType = "YOUR_ADCOLONY_ZONE_ID";
    static string GoogleZoneID = "YOUR_ADCOLONY_ZONE_ID";
    static string GoogleZoneIDExtra = "YOUR_ADCOLONY_ZONE_ID_EXTRA";
    static string AmazonZoneID = "YOUR_ADCOLONY_AMAZON_ZONE_ID";
    static string AmazonZoneIDExtra = "YOUR_ADCOLONY_AMAZON_ZONE_ID_EXTRA";

    public bool IsShowingAd
    {
        // True while any of these is up: the standard ad panel, an AdColony video, the reward
        // popup or a Chartboost impression.
        get { return AdvertObject.activeInHierarchy || m_videoPlaying || (m_PopupRewardMessage && m_PopupRewardMessage.activeInHierarchy) || Chartboost.isImpressionVisible(); }
    }

    // Use this for initialization
    void Awake ()
    {
        instance = this; //initialise singleton
        
        // These must run before the callback registration below, because they set m_showVideoAds,
        // which gates it.
        SetUpAdColony();
        SetUpChartBoost();
    
        // get text mesh object for reward message
        GameObject txtMessage = GameObject.Find("txtMessageReward");
        if (txtMessage != null)
        {
            m_txtMessageReward = txtMessage.GetComponent<TextMesh>();
        }
    
        m_pfbBtnVideoOk = GameObject.Find("pfbBtnVideoOk");
        m_PopupRewardMessage = GameObject.Find("PopupRewardMessage");
        HidePopup();
    

        // object to consume clicks from pause menu popup to stop pause menu from shutting when player clicks button
        m_objClickConsume = GameObject.Find("objClickConsume");
        if (m_objClickConsume != null)
        {
            BoxCollider2D boxCollider = m_objClickConsume.GetComponent<BoxCollider2D>();
            if (boxCollider != null)
            {
                boxCollider.size = new Vector2(Screen.width, Screen.height);
            }
        
            m_objClickConsume.SetActive(false);
        }
        
        // if video ads present and enabled, register for callback events exposed by the AdColony framework
        if (m_showVideoAds)
        {
            AdColony.OnVideoFinished += VideoFinished;
            // This assigns rather than adds, so it replaces any handler already set. OnDestroy
            // sets it back to null.
            AdColony.OnV4VCResult    = OnV4VCResult;
        }
    }
    
    internal void SetUpAdColony()
    {
        // Video ads are used only in an Android device build, and never when the system language
        // is Italian.
        if (!Application.isEditor && Application.platform == RuntimePlatform.Android && AllCountryAdsAvailableForLanguage(Application.systemLanguage))
        {
            m_showVideoAds = true;
        }

        if (m_showVideoAds && !AdColonySetUp)
        {
            string clientOptions = "version:1.5.4" + "," + "store:google";

            // Languages listed in AdsAvailableForLanguage use GoogleZoneID and all others use
            // GoogleZoneIDExtra. The choice is made once, since AdColonySetUp is static.
            if (AdsAvailableForLanguage(Application.systemLanguage))
            {
                AdColonyZoneIDrewardType = GoogleZoneID;
            }
            else
            {
                AdColonyZoneIDrewardType = GoogleZoneIDExtra;
            }

            // Only this one zone is registered, so VideoRewardAdAvailable and PlayAdVideo query
            // the same zone.
            AdColony.Configure(clientOptions, AdColonyID, new string[] { AdColonyZoneIDrewardType });
            AdColonySetUp = true;
        }
    }

    // function to cancel video/pause by closing the reward popup
    public void CloseRewardPopup()
    {
        m_videoPlaying = false;
        HidePopup();
    }

    /// <summary>
    /// Adds to both the running total and the last-collected count. A missing key counts as 0.
    /// </summary>
    void AddHeartsReward(int rewardHearts)
    {
        int totalHearts = 0;
        if (PlayerPrefs.HasKey("GameInfo_NumHeartsCollected"))
        {
            totalHearts = PlayerPrefs.GetInt("GameInfo_NumHeartsCollected");
        }
        totalHearts += rewardHearts;
        PlayerPrefs.SetInt("GameInfo_NumHeartsCollected", totalHearts);


        int lastHearts = 0;
        if (PlayerPrefs.HasKey("GameInfo_LastNumHeartsCollected"))
        {
            lastHearts = PlayerPrefs.GetInt("GameInfo_LastNumHeartsCollected");
        }
        lastHearts += rewardHearts;
        PlayerPrefs.SetInt("GameInfo_LastNumHeartsCollected", lastHearts);

    }

    void OnDestroy()
    {
        // Unsubscribes under the same flag that Awake used to subscribe.
        if (m_showVideoAds)
        {
            AdColony.OnVideoFinished -= VideoFinished;
            AdColony.OnV4VCResult = null;
        }
    }

	void Start ()
	{
		if (WebServiceHandler.instance != null)
		{
			// The setting is a percent. When it is missing the default 0 gives P_interstitial 0,
			// so the random roll in ShowWebAd never shows the panel.
			P_interstitial = WebServiceHandler.instance.GetSettingInt("InterstitialFreq", 0)*0.01f;
			if (WebServiceHandler.instance.HasWFS)
			{
				P_interstitial *= 0.5f; // halve probability that single ad to be displayed when WFS applies
			}
		}
    		
   	    Debug.Log("P_interstitial = "+P_interstitial.ToString("N1"));
	}

    // is it ok to show an ad in the current language?
    bool AdsAvailableForLanguage(SystemLanguage currentSetting)
    {
        if (OverideAdsForLanguage)
            return true;

        switch (currentSetting)
        {
            case SystemLanguage.Thai:
            case SystemLanguage.Turkish:
            case SystemLanguage.Vietnamese:
            case SystemLanguage.Portuguese:
            case SystemLanguage.Russian:
            case SystemLanguage.Chinese:
            case SystemLanguage.Indonesian:
                return true;
            default:
                break;
        }
        return false;
    }

    bool AllCountryAdsAvailableForLanguage(SystemLanguage currentSetting)
    {
        switch (currentSetting)
        {
            case SystemLanguage.Italian:
                return false;
            default:
                break;
        }
        return true;
    }

	// choose which type of ad to show and show it
    public void ShowAd() // Use instead of AdvertObject.SetActive(true);
    {
        // Video, then Chartboost, is allowed only while fewer than AdsBetweenHouseAds have run
        // since the last standard ad. With 2 the cycle is standard, external, external. If neither
        // is available it falls through to a standard ad.
        bool isOkToShowHouseAd = m_showVideoAds && m_adsSinceHouseAd < AdsBetweenHouseAds;
        if (isOkToShowHouseAd && VideoRewardAdAvailable())
        {
            // Counted when the offer popup opens, before the player confirms.
            m_adsSinceHouseAd++;
            PlayAdVideo();  // show a video reward ad
        }
        else if (isOkToShowHouseAd && ChartBoostAdAvailable())
        {
            m_adsSinceHouseAd++;
            ChartBoostShowAd();     // show a chartboost ad
        }
        else
        {
            // Reset even when ShowWebAd returns early or its random roll shows nothing.
            m_adsSinceHouseAd = 0;
            ShowWebAd();            // show a standard ad
        }
    }

	// get a "standard" texturable object from TextureFromWebService
    void ShowWebAd()
    {
    	TextureFromWebService tWFSObj;
    		
        // Looked up on this object, not on AdvertObject.
        tWFSObj = gameObject.GetComponent<TextureFromWebService>();
        if (tWFSObj != null)
        {
            // Only a component that is present but not yet loaded blocks the ad. A missing
            // component just logs and goes on.
            if (!tWFSObj.ReadyToDisplay)
            {
                Debug.LogWarning("Ad not ready to display");
                return;
            }
        }
        else
        {
            Debug.LogWarning("No texturable object");
        }
        
        Debug.Log("Showing Ad");
		// With P_interstitial 0.3 the panel opens on about 30% of calls, and with 1 on every call.
		if (Random.value < P_interstitial)
		{
			AdvertObject.SetActive(true);  
		}  
    }


    public void HideAd() // Use instead of AdvertObject.SetActive(false);
    {
        Debug.Log("Hiding Ad");
        AdvertObject.SetActive(false);
    }
    
    public void DoNothing() // event sent when player clicks while the ad panel is showing
    {
        Debug.Log("Screen pressed while ad showing");
    }

    public void OpenAdURL() // event sent when player presses a Standard Ad panel
    {
        TextureFromWebService tWFSObj;

        tWFSObj = gameObject.GetComponent<TextureFromWebService>();
        if ((tWFSObj != null) && (tWFSObj.UseLink)) // texture from standard web ad is a texture from an external server with a link
        {
            string strURL = WebServiceHandler.instance.GetSettingString("InterstitialURL", "http://www.game-site.example/games");
            Application.OpenURL(strURL);
        }
        // The panel closes whether or not a link was opened.
        HideAd();
    }
    
    internal void SetUpChartBoost()
    {
        if (!Application.isEditor && Application.platform == RuntimePlatform.Android && AllCountryAdsAvailableForLanguage(Application.systemLanguage))
        {
             m_showChartBoost = true;
        }

        if (m_showChartBoost && !ChartboostSetUp)
        {
            // Prefetches so hasInterstitial can be true by the first ShowAd.
            Chartboost.cacheInterstitial( ChartboostLocation );
            ChartboostSetUp = true;
        }
    }
    
    private CBLocation ChartboostLocation = CBLocation.Default;
    
    // is a chartboost advert ready?
    bool ChartBoostAdAvailable()
    {
        if (m_showChartBoost)
        {
            return Chartboost.hasInterstitial( ChartboostLocation );     
        }
        
        return false;
    }

    // show the chartboost advert
    internal void ChartBoostShowAd()
    {
        if (m_showChartBoost && Chartboost.hasInterstitial( ChartboostLocation ))
        {
            Chartboost.showInterstitial( ChartboostLocation );
        }
        else if (m_showChartBoost)
        {
            // Nothing cached, so request one for a later call.
            Chartboost.cacheInterstitial( ChartboostLocation );
        }
    }

    // remove reward popup from screen
    void HidePopup()
    {
        if(m_PopupRewardMessage)
        {
            m_PopupRewardMessage.SetActive(false);
            // Pushed far back on z as well as disabled, so it stays out of view.
            m_PopupRewardMessage.transform.localPosition = new Vector3(0, 0, 3000); 
        }
    }
    
    // show reward popup for player to choose to watch a video on
    void ShowRewardAdPopup(string strText, bool showOK)
    {
        if(m_txtMessageReward != null)
        {
            m_txtMessageReward.text = strText;
        } 
        // The OK button is shown for the offer and hidden for the reward confirmation. It is
        // toggled only when its state differs.
        if((m_pfbBtnVideoOk != null) && (m_pfbBtnVideoOk.activeSelf != showOK)) // button is either ok> prompt player, or close > close popup
        {
            m_pfbBtnVideoOk.SetActive(showOK);
        }
        if(m_PopupRewardMessage)
        {
            m_PopupRewardMessage.SetActive(true);
            m_PopupRewardMessage.transform.localPosition = new Vector3(0, 0, -30); // -30 so it always appears in front of all other objects
        }
        else
        {
            // With no popup object, clear the video flag so it does not stay set.
            m_videoPlaying = false;
        }
    }

    // is it ok to play a video
    bool VideoRewardAdAvailable()
    {
        if (m_showVideoAds)
        {
            return AdColony.IsV4VCAvailable(AdColonyZoneIDrewardType);
        }
        return false;
   }

    void VideoFinished(bool adShown)
    {
        Debug.Log("AdColony:VideoFinished");
        // When an ad was shown the flag stays set until OnV4VCResult fails or CloseRewardPopup
        // runs.
        if (!adShown)
        {
            m_videoPlaying = false;
        }
    }

    // play the video as requested
    public void PlayAdVideo() // wrapper to decide which V4VC to show, from VideoRewardAdAvailable choice
    {
        // Only opens the offer popup. The video itself starts from PlayVideoConfirmed.
        if (AdColony.IsV4VCAvailable(AdColonyZoneIDrewardType))
        {
            int rewardHearts = AdColony.GetV4VCAmount(AdColonyZoneIDrewardType);
            string strRewardText = TextManager.GetText("ADS_WATCH_VIDEO");
            // The localized text carries "(0)" as the reward placeholder, e.g. "(0) hearts"
            // becomes "5 hearts".
            if (strRewardText.Contains("(0)"))
                strRewardText = strRewardText.Replace("(0)", (rewardHearts).ToString());
            ShowRewardAdPopup(strRewardText, true);
        }
    }
    
    // Call to play ad after player has seen popup and pressed OK button
    void PlayVideoConfirmed() // after reward popup confirmed, need to play ad
    {
        HidePopup();
        // Both AdColony popups are off because this game's own popup has already made the offer.
        PlayV4VCAd(AdColonyZoneIDrewardType, false, false);
    }

    public void PlayV4VCAd(string zoneID, bool prePopup, bool postPopup)
    {
        if (AdColony.IsV4VCAvailable(zoneID))
        {
            Debug.Log("AdColony:Play AdColony V4VC Ad");
            // Set before the SDK call, so IsShowingAd is already true while the video starts.
            m_videoPlaying = true; // flag to be reset when video finishes
            if (prePopup) // AdColony provided popup to choose to play video
            {
                AdColony.OfferV4VC(postPopup, zoneID);
            }
            else // don't show AdColony popup
            {
                AdColony.ShowV4VC(postPopup, zoneID);
            }
        }
        else
        {
            Debug.Log("AdColony:V4VC Ad Not Available");
        }
    }

    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Debug.Log("AdColony:V4VC SUCCESS: name = " + name + ", amount = " + amount);
            // Hearts are saved before the popup shows. m_videoPlaying stays true until the player
            // closes the popup.
            AddHeartsReward(amount);
            string strRewardText = TextManager.GetText("ADS_REWARD_POPUP");
            if (strRewardText.Contains("(0)"))
                strRewardText = strRewardText.Replace("(0)", (amount).ToString());
            ShowRewardAdPopup(strRewardText, false);
        }
        else
        {
            Debug.Log("AdColony:V4VC FAILED!");
            m_videoPlaying = false;
        }
    }
}
