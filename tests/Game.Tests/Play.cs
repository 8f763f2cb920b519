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
		public static GameObject Active( string name )
		{
			foreach( GameObject go in Engine.SceneObjects() )
				if( go.activeInHierarchy && ( go.name == name || Commands.Path( go.transform ).EndsWith( "/" + name ) ) ) return go;
			return null;
		}

		public static string Text( string name ) { return Active( name ).GetComponent<TextMesh>().text; }

		public void Dispose() { Engine.Log = Console.WriteLine; File.Delete( PrefsFile ); }
	}
}
