// Stand-in for the Prime31 Etcetera plug-in (Android): showAlert records an alert that the host
// shows and answers; the answer raises alertButtonClickedEvent with the chosen label.
using System;
using UnityEngine;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	/// <summary>The host's answer to the alert on screen: the label of the button chosen.</summary>
	public static void Answer( string label )
	{
		EtceteraAndroid.Shown = null;
		if( alertButtonClickedEvent != null ) alertButtonClickedEvent( label );
	}
	public static void Reset() { alertButtonClickedEvent = null; EtceteraAndroid.Shown = null; }
}

public static class EtceteraAndroid
{
	/// <summary>The alert on screen, if any: title, message and the two button labels.</summary>
	public static string[] Shown;

	public static void showAlert( string title, string message, string positiveButton, string negativeButton )
	{
		Shown = new[] { title, message, positiveButton, negativeButton };
		Engine.Log( "[Alert] " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]" );
	}
}
