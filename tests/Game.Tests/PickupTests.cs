/*
 * Races level 0 in seeded modes and checks pickups, hazards and spells, steering the human boat
 * with Play.Drive and reading results from HUD texts, the active state of track objects and hit
 * counts. The helpers find a boat by its AI flag, read the number before the slash on a HUD
 * counter and count deactivated children, since a collected pickup stays in the scene switched
 * off. Several tests move an object next to the boat and step a little time to see whether it
 * triggers.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PickupTests
	{
		static GamePlayer Boat( bool ai ) { return System.Array.Find( Object.FindObjectsOfType<GamePlayer>(), p => p.IsAIControlled() == ai ); }

		/// <summary>
		/// For "12/40" this gives 12; text without a slash is parsed whole.
		/// </summary>
		static int Count( string hud ) { return int.Parse( Play.Active( hud ).GetComponent<SpriteText>().Text.Split( '/' )[ 0 ] ); }

		static int Collected( string parent )
		{
			int n = 0;
			foreach( Transform t in GameObject.Find( parent ).transform ) if( !t.gameObject.activeSelf ) n++;
			return n;
		}

		[Fact]
		public void DrivingThroughHeartsCollectsThemCharityHeartsCountTwentyAndARestartBringsThemBack()
		{
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
			{
				play.Drive( 25 );
				int hearts = Collected( "Hearts" ), charity = Collected( "CharityHearts" );
				Assert.True( hearts > 5 && charity > 0 );
				// Each charity heart adds 20 to the heart counter: 10 hearts and 2 charity hearts
				// read 50.
				Assert.Equal( hearts + 20 * charity, Count( "txtHearts" ) );
				Assert.Equal( charity, Count( "txtCharityHearts" ) );
				// A shoal left behind goes at the end of a frame; the next frame brings a new one.
				Assert.InRange( GameObject.Find( "Shoals" ).transform.childCount, 3, 4 );
				Assert.Matches( "^[0-9]+ FPS$", Play.Active( "txtFPS" ).GetComponent<SpriteText>().Text );

				// Restart reactivates every collected heart and zeroes the counter.
				play.Do( "tap btnPause", "tap btnRestart", "wait 1.5" );
				Assert.Equal( 0, Collected( "Hearts" ) + Collected( "CharityHearts" ) );
				Assert.Equal( 0, Count( "txtHearts" ) );
			}
		}

		[Fact]
		public void RingsInARowGiveTheEpicMessageAndCloseBarrelsExplodeAndHitTheBoat()
		{
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
			{
				play.Drive( 40 );
				Assert.Contains( "EPIC_MESSAGE", FlurryAnalytics.Events );
				Assert.True( Boat( false ).GetNumTimesHitBySpell() > 0 );
				Assert.True( Collected( "StaticPollutionBarrels" ) > 0 );
				// The high-ceiling log line appears exactly once in 40 s of driving.
				Assert.Single( play.Output.ToString().Split( '\n' ), l => l.StartsWith( "Entering high ceiling area" ) );
			}
		}

		[Fact]
		public void BarrelsHitTheBoatOnlyWithinTwoMetresAndNotUnderThePowerOfSirenix()
		{
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
			{
				play.Drive( 4 );
				GamePlayer boat = Boat( false );
				PollutionTrigger barrel = GameObject.Find( "StaticBarrel17" ).GetComponent<PollutionTrigger>();
				// 3 m to the side leaves the barrel and the hit count untouched; at 1.5 m it is
				// collected and scores one hit, so the reach lies between.
				barrel.transform.position = boat.transform.position + boat.transform.right * 3f;
				play.Do( "wait 0.1" );
				Assert.True( barrel.gameObject.activeSelf );
				Assert.Equal( 0, boat.GetNumTimesHitBySpell() );
				barrel.transform.position = boat.transform.position + boat.transform.right * 1.5f;
				play.Do( "wait 0.1" );
				Assert.False( barrel.gameObject.activeSelf );
				Assert.Equal( 1, boat.GetNumTimesHitBySpell() );

				play.Do( "wait 3" );
				// After 3 s the Power of Sirenix is cast; a barrel placed on the boat is then
				// collected without adding a hit.
				boat.TriggerSpellPowerOfSirenix();
				barrel = GameObject.Find( "StaticBarrel37" ).GetComponent<PollutionTrigger>();
				barrel.transform.position = boat.transform.position;
				play.Do( "wait 0.1" );
				Assert.False( barrel.gameObject.activeSelf );
				Assert.Equal( 1, boat.GetNumTimesHitBySpell() );
			}
		}

		/// <summary>Drives until the named object is 30 m ahead.</summary>
		static Play DriveTo( Play play, string name )
		{
			// At most 200 steps of 0.1 s, 20 s in all, and no assertion, so a caller may go on
			// while the object is still farther than 30 m.
			for( int i = 0; i < 200 && ( GameObject.Find( name ).transform.position - Boat( false ).transform.position ).magnitude > 30f; i++ ) play.Drive( 0.1f );
			return play;
		}

		[Fact]
		public void TheHeartMagnetPullsHeartsFromBesideTheTrackTheAIsBulletHitsTheBoatAndAShieldBlocksAHit()
		{
			// A star in mode 1 of level 0 is seeded before racing mode 2; in LevelSelectTests
			// Mode2 is locked without one.
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_StarCount_0_1=int:1" ).Race( 0, 2 ) )
			{
				play.Drive( 6 );
				GamePlayer boat = Boat( false );
				HeartTrigger beside = GameObject.Find( "Heart60" ).GetComponent<HeartTrigger>();
				// 4 m ahead and 7 m to the side the heart is not picked up by driving; after the
				// magnet the same offset is.
				beside.UpdatePosition( boat.transform.position + boat.transform.forward * 4f + boat.transform.right * 7f );
				play.Drive( 0.5f );
				Assert.True( beside.gameObject.activeSelf );
				boat.TriggerSpellHeartMagnet();
				beside.UpdatePosition( boat.transform.position + boat.transform.forward * 4f + boat.transform.right * 7f );
				play.Drive( 0.5f );
				Assert.False( beside.gameObject.activeSelf );

				Boat( true ).TriggerHomingSpellReverse();
				List<SpellBullet> bullets = new List<SpellBullet>();
				for( int i = 0; i < 24; i++ )
				{
					// Bullets live only a short time, so they are gathered each frame over 24
					// frames rather than looked for once.
					play.Drive( Commands.Frame );
					bullets.AddRange( Object.FindObjectsOfType<SpellBullet>() );
				}
				Assert.NotEmpty( bullets );
				// Every bullet seen is the AI's, so the human boat fired none.
				Assert.All( bullets, bullet => Assert.StartsWith( "SpellBulletAI", bullet.name ) );
				play.Drive( 2.5f );
				// Unity's == reports destroyed bullets as null, so after 2.5 s all are gone.
				Assert.All( bullets, bullet => Assert.True( bullet == null ) );
				Assert.True( boat.GetNumTimesHitBySpell() > 0 );

				play.Drive( 3 );
				int hits = boat.GetNumTimesHitBySpell();
				// With the shield up, a direct hit leaves the count unchanged.
				boat.TriggerSpellShield();
				boat.TriggerHitBySpell();
				Assert.Equal( hits, boat.GetNumTimesHitBySpell() );
			}
		}

		[Fact]
		public void TheBarrelButtonCleansTheFirstShellAheadAndCountsIt()
		{
			using( Play play = new Play( "ControlPopupShown=int:1" ).Race( 0, 0 ) )
			{
				DriveTo( play, "Barrel5" ).Do( "touch dpad_btnBarrel" );
				// A cleaned barrel is destroyed, while a cleaned shell stays and reports
				// WasCleaned; both add one to the counter.
				Assert.Null( GameObject.Find( "Barrel5" ) );
				Assert.Equal( "1", Play.Active( "txtPollutionBarrels" ).GetComponent<SpriteText>().Text );
				DriveTo( play, "Shell12" ).Do( "touch dpad_btnBarrel" );
				Assert.True( GameObject.Find( "Shell12" ).GetComponent<ShellTrigger>().WasCleaned() );
				Assert.Equal( "2", Play.Active( "txtPollutionBarrels" ).GetComponent<SpriteText>().Text );
			}
		}

		[Fact]
		public void InAReversedRaceBarrelsAreDroppedAheadAfterATrixWarning()
		{
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_StarCount_0_0=int:1", "GameInfo_StarCount_0_1=int:1", "GameInfo_StarCount_0_2=int:1" ).Race( 0, 3 ) )
			{
				bool warned = false;
				// Up to 60 half-second drives, 30 s, until the first barrel is dropped, noting any
				// Trix warning sprite seen on the way.
				for( int i = 0; i < 60 && GameObject.Find( "DroppedBarrels" ).transform.childCount == 0; i++ )
				{
					play.Drive( 0.5f );
					warned |= Play.Active( "sprTrix1" ) != null || Play.Active( "sprTrix2" ) != null || Play.Active( "sprTrix3" ) != null;
				}
				Assert.True( warned );
				Assert.Equal( 1, GameObject.Find( "DroppedBarrels" ).transform.childCount );
			}
		}

		[Fact]
		public void SpellsAreDealtFromTheInventoryCastOnATapAndChargedWhenTheyEnd()
		{
			using( Play play = new Play( "ControlPopupShown=int:1", "GameInfo_StarCount_0_1=int:1", "Inventory_ENCHANTED_BOLT=int:2", "Inventory_AUTO_SHIELD=int:1" ).Race( 0, 2 ) )
			{
				play.Do( "wait 0.5" );
				Assert.NotNull( Play.Active( "spellENCHANTED_BOLT" ) );
				UIButton shield = Play.Active( "spellAUTO_SHIELD" ).GetComponent<UIButton>();
				Assert.NotNull( Play.Active( "spellPadlock2" ) );
				Assert.Null( Play.Active( "spellSPEED_BURST" ) );
				play.Drive( 8 );
				play.Do( "tap spellENCHANTED_BOLT" );
				// The bolt button is disabled while its spell is active and enabled again once it
				// ends, by which time one of the two seeded bolts is spent.
				Assert.False( Play.Active( "spellENCHANTED_BOLT" ).GetComponent<UIButton>().controlIsEnabled );
				play.Drive( 20 );
				Assert.Equal( 1, Boat( true ).GetNumTimesHitBySpell() );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_ENCHANTED_BOLT" ) );
				Assert.Contains( "SPELL_USED_ENCHANTED_BOLT", FlurryAnalytics.Events );
				Assert.True( Play.Active( "spellENCHANTED_BOLT" ).GetComponent<UIButton>().controlIsEnabled );

				// The shield's slot, spent with nothing to refill it, is not started again by the AI's call.
				play.Do( "tap spellAUTO_SHIELD" ).Drive( 9 );
				Assert.Null( Play.Active( "spellAUTO_SHIELD" ) );
				GameManager.instance.StartSpellByType( eShoppingItemSpells.AUTO_SHIELD );
				Assert.True( shield.controlIsEnabled );
			}
		}
	}
}
