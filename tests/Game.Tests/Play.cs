using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Game.Tests
{
	/// <summary>A fresh start of the game, as the host makes it, with its own prefs file.</summary>
	public class Play : IDisposable
	{
		public readonly string PrefsFile = Path.Combine( Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString( "N" ) + ".txt" );
		public readonly StringWriter Output = new StringWriter();
		public readonly Commands Commands;

		public Play( params string[] prefs )
		{
			File.WriteAllLines( PrefsFile, prefs );
			// A fixed seed, as the host's --seed gives: each test plays the same every run.
			UnityEngine.Random.Source = new System.Random( 1 );
			Engine.Log = line => Output.WriteLine( line );
			Commands = new Commands( Output );
			Commands.Start( PrefsFile );
		}

		public Play Do( params string[] lines )
		{
			foreach( string line in lines ) Commands.Execute( line );
			return this;
		}

		/// <summary>Runs from the first scene to the main menu.</summary>
		public Play ToMenu()
		{
			for( int i = 0; i < 40 && Application.loadedLevelName != "MainMenu"; i++ ) Commands.Wait( 0.5f );
			Assert.Equal( "MainMenu", Application.loadedLevelName );
			return Do( "wait 1" );
		}

		/// <summary>The active object of that name, or null.</summary>
		public static GameObject Active( string name ) { return Commands.Find( name ); }

		public static string Text( string name ) { return Active( name ).GetComponent<TextMesh>().text; }

		/// <summary>Drives the human boat along the track's centre line for that long, steering by
		/// tilt toward a point a little ahead, as a player would.</summary>
		public Play Drive( float seconds )
		{
			Vector3[] line = Scenes.CentreLine( TrackManager.instance.m_TrackIndex );
			int step = PlayerPrefs.GetInt( "GameInfo_TrackDirection" ) == 1 ? -2 : 2;
			for( float t = 0; t < seconds; t += Commands.Frame )
			{
				GamePlayer boat = System.Array.Find( UnityEngine.Object.FindObjectsOfType<GamePlayer>(), p => !p.IsAIControlled() );
				if( boat != null )
				{
					Vector3 at = boat.transform.position;
					int nearest = 0;
					for( int i = 1; i < line.Length; i++ )
						if( ( line[ i ] - at ).sqrMagnitude < ( line[ nearest ] - at ).sqrMagnitude ) nearest = i;
					Vector3 to = line[ ( nearest + step + line.Length ) % line.Length ] - at;
					float error = Mathf.DeltaAngle( boat.transform.eulerAngles.y, Mathf.Atan2( to.x, to.z ) * Mathf.Rad2Deg );
					Input.acceleration = new Vector3( Mathf.Clamp( error / 40f, -0.25f, 0.25f ), 0f, -1f );
				}
				Engine.Step( Commands.Frame );
			}
			Input.acceleration = new Vector3( 0f, 0f, -1f );
			return this;
		}

		/// <summary>Drives until the game-over panel shows (a bounded wait).</summary>
		public Play DriveToFinish()
		{
			for( int i = 0; i < 300 && Active( "txtGameResult" ) == null; i++ ) Drive( 1 );
			Assert.NotNull( Active( "txtGameResult" ) );
			return this;
		}

		/// <summary>From the menu through level select and the loading screen into a race.</summary>
		public Play Race( int level, int mode, int fairy = 0 )
		{
			ToMenu().Do( "tap btnPlay", "wait 0.2", "tap Level" + level + "/btnItem", "wait 0.2", "tap Mode" + mode + "/btnItem", "wait 0.2", "tap Fairy" + fairy + "/btnItem", "wait 1", "tap btnPlay", "wait 1.5" );
			Assert.Equal( "Track" + ( level + 1 ), Application.loadedLevelName );
			return this;
		}

		public void Dispose() { Engine.Log = Console.WriteLine; File.Delete( PrefsFile ); }
	}
}
