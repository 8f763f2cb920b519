/*
 * Keeps one persistent instance that wraps a web-service client. At start it fetches settings for
 * the current language code, then searches for previous player registrations, then uploads daily
 * heart statistics. These steps run in sequence inside a single coroutine. Typed setting getters
 * return caller defaults until the settings request succeeds. Redeemed coupons are stored in
 * PlayerPrefs as an uppercase, comma-separated list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Alnero;

public class WebServiceHandler : MonoBehaviour
{
	public static WebServiceHandler instance;
	public string BaseURL = "https://multi.webservice.example";
	
	private WebServices DeviceWS;
	private IRequest SettingsRequest;
	private IRequest StatsRequest;
	private IRequest MultiplayerRequest;
	private bool FoundWFSRegistration;

	void Awake()
	{
		// The first instance becomes the singleton, creates the client and survives scene loads.
		// Any later copy destroys its own GameObject.
		if ( null == instance )
		{
			instance = this;
			DeviceWS = new WebServices( BaseURL, "YOUR_APP_ID" );
			DontDestroyOnLoad( gameObject );
		}
		else if ( this != instance )
		{
			Destroy( gameObject, 0.0f );
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// Starts the request chain only when no successful settings result is already held.
		if ( false == SettingsAvailable() )
		{
			StartCoroutine( StartActions() );
		}
	}
	
	public bool SettingsAvailable()
	{
		return SettingsRequest != null && SettingsRequest.Status == RequestStatus.STATUS_OK;
	}
	
	/// <summary>
	/// Looks up the named key inside the result's "strings" object. It falls back to the default
	/// when the settings have not arrived, the request failed, or "strings" is missing.
	/// </summary>
	private T Get<T>( string name, T defaultValue )
	{
		if ( !SettingsAvailable() )
		{
			return defaultValue; // May not have received settings yet, or could not load them
		}
		
		JSON Settings = WebData.Get<JSON>( SettingsRequest.Result, "strings", null );
		if ( null == Settings )
		{
			return defaultValue;
		}
		
		return WebData.Get<T>( Settings.ToIDictionaryStringObject(), name, defaultValue );
	}
	
	public string GetSettingString( string name, string defaultValue = "" )
	{
		return Get<string>( name, defaultValue );
	}

	/// <summary>
	/// Only the exact lowercase words on/true/yes and off/false/no are recognized. Anything else,
	/// including a missing setting, returns the default.
	/// </summary>
	public bool GetSettingBool( string name, bool defaultValue = false )
	{
		string value = Get<string>( name, string.Empty );
		if ( value == "on" || value == "true" || value == "yes" )
		{
			return true;
		}
		if ( value == "off" || value == "false" || value == "no" )
		{
			return false;
		}
		return defaultValue;
	}
	
	public int GetSettingInt( string name, int defaultValue = 0 )
	{
		// A missing or non-numeric value fails TryParse and gives the default.
		string value = Get<string>( name, string.Empty );
		int parse;
		return int.TryParse( value, out parse ) ? parse : defaultValue;
	}
	
	public IRequest RedeemCoupon( string coupon )
	{
		return DeviceWS.RedeemCoupon( coupon );
	}
	
	public bool CouponUsedBefore( string coupon )
	{
		// Both the stored list and the coupon are uppercased, so the match ignores case.
		string usedCodes = PlayerPrefs.GetString( "CouponCodes", string.Empty ).ToUpper();
		string[] parts = usedCodes.Split( new char[]{','} );
		foreach ( string used in parts )
		{
			if ( used == coupon.ToUpper() )
			{
				return true; // Match found
			}
		}
		return false;
	}
	
	/// <summary>
	/// Appends the coupon with a comma separator only when the list is not empty. Save writes the
	/// list to storage immediately.
	/// </summary>
	public void SetCouponUsed( string coupon )
	{
		if ( CouponUsedBefore( coupon ) )
		{
			return;
		}
		
		string usedCodes = PlayerPrefs.GetString( "CouponCodes", string.Empty ).ToUpper();
		if ( usedCodes != string.Empty )
		{
			usedCodes += ",";
		}
		usedCodes += coupon.ToUpper();
		PlayerPrefs.SetString( "CouponCodes", usedCodes );
		PlayerPrefs.Save();
	}

	public bool HasWFS
	{
		get { return FoundWFSRegistration; }
	}
	
	private IEnumerator StartActions()
	{
		// Settings are fetched first because the stats upload reads "statsEnabled" through
		// GetSettingBool, which returns false until the settings succeed.
		SettingsRequest = DeviceWS.GetSettings( TextManager.GetLanguageCode() );
		yield return StartCoroutine( SettingsRequest );
		Debug.Log( "Got settings: " + SettingsRequest.Status.ToString() );
		
		yield return StartCoroutine( CheckForWFSActions() );
		Debug.Log( "Done WFS check" );
		
		yield return StartCoroutine( UploadStatsActions() );
		Debug.Log( "Done UploadStatsActions" );
	}

	private IEnumerator UploadStatsActions()
	{
		bool statsEnabled = GetSettingBool( "statsEnabled", false );
		if ( !statsEnabled )
		{
			yield break;
		}
		
		string Today = System.DateTime.Today.ToString();
		string LastUpdateDay = PlayerPrefs.GetString( "LastUpdateDay", string.Empty );
		// Limits uploads to one a day by comparing today's date string with the stored one.
		if ( LastUpdateDay == Today )
		{
			yield break;
		}
		
		Debug.Log( "Uploading statistics" );
		// Sends only the counts gathered since the last successful upload. For example, 120 hearts
		// collected against a stored 100 sends 20.
		int heartsSinceLastUpload = PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) - PlayerPrefs.GetInt( "GameInfo_LastNumHeartsCollected" );
		int blueSinceLastUpload = PlayerPrefs.GetInt( "GameInfo_NumCharityHeartsCollected" ) - PlayerPrefs.GetInt( "GameInfo_LastNumCharityHeartsCollected" );
		string countryCode = TextManager.GetLocaleCode(); 
		
		StatsRequest = DeviceWS.UnsignedRequest( "/app/YOUR_APP_ID/hearts", WebData.QuickDict( "hearts", heartsSinceLastUpload, "blue", blueSinceLastUpload, "country", countryCode ), "YOUR_REQUEST_KEY" );
		yield return StartCoroutine( StatsRequest );
		// Baselines and the day are updated only on success, so a failed upload sends the same
		// deltas on a later run.
		if ( StatsRequest.Status == RequestStatus.STATUS_OK )
		{
			PlayerPrefs.SetInt( "GameInfo_LastNumHeartsCollected", PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
			PlayerPrefs.SetInt( "GameInfo_LastNumCharityHeartsCollected", PlayerPrefs.GetInt( "GameInfo_NumCharityHeartsCollected" ) );
			PlayerPrefs.SetString( "LastUpdateDay", Today );
		}
	}

	private IEnumerator CheckForWFSActions()
	{
		MultiplayerRequest = DeviceWS.SearchPreviousPlayers();
		yield return StartCoroutine( MultiplayerRequest );
		
		if ( MultiplayerRequest.Status == RequestStatus.STATUS_OK )
		{
			List<object> Players = WebData.Get<List<object>>( MultiplayerRequest.Result, "niks", new List<object>() );
			// HasWFS becomes true when the "niks" list has any entries. It stays false when the
			// request fails or the list is missing.
			FoundWFSRegistration = Players.Count > 0;
			foreach ( object Nik in Players )
			{
				Debug.Log( "Registered in WFS: " + Nik.ToString() );
			}
		}
		else
		{
			Debug.Log( "No WFS players: " + MultiplayerRequest.Status.ToString() );
		}
	}
}
