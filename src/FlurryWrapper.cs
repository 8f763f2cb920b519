using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics calls, handed on to the Flurry plug-in. Log takes the event name, then
/// parameter names and values in pairs.
/// </summary>
public static class FlurryWrapper
{
	private const string ApiKey = "YOUR_FLURRY_KEY";

	public static void StartSession()
	{
		FlurryAnalytics.StartSession( ApiKey );
	}

	public static void Log( string eventName, params object[] parameters )
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		for( int i = 0; i + 1 < parameters.Length; i += 2 )
		{
			values[ parameters[ i ].ToString() ] = parameters[ i + 1 ].ToString();
		}
		FlurryAnalytics.LogEvent( eventName, values );
	}
}
