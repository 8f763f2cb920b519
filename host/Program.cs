// The start: plays Unity's part. It loads the first scene ("Intro"), then reads typed commands
// from standard input, one a line, and prints what happens. Options: --platform NAME (a
// RuntimePlatform, default Android), --server URL (the game server's address), --prefs FILE,
// --seed N (a fixed seed for the game's random numbers, so a command file plays the same each time).
using System;
using UnityEngine;

namespace Host
{
	static class Program
	{
		static int Main( string[] args )
		{
			string prefs = "prefs.txt";
			for( int i = 0; i + 1 < args.Length; i += 2 )
			{
				switch( args[ i ] )
				{
					case "--platform": Application.platform = (RuntimePlatform)Enum.Parse( typeof( RuntimePlatform ), args[ i + 1 ], true ); break;
					case "--prefs": prefs = args[ i + 1 ]; break;
					case "--server": Options.Server = args[ i + 1 ].TrimEnd( '/' ); break;
					case "--seed": UnityEngine.Random.Source = new System.Random( int.Parse( args[ i + 1 ] ) ); break;
					default: Console.Error.WriteLine( "unknown option " + args[ i ] ); return 2;
				}
			}
			Commands.Start( prefs );
			Commands commands = new Commands( Console.Out );
			string line;
			while( ( line = Console.ReadLine() ) != null )
			{
				Console.WriteLine( "> " + line );
				if( !commands.Execute( line ) ) break;
			}
			PlayerPrefs.Save();
			return 0;
		}
	}

	/// <summary>Settings given on the command line.</summary>
	public static class Options
	{
		/// <summary>The game server's address (the server stand-in's, on this machine).</summary>
		public static string Server = "http://127.0.0.1:8421";
	}
}
