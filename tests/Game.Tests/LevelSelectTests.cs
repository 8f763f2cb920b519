/*
 * Drives the level select from the main menu by tapping level, mode and fairy items, then checks
 * the race settings written to PlayerPrefs, the loading screen that follows and the track it
 * finally loads. Prefs passed to Play seed stars and inventory, which decide which levels, modes
 * and fairies are locked.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LevelSelectTests
	{
		[Fact]
		public void ChoosingLevelModeAndFairyWritesTheRaceAndLoadsItsTrackThroughTheLoadingScreen()
		{
			using( Play play = new Play( "Inventory_STELLA=int:1" ).ToMenu() )
			{
				play.Do( "tap btnPlay", "wait 0.2", "tap Level2/btnItem", "wait 0.2", "tap Mode0/btnItem", "wait 0.2", "tap Fairy1/btnItem", "wait 1" );
				Assert.Equal( "LoadingScreen", Application.loadedLevelName );
				Assert.Equal( 2, PlayerPrefs.GetInt( "GameInfo_TrackIndex" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "GameInfo_Fairy" ) );
				Assert.Equal( 0, PlayerPrefs.GetInt( "GameInfo_RaceMode" ) );
				Assert.Equal( 0, PlayerPrefs.GetInt( "GameInfo_TrackDirection" ) );
				Assert.Equal( 0, PlayerPrefs.GetInt( "GameInfo_SpellsPack" ) );
				Assert.Equal( "Game", PlayerPrefs.GetString( "GameInfo_LoadingScene" ) );
				Assert.NotEqual( "", Play.Text( "txtMsgTop" ) );
				// Two more seconds are not enough for the loading screen to move on by itself, so
				// the btnPlay tap is what loads the track, and track names count from one:
				// TrackIndex 2 loads Track3.
				play.Do( "wait 2" );
				Assert.Equal( "LoadingScreen", Application.loadedLevelName );
				play.Do( "tap btnPlay", "wait 1.5" );
				Assert.Equal( "Track3", Application.loadedLevelName );
			}
		}

		[Fact]
		public void TheLoadingScreenGoesOnWithoutPlayAfterSixSecondsAndSplitsTipsAtTheHash()
		{
			using( Play play = new Play( "GameInfo_LoadingScene=string:Game", "GameInfo_TrackIndex=int:4" ) )
			{
				UnityEngine.Application.LoadLevel( "LoadingScreen" );
				play.Do( "wait 0.1" );
				LoadingScreen ls = Object.FindObjectOfType<LoadingScreen>();
				ls.SendMessage( "SetMsgBoxText", 0 );
				// Tip 0 is split at its hash into the top and bottom texts.
				Assert.Equal( "Tilt to steer, or use the thumbstick", ls.msgBoxText.text );
				Assert.Equal( "chosen in Options", ls.msgBoxTextBottom.text );
				ls.SendMessage( "SetMsgBoxText", 2 );
				Assert.True( ls.msgSpr1.activeSelf );
				// About 5.1 s after the load the screen is still up, and by 6.6 s TrackIndex 4 has
				// loaded Track5 without any tap.
				play.Do( "wait 5" );
				Assert.Equal( "LoadingScreen", Application.loadedLevelName );
				play.Do( "wait 1.5" );
				Assert.Equal( "Track5", Application.loadedLevelName );
			}
		}

		[Fact]
		public void LockedLevelsAndFairiesShowTheShopMessageAndLevelsCountTheirStars()
		{
			using( Play play = new Play( "GameInfo_StarCount_0_0=int:2", "GameInfo_StarCount_0_2=int:3", "Inventory_PILLAR_OF_BALANCE=int:1" ).ToMenu() )
			{
				play.Do( "tap btnPlay", "wait 0.2" );
				// Level 0 has 2 stars in mode 0 and 3 in mode 2, 5 in all, out of 12, three for
				// each of its four modes.
				Assert.Equal( "5/12", Play.Text( "Level0/txtStarCounter" ) );
				Assert.Equal( "Locked", Play.Text( "Level1/txtLocked" ) );
				Assert.Null( Play.Active( "Level2/sprLock" ) );
				Assert.Null( Play.Active( "Level3/sprLock" ) );
				Assert.NotNull( Play.Active( "Level4/sprLock" ) );

				play.Do( "tap Level1/btnItem", "wait 0.2" );
				Assert.Equal( "Oops!\nThis item is locked. Get it in the shop.\nShark Eye Mountain", Play.Text( "MessageOk/lblMessage01" ) );
				Assert.Contains( "LOCKED_ITEM_SELECTED Item=SHARK_EYE_MOUNTAIN", FlurryAnalytics.Events );
				play.Do( "tap MessageOk/btnOK", "tap Level0/btnItem", "wait 0.2" );
				Assert.Null( Play.Active( "Mode1/sprLock" ) );
				// CurrentAnim 1 marks an earned star and 0 an unearned one: mode 0 has 2 stars, so
				// star 2 is lit and star 3 is not.
				Assert.Equal( 1, Play.Active( "Mode0/sprStar2" ).GetComponent<PackedSprite>().CurrentAnim );
				Assert.Equal( 0, Play.Active( "Mode0/sprStar3" ).GetComponent<PackedSprite>().CurrentAnim );
				// With stars only in modes 0 and 2, Mode1 and Mode3 are open and Mode2 is locked.
				Assert.NotNull( Play.Active( "Mode2/sprLock" ) );
				Assert.Null( Play.Active( "Mode3/sprLock" ) );

				play.Do( "tap Mode2/btnItem", "wait 0.2" );
				Assert.NotNull( Play.Active( "Mode2" ) );
				play.Do( "tap Mode1/btnItem", "wait 0.2", "tap Fairy3/btnItem", "wait 0.2" );
				Assert.Contains( "Aisha", Play.Text( "MessageOk/lblMessage01" ) );
				// Each back tap steps out one panel: fairy to mode, mode to level, level to main
				// menu.
				play.Do( "tap MessageOk/btnOK", "tap LevelSelectPanel/btnBack", "wait 0.2" );
				Assert.NotNull( Play.Active( "Mode0" ) );
				play.Do( "tap LevelSelectPanel/btnBack", "wait 0.2", "tap LevelSelectPanel/btnBack", "wait 0.2" );
				Assert.NotNull( Play.Active( "MainMenuPanel" ) );
			}
		}
	}
}
