using UnityEngine;

/// <summary>
/// Formatted debug output.
/// </summary>
public static class Dbug
{
	public static void log( string format, params object[] args )
	{
		Debug.Log( string.Format( format, args ) );
	}

	/// <summary>
	/// Logs the message as an error when the condition fails.
	/// </summary>
	public static void assert( bool condition, string message )
	{
		if( !condition )
		{
			Debug.LogError( message );
		}
	}
}
