// Stand-ins for the ad services, Chartboost (ChartboostSDK) and AdColony: they have no ad to show
// unless a test makes one available (MakeAvailable); showing one records it and ends at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation( "Default" );
		readonly string name;
		CBLocation( string name ) { this.name = name; }
		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		static readonly HashSet<string> available = new HashSet<string>();
		/// <summary>The interstitials shown, by location.</summary>
		public static readonly List<string> Shown = new List<string>();
		/// <summary>For tests only: an interstitial ready at the location.</summary>
		public static void MakeAvailable( CBLocation location ) { available.Add( location.ToString() ); }
		public static void Reset() { available.Clear(); Shown.Clear(); }

		public static bool isImpressionVisible() { return false; }
		public static void cacheInterstitial( CBLocation location ) { }
		public static bool hasInterstitial( CBLocation location ) { return available.Contains( location.ToString() ); }
		public static void showInterstitial( CBLocation location )
		{
			if( !available.Remove( location.ToString() ) ) return;
			Shown.Add( location.ToString() );
			Engine.Log( "[Chartboost] interstitial shown at " + location );
		}
	}
}

public static class AdColony
{
	public delegate void VideoFinishedDelegate( bool adShown );
	public delegate void V4VCResultDelegate( bool success, string name, int amount );
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	static readonly Dictionary<string, int> rewards = new Dictionary<string, int>();
	/// <summary>For tests only: a rewarded video ready in the zone, worth amount.</summary>
	public static void MakeAvailable( string zoneId, int amount ) { rewards[ zoneId ] = amount; }
	public static void Reset() { rewards.Clear(); OnVideoFinished = null; OnV4VCResult = null; }

	public static void Configure( string appVersion, string appId, params string[] zoneIds ) { Engine.Log( "[AdColony] configured " + appId ); }
	public static bool IsV4VCAvailable( string zoneId ) { return rewards.ContainsKey( zoneId ); }
	public static int GetV4VCAmount( string zoneId ) { int a; return rewards.TryGetValue( zoneId, out a ) ? a : 0; }
	public static void OfferV4VC( bool postPopup, string zoneId ) { ShowV4VC( postPopup, zoneId ); }
	/// <summary>Plays the zone's video: it finishes at once and rewards its amount.</summary>
	public static void ShowV4VC( bool postPopup, string zoneId )
	{
		int amount;
		if( !rewards.TryGetValue( zoneId, out amount ) ) return;
		rewards.Remove( zoneId );
		Engine.Log( "[AdColony] video shown in zone " + zoneId );
		if( OnVideoFinished != null ) OnVideoFinished( true );
		if( OnV4VCResult != null ) OnV4VCResult( true, "hearts", amount );
	}
}
