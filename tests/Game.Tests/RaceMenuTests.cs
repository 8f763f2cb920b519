/*
 * Drives race scenes through the Play harness and checks pause, the in-race menu, the first-race
 * controls popup, the quit alert and the ads shown around a restart. Each test opens a Play in a
 * using block and starts a race with Race. It then advances with Drive, DriveToFinish or scripted
 * Do commands such as taps, waits, keys, focus changes and alert answers. After each step it reads
 * back Time.timeScale, PlayerPrefs, active objects and label texts. The house-ad test creates a
 * LocalServer and rewrites its settings and players files before the Play exists, so the race
 * starts with those values.
 */
using System.IO;
using System.Reflection;
using ChartboostSDK;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RaceMenuTests
	{
		[Fact]
		public void PauseFreezesTheRaceAndItsMenuSetsMusicAndSoundAndOpensTheTutorial()
		{
			// ControlPopupShown=int:1 lets the race start without the controls popup. The second
			// test, which omits it, has to dismiss that popup and ends with the pref set to 1.
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 2, 0 ) )
			{
				// A paused race is seen here as a timeScale of 0.
				play.Drive( 4 ).Do( "tap btnPause" );
				Assert.Equal( 0f, Time.timeScale );
				Assert.Equal( "Pillar\nof\nControl", Play.Text( "txtControlSystem" ) );
				Assert.Equal( "Practice", Play.Text( "txtGameMode" ) );
				// Each toggle starts on, so one tap each turns music and sound off. Music off
				// writes 0 to both MusicOn and VolMusic and silences the playback source. Sound
				// off is stored as -1 rather than 0.
				play.Do( "tap btnMusicToggle", "tap btnSfxToggle" );
				Assert.Equal( 0, PlayerPrefs.GetInt( "MusicOn" ) );
				Assert.Equal( 0f, PlayerPrefs.GetFloat( "VolMusic" ) );
				Assert.Equal( 0f, MusicManager.instance.m_AudioPlayback.volume );
				Assert.Equal( -1, PlayerPrefs.GetInt( "SoundOn" ) );
				Assert.Equal( 0f, GameObject.Find( "SeaSound" ).GetComponent<AudioSource>().volume );

				// Help replaces the pause panel with the tutorial, and time stays frozen while the
				// tutorial is up.
				play.Do( "tap btnHelp", "wait 0.2" );
				Assert.NotNull( Play.Active( "btnTutorialOK" ) );
				Assert.Null( Play.Active( "btnResume" ) );
				Assert.Equal( 0f, Time.timeScale );
				// Closing the tutorial sets timeScale to 1 even though the race was paused before
				// Help, and the pause panel does not come back.
				play.Do( "tap btnTutorialOK", "wait 0.2" );
				Assert.Equal( 1f, Time.timeScale );
				// Losing focus pauses the running race again.
				play.Do( "focus off" );
				Assert.Equal( 0f, Time.timeScale );
				play.Do( "tap btnResume", "wait 0.2" );
				Assert.Equal( 1f, Time.timeScale );
				Assert.Null( Play.Active( "btnResume" ) );
			}
		}

		[Fact]
		public void TheFirstRaceAsksForTheControlsThenShowsTheTutorialBeforeTheCountdown()
		{
			using( Play play = new Play().Race( 0, 0 ) )
			{
				// Tilt is the preselected radio button on a first race.
				Assert.True( Play.Active( "radioBtnTilt" ).GetComponent<UIRadioBtn>().Value );
				// Picking the thumbstick stores ControlMode 0, and the thumbstick rim then appears
				// in the race.
				play.Do( "tap radioBtnThumbstick", "tap btnControlsOK", "wait 4" );
				Assert.Equal( 0, PlayerPrefs.GetInt( "ControlMode" ) );
				Assert.NotNull( Play.Active( "btnTutorialOK" ) );
				Assert.NotNull( Play.Active( "Thumbstick/Rim" ) );
				// The countdown is already showing behind the tutorial. It is gone 3.5 later, once
				// the tutorial is closed.
				Assert.NotNull( Play.Active( "txtCountdown" ) );
				play.Do( "tap btnTutorialOK", "wait 3.5" );
				Assert.Null( Play.Active( "txtCountdown" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "ControlPopupShown" ) );
			}
		}

		[Fact]
		public void EscapeInARacePausesItAndYesQuits()
		{
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
			{
				play.Drive( 4 ).Do( "key Escape" );
				Assert.Equal( 0f, Time.timeScale );
				Assert.NotNull( EtceteraAndroid.Shown );
				// Exactly one output line starts with "[Alert]", so the native alert was raised
				// once for the single Escape press.
				Assert.Single( play.Output.ToString().Split( '\n' ), line => line.StartsWith( "[Alert]" ) );
				play.Do( "alert Yes" );
				Assert.True( Engine.QuitRequested );
			}
		}

		[Fact]
		public void AfterTheRaceTheHouseAdShowsItsLinkedImageAndTappingItOpensTheSiteThenTheActionRuns()
		{
			using( LocalServer server = new LocalServer() )
			{
				// The players file is emptied here, which replaces the one LocalServer registered.
				File.WriteAllText( Path.Combine( server.Data, "settings.json" ), "{\"default\":{\"InterstitialFreq\":\"100\",\"InterstitialURL\":\"http://www.game-site.example/games\",\"InterstitialBase\":\"{base}/ads/\",\"InterstitialImages\":\"house1.png\"}}" );
				File.WriteAllText( Path.Combine( server.Data, "players.json" ), "{}" );
				using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
				{
					// A download stopped by deactivation starts again on the next activation.
					GameObject ads = InterstitialAdManager.instance.gameObject;
					// The material the downloaded ad texture lands on. Clearing mainTexture means
					// a non-null value later can only come from a new download.
					Material image = ads.GetComponent<TextureFromWebService>().TexturableObject.renderer.material;
					image.mainTexture = null;
					ads.SetActive( false ); ads.SetActive( true ); ads.SetActive( false ); ads.SetActive( true );
					play.Do( "wait 0.5" );
					Assert.NotNull( image.mainTexture );
					// A scene without the reward popup still shows and closes the house ad.
					typeof( InterstitialAdManager ).GetField( "m_PopupRewardMessage", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( InterstitialAdManager.instance, null );
					// Restarting after a finish shows the house ad before the countdown runs.
					play.DriveToFinish().Do( "tap GameOverMenu/PanelManager/PanelGameOverMenu/btnRestart", "wait 0.5" );
					Assert.NotNull( Play.Active( "btnAdvert" ) );
					Assert.Null( Play.Active( "txtCountdown" ) );
					// Tapping the ad opens the configured URL, closes the ad, and only then lets
					// the restart countdown start.
					play.Do( "tap btnAdvert", "wait 1.5" );
					Assert.Equal( "http://www.game-site.example/games", Application.OpenedURLs[ Application.OpenedURLs.Count - 1 ] );
					Assert.Null( Play.Active( "btnAdvert" ) );
					Assert.NotNull( Play.Active( "txtCountdown" ) );
				}
			}
		}

		[Fact]
		public void ARewardVideoAddsItsHeartsAndAChartboostAdShowsWhenTheyAreAvailable()
		{
			// Both heart counts start at 10, so the two can be told apart after the reward.
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_NumHeartsCollected=int:10", "GameInfo_LastNumHeartsCollected=int:10" ).Race( 0, 0 ) )
			{
				AdColony.MakeAvailable( "YOUR_ADCOLONY_ZONE_ID_EXTRA", 25 );
				play.DriveToFinish();
				// Read after the finish, because finishing the race adds the hearts collected on
				// the track.
				int hearts = PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" );
				play.Do( "tap GameOverMenu/PanelManager/PanelGameOverMenu/btnRestart", "wait 0.5" );
				Assert.Equal( "Watch a video to earn 25 hearts?", Play.Text( "txtMessageReward" ) );
				play.Do( "tap pfbBtnVideoOk", "wait 0.2" );
				Assert.Equal( "You earned 25 hearts!", Play.Text( "txtMessageReward" ) );
				Assert.Equal( hearts + 25, PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
				// The reward adds 25 to both counts, but the race hearts go only to the total.
				// That gives 10 + 25 = 35 for the last-uploaded count, while the total is hearts +
				// 25.
				Assert.Equal( 35, PlayerPrefs.GetInt( "GameInfo_LastNumHeartsCollected" ) );
				play.Do( "tap btnRewardClose", "wait 1.5" );
				Assert.NotNull( Play.Active( "txtCountdown" ) );

				// Finishing and exiting shows the ad at the Default location exactly once before
				// LoadingScreen loads.
				Chartboost.MakeAvailable( CBLocation.Default );
				play.DriveToFinish().Do( "tap GameOverMenu/PanelManager/PanelGameOverMenu/btnExit", "wait 1" );
				Assert.Equal( new[] { "Default" }, Chartboost.Shown.ToArray() );
				Assert.Equal( "LoadingScreen", Application.loadedLevelName );
			}
		}
	}
}
