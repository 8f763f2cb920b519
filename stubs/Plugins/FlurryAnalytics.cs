// Stand-in for the Flurry analytics plug-in: it records the session and every event, and prints
// them; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAnalytics
{
	/// <summary>Every event logged, as "NAME" or "NAME key=value ...".</summary>
	public static readonly List<string> Events = new List<string>();
	public static string SessionKey;

	public static void StartSession( string apiKey ) { SessionKey = apiKey; Engine.Log( "[Flurry] session started" ); }
	public static void LogEvent( string eventName, Dictionary<string, string> parameters )
	{
		string line = eventName;
		foreach( KeyValuePair<string, string> p in parameters ) line += " " + p.Key + "=" + p.Value;
		Events.Add( line );
		Engine.Log( "[Flurry] " + line );
	}
}
