/*
 * Drives the main menu from a fresh start through taps and key presses. The tests check which
 * panels and popups each button brings in, what the options and achievements popups save to
 * PlayerPrefs and show again, the URLs opened and the quit prompt.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		[Fact]
		public void MenuShowsHeartCountersAndItsButtonsBringInTheirPanelsOnlyOutsideHelp()
		{
			using( Play play = new Play( "GameInfo_NumHeartsCollected=int:42", "GameInfo_NumCharityHeartsCollected=int:7" ).ToMenu() )
			{
				Assert.Equal( "42", Play.Text( "txtHeartCounter" ) );
				Assert.Equal( "7", Play.Text( "txtSirenixHeartCounter" ) );
				// The first btnHelp tap opens help, during which btnPlay brings nothing in; the
				// second closes it, and btnPlay then opens the level select.
				play.Do( "tap btnHelp", "tap btnPlay", "wait 0.2" );
				Assert.Null( Play.Active( "LevelSelectPanel" ) );
				play.Do( "tap btnHelp", "tap btnPlay", "wait 0.2" );
				Assert.NotNull( Play.Active( "LevelSelectPanel" ) );
				Assert.Null( Play.Active( "MainMenuPanel" ) );
				// A click with sound on plays the ButtonClick clip through the menu manager's
				// audio source.
				Assert.Equal( "ButtonClick", MainMenuManager.instance.GetComponent<AudioSource>().LastOneShot.name );
				play.Do( "tap LevelSelectPanel/btnBack", "wait 0.2", "tap btnShop", "wait 0.2" );
				Assert.NotNull( Play.Active( "ShopPanel" ) );
				Assert.Contains( "SHOP_ENTERED", FlurryAnalytics.Events );
				play.Do( "tap ShopPanel/btnBack", "wait 0.2" );
				PopupManager.instance.ShowMessagesOk( null, "One", "Two" );
				// After the null first argument, the second text lands in lblMessage02.
				Assert.Equal( "Two", Play.Text( "MessageOk/lblMessage02" ) );
				play.Do( "tap MessageOk/btnOK", "tap btnCoupons", "wait 0.2" );
				Assert.NotNull( Play.Active( "CouponCodes" ) );
			}
		}

		[Fact]
		public void ClickSoundPlaysOnlyWithSoundOnAndAltDDeletesThePrefs()
		{
			// SoundOn of -1 is off, as the options test below shows by the value a toggle writes.
			using( Play play = new Play( "SoundOn=int:-1" ).ToMenu() )
			{
				play.Do( "tap btnPlay", "wait 0.2" );
				Assert.Null( MainMenuManager.instance.GetComponent<AudioSource>().LastOneShot );
				// Plain D keeps the prefs; D with LeftAlt held deletes them.
				play.Do( "key D" );
				Assert.True( PlayerPrefs.HasKey( "SoundOn" ) );
				play.Do( "key LeftAlt+D" );
				Assert.False( PlayerPrefs.HasKey( "SoundOn" ) );
			}
		}

		[Fact]
		public void OptionsTogglesAndControlChoiceAreSavedAndShownAgainOnReopening()
		{
			using( Play play = new Play().ToMenu() )
			{
				// Each toggle tap from a fresh start turns it off, written as -1, and the
				// thumbstick choice is written as ControlMode 0.
				play.Do( "tap btnOptions", "wait 0.2", "tap tglMusicOnOff", "tap tglSoundOnOff", "tap rBtnControlThumbstick", "tap Options/btnOK", "wait 0.2" );
				Assert.Equal( -1, PlayerPrefs.GetInt( "MusicOn" ) );
				Assert.Equal( -1, PlayerPrefs.GetInt( "SoundOn" ) );
				Assert.Equal( 0, PlayerPrefs.GetInt( "ControlMode" ) );
				// Music off stops the menu music, and sound off sets the menu camera's volume to
				// 0.
				Assert.False( MusicManager.instance.m_AudioPlayback.isPlaying );
				Assert.Equal( 0f, GameObject.Find( "CameraMenuPanels" ).GetComponent<AudioSource>().volume );
				Assert.Null( Play.Active( "Options" ) );

				play.Do( "tap btnOptions", "wait 0.2" );
				PopupOptions options = Play.Active( "Options" ).GetComponent<PopupOptions>();
				// Reopening reads the prefs back: StateNum 0 is off, and of the two radio buttons
				// only the thumbstick one is set.
				Assert.Equal( 0, options.tglMusicOnOff.StateNum );
				Assert.Equal( 0, options.tglSoundOnOff.StateNum );
				Assert.True( options.rBtnControlThumbstick.Value );
				Assert.False( options.rBtnControlTilt.Value );
				Assert.Equal( "v1.2.1", ( (UIListItem)options.scrollListCredits.GetItem( options.scrollListCredits.Count - 1 ) ).Text );
				Assert.True( Play.Active( "btnRestorePurchases" ) == null );
				play.Do( "tap btnYoutube", "tap tglMusicOnOff" );
				Assert.Equal( "https://www.youtube.com/examplegame", Application.OpenedURLs[ Application.OpenedURLs.Count - 1 ] );
				// One tap turns music back on, written as 1, and playback starts again.
				Assert.Equal( 1, PlayerPrefs.GetInt( "MusicOn" ) );
				Assert.True( MusicManager.instance.m_AudioPlayback.isPlaying );
			}
		}

		[Fact]
		public void AJewelWithAllThreeAchievementsShowsCompleteAndNewAndTappingItMarksThemViewed()
		{
			// A value of 1 marks an achievement earned but unseen and 2 one already seen: jewel
			// 1's three are all 1, so it shows complete and new, while jewel 2 is neither.
			using( Play play = new Play( "ACHIEVE_IO_01=int:1", "ACHIEVE_IO_02=int:1", "ACHIEVE_IO_03=int:1", "ACHIEVE_IO_04=int:2" ).ToMenu() )
			{
				play.Do( "tap btnAchievements", "wait 0.2" );
				Assert.NotNull( Play.Active( "btnJewelComplete1" ) );
				Assert.False( Play.Active( "sprJewelNew1" ).GetComponent<PackedSprite>().IsHidden() );
				Assert.True( Play.Active( "btnJewelComplete2" ).GetComponent<UIButton>().IsHidden() );
				Assert.True( Play.Active( "sprJewelNew2" ).GetComponent<PackedSprite>().IsHidden() );

				play.Do( "tap btnJewelComplete1", "wait 0.2" );
				Assert.Equal( "3/3", Play.Text( "txtJewelCounter" ) );
				Assert.Equal( "Accurate", Play.Text( "Achievement1/txtAchievementTitle" ) );
				Assert.Equal( "Use every spell", Play.Text( "Achievement3/txtAchievementDesc" ) );
				// Opening jewel 1 marks its achievements seen by writing 2.
				Assert.Equal( 2, PlayerPrefs.GetInt( "ACHIEVE_IO_01" ) );
				Assert.Equal( 2, PlayerPrefs.GetInt( "ACHIEVE_IO_03" ) );

				play.Do( "tap Achievements/btnOK", "wait 0.2", "tap btnJewel2", "wait 0.2" );
				// Only ACHIEVE_IO_04 is set among jewel 2's achievements, hence 1/3.
				Assert.Equal( "1/3", Play.Text( "txtJewelCounter" ) );
				play.Do( "tap Achievements/btnOK", "tap btnNext" );
				Assert.Equal( "Shark Eye Mountain", Play.Text( "txtLevel" ) );
			}
		}

		[Fact]
		public void CharityPopupShowsItsTextsAndOpensItsLinks()
		{
			using( Play play = new Play().ToMenu() )
			{
				play.Do( "tap btnCharity", "wait 0.2" );
				Assert.Equal( "Sirenix hearts help WaterAid bring clean water.", Play.Active( "txtWaterAid01" ).GetComponent<SpriteText>().Text );
				play.Do( "tap btnCharityURL" );
				Assert.Equal( "http://www.fairygame.example/charity", Application.OpenedURLs[ Application.OpenedURLs.Count - 1 ] );
			}
		}

		[Fact]
		public void EscapeInTheMenuAsksOnceAndOnlyYesQuits()
		{
			using( Play play = new Play().ToMenu() )
			{
				play.Do( "key Escape" );
				// Splitting the output at each [Alert] marker and finding exactly one part with
				// the question shows the prompt was raised once.
				Assert.Single( play.Output.ToString().Split( "[Alert]" ), s => s.Contains( "Do you want to quit?" ) );
				play.Do( "alert No", "wait 0.2" );
				// No closes the prompt without quitting; a second Escape asks again and Yes sets
				// QuitRequested.
				Assert.False( Engine.QuitRequested );
				play.Do( "key Escape", "alert Yes" );
				Assert.True( Engine.QuitRequested );
			}
		}
	}
}
