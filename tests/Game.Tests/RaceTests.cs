/*
 * Plays whole races through the Play harness and checks what a finish records: result text, best
 * lap, stars, per-mode statistics, hearts and achievements. It also checks restart, Next and exit
 * navigation afterwards. Prefs given to Play set up the history a test needs, such as an earlier
 * best lap or earlier race counts. The assertions then compare the stored prefs against the labels
 * shown.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RaceTests
	{
		/// <summary>
		/// Play.Active gives null for an object that is not active, so this throws rather than
		/// returning an empty string.
		/// </summary>
		static string Text( string name ) { return Play.Active( name ).GetComponent<SpriteText>().Text; }

		[Fact]
		public void APracticeLapEndsInTheGameOverPanelThenRestartAndQuitWork()
		{
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
			{
				Assert.Equal( "3", Text( "txtCountdown" ) );
				Assert.Null( Play.Active( "spellPadlock0" ) );
				Assert.Null( Play.Active( "sprGameTrackerTritannus" ) );
				// With no stored history, the first finished lap is always a best time.
				play.DriveToFinish();
				Assert.Equal( "Best time ever!", Play.Text( "txtGameResult" ) );
				float lap = PlayerPrefs.GetFloat( "GameInfo_FastestLap_0_0" );
				Assert.InRange( lap, 30f, 60f );
				// For example, a lap of 45.7 truncates to 45, giving 45 / 60 = 0 and 45 % 60 = 45,
				// so the label reads "0:45".
				Assert.Equal( string.Format( "{0}:{1:00}", (int)lap / 60, (int)lap % 60 ), Text( "txtGameCurrentTime" ) );
				Assert.Equal( 3, PlayerPrefs.GetInt( "GameInfo_StarCount_0_0" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Stat0_NumPracticeRacesFinished" ) );
				Assert.Equal( 3, PlayerPrefs.GetInt( "Stat0_NumPracticeStarsForward" ) );
				// No hearts were stored before, so the total equals the hearts shown for this
				// race.
				Assert.Equal( PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ), int.Parse( Text( "txtHearts" ).Split( '/' )[ 0 ] ) );

				play.Do( "tap GameOverMenu/PanelManager/PanelGameOverMenu/btnRestart", "wait 1.5" );
				Assert.NotNull( Play.Active( "txtCountdown" ) );
				Assert.Equal( "0", Text( "txtHearts" ).Split( '/' )[ 0 ] );
				Assert.Equal( "0:00", Text( "txtCurrentLapTime" ) );
				// Driving 8 does not reach the finish, so the finished-race count stays at 1.
				play.Drive( 8 );
				Assert.Null( Play.Active( "txtGameResult" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Stat0_NumPracticeRacesFinished" ) );
				play.Do( "tap btnPause", "tap btnExit", "wait 1" );
				Assert.Equal( "LoadingScreen", Application.loadedLevelName );
				play.Do( "wait 2.5", "tap btnPlay", "wait 0.2" );
				Assert.Equal( "MainMenu", Application.loadedLevelName );
				// The 3 stars from the finish show on level 0's counter in the main menu.
				Assert.Equal( "3/12", Play.Text( "Level0/txtStarCounter" ) );
			}
		}

		[Fact]
		public void ARaceAgainstTheAIEndsWonOrLostAsThePlacesSay()
		{
			// Race(0, 2) includes an AI-controlled player, which is found by scanning every
			// GamePlayer.
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_StarCount_0_1=int:1" ).Race( 0, 2 ) )
			{
				GamePlayer ai = System.Array.Find( Object.FindObjectsOfType<GamePlayer>(), p => p.IsAIControlled() );
				Assert.NotNull( ai );
				play.DriveToFinish();
				string result = Play.Text( "txtGameResult" );
				Assert.Contains( result, new[] { "You won!", "You lost!" } );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Stat0_NumTritannusRacesFinished" ) );
				// The won count goes up only when the result text says the race was won.
				Assert.Equal( result == "You won!" ? 1 : 0, PlayerPrefs.GetInt( "Stat0_NumTritannusRacesWon" ) );
				Assert.True( ai.GetCurrentLap() > 0 );
			}
		}

		[Fact]
		public void NextModeFlipsTheDirectionAndMovesOnTheModeAfterAReversedRaceAndReversedRacesAreNight()
		{
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_StarCount_0_0=int:1" ).Race( 0, 1 ) )
			{
				// The race under test starts with a fog density of 1. After Next moves to the
				// following mode, the density is no longer 1.
				Assert.Equal( 1f, RenderSettings.fogDensity );
				play.DriveToFinish();
				// After this race, Next stores RaceMode 1 and direction 0, and the new race
				// includes an AI player.
				play.Do( "tap btnNext", "wait 1.5" );
				Assert.Equal( 1, PlayerPrefs.GetInt( "GameInfo_RaceMode" ) );
				Assert.Equal( 0, PlayerPrefs.GetInt( "GameInfo_TrackDirection" ) );
				Assert.NotEqual( 1f, RenderSettings.fogDensity );
				Assert.NotNull( System.Array.Find( Object.FindObjectsOfType<GamePlayer>(), p => p.IsAIControlled() ) );
			}
		}
	
		[Fact]
		public void AFinishKeepsTheBestLapAndStarsAndAwardsEachAchievementOnce()
		{
			// A stored best lap of 10 is below the 30 to 60 range a driven lap takes, so the
			// finish reads "Your time" and 10 is kept. The stored 3 stars are kept too. Four
			// practice finishes already stored lead this finish to award the achievement.
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_FastestLap_0_0=float:10", "GameInfo_StarCount_0_0=int:3",
				"Stat0_NumPracticeRacesFinished=int:4", "GameInfo_NumHeartsCollected=int:7" ).Race( 0, 0 ) )
			{
				play.DriveToFinish();
				Assert.Equal( "Your time", Play.Text( "txtGameResult" ) );
				Assert.Equal( 10f, PlayerPrefs.GetFloat( "GameInfo_FastestLap_0_0" ) );
				Assert.Equal( 3, PlayerPrefs.GetInt( "GameInfo_StarCount_0_0" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "ACHIEVE_IO_10" ) );
				// The collected-achievements pref holds the quoted id of the one achievement
				// earned.
				Assert.Equal( "\"PracticeStudent-1\"", PlayerPrefs.GetString( "GameInfo_AchievementsCollected" ) );
				// The total is the seeded 7 plus the hearts shown for this race.
				Assert.Equal( 7 + int.Parse( Text( "txtHearts" ).Split( '/' )[ 0 ] ), PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
				play.Do( "wait 1" );
				// The achievement description only appears after the wait.
				Assert.Equal( "Practice Student", Object.FindObjectOfType<GameManager>().txtAchievementDescription.text );
			}
		}
	}
}
