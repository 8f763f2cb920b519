/*
 * Singleton that posts heart and achievement counts gathered since the last successful post when
 * it starts, and runs one GET service at a time for charity hearts or a coupon code. Callers start
 * a service, poll IsWebServiceComplete, read the matching count, and may call Reset. Update also
 * handles the back key with a native quit alert, follows landscape device orientation, and records
 * sent totals and used coupon codes in PlayerPrefs only when a request succeeds.
 */
using UnityEngine;
using System.Collections;

public class WebServiceManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one callers reach.
	/// </summary>
	public static WebServiceManager instance;
	public string BaseURL = "https://apps.alnero.example";
	
	enum eServiceType
	{
		ST_IDLE,
		ST_CHARITYHEARTS,
		ST_COUPON
	};

	/// <summary>
	/// m_hWebUpdate and m_ServiceType serve the charity-heart and coupon services, while
	/// m_CurrentRequest is kept separately for the heart post and can run at the same time.
	/// </summary>
	WWW m_hWebUpdate;
	/// <summary>
	/// After a service finishes, these flags stay as they are until Reset or the next service
	/// clears them.
	/// </summary>
	bool m_bServiceComplete;
	bool m_bServiceSuccess;

	WebServiceManager.eServiceType m_ServiceType;
	WWW m_CurrentRequest;
	int m_NumCharityHearts;
	int m_NumCouponCodeHearts;
	string m_CurrentCouponCode;
	
	void Awake()
	{
		instance = this;
	}

	
	void Start()
	{
		// Subscribed in Start and removed in OnDisable.
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;

		// Assigning the delegate replaces whatever handler was registered before.
		IAPManager.DelegateBillingSupported = BillingSupportedEvent;

		m_ServiceType = WebServiceManager.eServiceType.ST_IDLE;
		m_bServiceComplete = false;
		m_bServiceSuccess = false;
		m_NumCharityHearts = 0;
		m_NumCouponCodeHearts = 0;

		// Post any new hearts / etc to the web service
		int numHeartsTotal = PlayerPrefs.GetInt("GameInfo_NumHeartsCollected");
		int lastNumHeartsTotal = PlayerPrefs.GetInt("GameInfo_LastNumHeartsCollected");
		// Only the difference since the last successful post is sent: a total of 25 with 20
		// recorded last time sends 5.
		int numHeartsThisSession = numHeartsTotal - lastNumHeartsTotal;

		int numBlueHeartsTotal = PlayerPrefs.GetInt("GameInfo_NumCharityHeartsCollected");
		int lastNumBlueHeartsTotal = PlayerPrefs.GetInt("GameInfo_LastNumCharityHeartsCollected");
		int numBlueHeartsThisSession = numBlueHeartsTotal - lastNumBlueHeartsTotal;

		string country = TextManager.GetLocaleCode();
		// This string is placed raw between the JSON brackets, so it must already hold
		// comma-separated JSON values.
		string achievementsString = PlayerPrefs.GetString("GameInfo_AchievementsCollected");

		if(numHeartsThisSession > 0 || numBlueHeartsThisSession > 0)
		{
			PostAlneroInfo(country, numHeartsThisSession, numBlueHeartsThisSession, achievementsString);
		}
	}	
	
	void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}

	/// <summary>
	/// Applies the same gamer pack reconciliation as the restore callback, but shows no message.
	/// </summary>
	void BillingSupportedEvent(bool bSuccess)
	{
		if (bSuccess)
		{
			// See if we need to restore items
			InventoryItem level01 = IAPManager.instance.GetInventoryItem( eShoppingItemLevels.SHARK_EYE_MOUNTAIN.ToString() );
			InventoryItem fairy01 = IAPManager.instance.GetInventoryItem( eShoppingItemFairies.STELLA.ToString() );
			InventoryItem pack01 = IAPManager.instance.GetInventoryItem( eShoppingItemPacks.GAMER_PACK1.ToString() );
			
			// If we have the pack, make sure everything in it is unlocked
			if( pack01.CurrentQuantity >= 1 )
			{
				level01.CurrentQuantity = 1;
				fairy01.CurrentQuantity = 1;
				IAPManager.instance.SaveInventory();
			}
			// If the user has purchased everything in the pack individually, unlock the pack
			// Items only have a quantity of one right now but this allows for possibly more
			else if( level01.CurrentQuantity >= 1 && fairy01.CurrentQuantity >= 1 )
			{
				pack01.CurrentQuantity = 1;
				IAPManager.instance.SaveInventory();
			}
		}
	}

	void alertButtonClickedEvent( string positiveButton )
	{
		Debug.Log( "alertButtonClickedEvent: " + positiveButton );

		// if YES was clicked
		if( positiveButton == TextManager.GetText("POPUP_YES") )
		{
			// quit the game
			Application.Quit();
		}
	}

	void PostAlneroInfo(string country, int hearts, int blue, string achievementsString)
	{
		Hashtable headers = new Hashtable();
		headers.Add("Content-Type", "application/json");
		headers.Add("X-Alnero-App","YOUR_APP_ID");
		
		// Sanity check
		if(hearts < 0)		{	hearts = 0;		}
		if(blue < 0)		{	blue = 0;		}
		
		// Post data
		string dataString = 
			string.Format("{{\"country\": \"{0}\" , \"hearts\": {1} , \"blue\": {2} , \"achieved\":[{3}]}}", 
			              country, hearts, blue, achievementsString);
		Debug.Log(dataString);
		byte[] pData = System.Text.Encoding.UTF8.GetBytes(dataString.ToCharArray());
		WWWForm debugForm = new WWWForm();
		debugForm.AddField("paramdata", dataString);
		m_CurrentRequest = new WWW(BaseURL + "/app/sirenix/hearts", pData, headers);
	}
	
	/// <summary>
	/// Clears only the service state and flags; the counts and any running request are left alone.
	/// </summary>
	public void Reset()
	{
		m_ServiceType = WebServiceManager.eServiceType.ST_IDLE;
		m_bServiceComplete = false;
		m_bServiceSuccess = false;
	}
	
	public void StartRetrievingCharityHearts()
	{
		// Ignored unless no service is running.
		if(m_ServiceType == WebServiceManager.eServiceType.ST_IDLE)
		{
			m_bServiceComplete = false;
			m_bServiceSuccess = false;
			m_ServiceType = WebServiceManager.eServiceType.ST_CHARITYHEARTS;
			m_hWebUpdate = new WWW(BaseURL + "/app/sirenix/hearts");
		}
	}

	/// <summary>
	/// Returns true only when a request is started. It returns false while another service runs, or
	/// when the code exactly matches an entry in the comma-separated CouponCodes list.
	/// </summary>
	public bool SubmitCouponCode(string CouponCode)
	{
		if(m_ServiceType == WebServiceManager.eServiceType.ST_IDLE)
		{
			bool bCodeAlreadyUsed = false;
			// Check to see if they already used it
			if(PlayerPrefs.HasKey("CouponCodes"))
			{
				string CouponString = PlayerPrefs.GetString("CouponCodes");
				string[] stringSeparators = new string[] {","};
                string[] couponList = CouponString.Split(stringSeparators, System.StringSplitOptions.None);
				foreach(string code in couponList)
				{
					if(code == CouponCode)
					{
						bCodeAlreadyUsed = true;
					}
				}
			}

			if(bCodeAlreadyUsed == false)
			{
				m_bServiceComplete = false;
				m_bServiceSuccess = false;
				m_ServiceType = WebServiceManager.eServiceType.ST_COUPON;
				// The code is put into the query string exactly as given.
				m_hWebUpdate = new WWW(BaseURL + "/app/sirenix/coupon?code=" + CouponCode);
				m_CurrentCouponCode = CouponCode;
				return true;
			}
			else
			{
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// bSuccess is meaningful only when the method returns true.
	/// </summary>
	public bool IsWebServiceComplete(out bool bSuccess)
	{
		bSuccess = m_bServiceSuccess;
		return m_bServiceComplete;
	}
	
	public int GetNumCharityHearts()
	{
		return m_NumCharityHearts;
	}

	public int GetNumCouponCodeHearts()
	{
		return m_NumCouponCodeHearts;
	}
	
	// Update is called once per frame
    void Update()
    {
        // Every Escape press, including the Android back key, opens another quit alert.
        if(Input.GetKeyDown(KeyCode.Escape))
		{
			EtceteraAndroid.showAlert(TextManager.GetText("MSG_QUITGAME"), TextManager.GetText("MSG_QUITGAME_CONFIRMATION"), TextManager.GetText("POPUP_YES"), TextManager.GetText("POPUP_NO") );
		}

		// Rotation Fix
		DeviceOrientation devOrient = Input.deviceOrientation;
        // Orientations other than the two landscape ones leave the screen unchanged.
        if(devOrient == DeviceOrientation.LandscapeLeft)
        {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else if( devOrient == DeviceOrientation.LandscapeRight)
        {
			Screen.orientation = ScreenOrientation.LandscapeRight;
        }

		// Handle Web Service Manager
		if(m_CurrentRequest != null)
		{
			if (m_CurrentRequest.isDone)
			{			
				if(m_CurrentRequest.error == null)
				{
					Debug.Log("Web request completed OK: " + m_CurrentRequest.text);

					// Track hearts so we can offset it against what we send next time
					PlayerPrefs.SetInt("GameInfo_LastNumHeartsCollected", PlayerPrefs.GetInt("GameInfo_NumHeartsCollected"));
					PlayerPrefs.SetInt("GameInfo_LastNumCharityHeartsCollected", PlayerPrefs.GetInt("GameInfo_NumCharityHeartsCollected"));

					// Clear out collected achievement string
					PlayerPrefs.SetString("GameInfo_AchievementsCollected", string.Empty);					
				}
				else
				{
					Debug.Log("Web request failed: " + m_CurrentRequest.error);
				}
	            m_CurrentRequest = null;
			}
		}
		
		switch(m_ServiceType)
		{
			case WebServiceManager.eServiceType.ST_CHARITYHEARTS:
			{
				if(m_hWebUpdate.isDone)
				{
					Debug.Log("SCH Complete");
					// The state returns to idle before parsing, so a new service can start;
					// success stays false unless a blue value is read.
					m_ServiceType = WebServiceManager.eServiceType.ST_IDLE;
					m_bServiceComplete = true;
					m_bServiceSuccess = false;
					
					if(m_hWebUpdate.error == null)
					{
						Debug.Log("SCH No Error");
						Hashtable jsonObject = MiniJsonExtensions.hashtableFromJson(m_hWebUpdate.text);
						if(jsonObject != null)
						{
							Debug.Log("SCH IT Valid");
							if(jsonObject.ContainsKey("blue"))
							{
								// int.Parse throws if the value's text is not an integer.
								m_NumCharityHearts = int.Parse(jsonObject["blue"].ToString());
								m_bServiceSuccess = true;
								Debug.Log("Success: " + m_NumCharityHearts);
							}
						}
					}
					else
					{
						Debug.Log("SCH Error: " + m_hWebUpdate.error);
					}
				}
			}break;
			case WebServiceManager.eServiceType.ST_COUPON:
			{
				if(m_hWebUpdate.isDone)
				{
					m_ServiceType = WebServiceManager.eServiceType.ST_IDLE;
					m_bServiceComplete = true;
					m_bServiceSuccess = false;
					
					if(m_hWebUpdate.error == null)
					{
						Hashtable jsonObject = MiniJsonExtensions.hashtableFromJson(m_hWebUpdate.text);
						if(jsonObject != null)
						{
							if(jsonObject.ContainsKey("hearts"))
							{
								m_NumCouponCodeHearts = int.Parse(jsonObject["hearts"].ToString());
								m_bServiceSuccess = true;
								Debug.Log("Success: " + m_NumCouponCodeHearts);
								
								// Codes are recorded only after a successful reply with hearts, so
								// a failed attempt can be sent again; for example A1 followed by
								// B2 stores A1,B2.
								if(PlayerPrefs.HasKey("CouponCodes"))
								{
									string CouponString = PlayerPrefs.GetString("CouponCodes");
									CouponString = CouponString + "," + m_CurrentCouponCode;
									PlayerPrefs.SetString("CouponCodes", CouponString);
								}
								else
								{
									PlayerPrefs.SetString("CouponCodes", m_CurrentCouponCode);
								}
							}
						}
					}
				}
			}break;
		}
    }
}
