/*
 * Starts the game cold through the Play harness. It checks the splash order, the scenes loaded on
 * the way to MainMenu, the defaults written on first start, when a click may skip the splash, and
 * that stored prefs survive a quit and restart.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartRunsThroughBothSplashesAndTheLoadingScreenToTheMenu()
		{
			using( Play play = new Play() )
			{
				List<string> seen = new List<string>();
				play.Do( "wait 1" );
				Assert.NotNull( GameObject.Find( "PublisherSplash" ) );
				play.Do( "wait 4" );
				Assert.Null( GameObject.Find( "PublisherSplash" ) );
				Assert.NotNull( GameObject.Find( "StudioSplash" ) );
				// Polls in steps of 0.1 for at most 100 steps, keeping each scene name once in
				// order of first appearance.
				for( int i = 0; i < 100 && Application.loadedLevelName != "MainMenu"; i++ )
				{
					play.Do( "wait 0.1" );
					if( !seen.Contains( Application.loadedLevelName ) ) seen.Add( Application.loadedLevelName );
				}
				Assert.Equal( new[] { "Intro", "LoadingScreen", "MainMenu" }, seen );
				play.Do( "wait 0.1" );
				// These are the first-start defaults, checked after one more step.
				Assert.Equal( 3, PlayerPrefs.GetInt( "ControlMode" ) );
				Assert.Equal( "MainMenu", PlayerPrefs.GetString( "GameInfo_LoadingScene" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "SoundOn" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "MusicOn" ) );
				Assert.True( MusicManager.instance.m_AudioPlayback.isPlaying );
			}
		}

		[Fact]
		public void ClickSkipsThePublisherSplashOnlyAfterItsFirstMoments()
		{
			using( Play play = new Play() )
			{
				// A click at 0.3 is ignored, so the game is still in Intro at 0.9. A click 0.3
				// later reaches LoadingScreen within 0.7.
				play.Do( "wait 0.3", "click", "wait 0.6" );
				Assert.Equal( "Intro", Application.loadedLevelName );
				play.Do( "wait 0.3", "click", "wait 0.7" );
				Assert.Equal( "LoadingScreen", Application.loadedLevelName );
			}
		}

		[Fact]
		public void SavedPrefsSurviveARestartAndTheDefaultsDoNotOverwriteThem()
		{
			// The seeded ControlMode of 0 must survive start-up rather than be replaced by the
			// default 3.
			using( Play play = new Play( "ControlMode=int:0" ) )
			{
				play.Do( "wait 1" );
				PlayerPrefs.SetInt( "GameInfo_NumHeartsCollected", 7 );
				play.Do( "quit" );
				// Restarts on the same prefs file, so the 7 hearts saved before quitting are read
				// back.
				Commands.Start( play.PrefsFile );
				play.Do( "wait 1" );
				Assert.Equal( 7, PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
				Assert.Equal( 0, PlayerPrefs.GetInt( "ControlMode" ) );
			}
		}
	}
}
