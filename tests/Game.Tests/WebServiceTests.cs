/*
 * Exercises the game's web-service features against a local GameServer: coupon redemption, remote
 * settings, daily heart uploads and the charity counter. It also checks reply parsing through JSON
 * and WebData. Each test creates the LocalServer before the Play, so the game starts aimed at it.
 * A test may rewrite data files or stop the server in between to shape the replies.
 */
using System;
using System.IO;
using Alnero;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game server stand-in on a free loopback port, with the shipped data and a
	/// player registered for this device; the game is pointed at it.</summary>
	public class LocalServer : IDisposable
	{
		/// <summary>
		/// A Guid in "N" format (32 hex digits, no hyphens) gives each instance its own folder.
		/// </summary>
		public readonly string Data = Path.Combine( Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString( "N" ) );
		public readonly Server Server;

		public LocalServer()
		{
			// File.Copy creates no directories. Only ads is made here, so shipped files must sit
			// at the top level or in ads. The fresh folder means no copy meets an existing file.
			Directory.CreateDirectory( Path.Combine( Data, "ads" ) );
			foreach( string file in Directory.GetFiles( Path.Combine( AppContext.BaseDirectory, "data" ), "*", SearchOption.AllDirectories ) )
				File.Copy( file, Path.Combine( Data, Path.GetRelativePath( Path.Combine( AppContext.BaseDirectory, "data" ), file ) ) );
			// Written after the copy, so it replaces any shipped players file.
			File.WriteAllText( Path.Combine( Data, "players.json" ), "{\"stand-in-device\":[\"Bloom77\"]}" );
			// The server keeps its state in state.json inside the data folder, which the upload
			// test reads afterwards.
			Server = new Server( Server.FreePort(), Data, Path.Combine( Data, "state.json" ) );
			Host.Options.Server = Server.BaseUrl;
		}

		/// <summary>
		/// The option goes back to a fixed address, not to the value it had before. The folder is
		/// deleted only after the server is stopped.
		/// </summary>
		public void Dispose() { Server.Dispose(); Host.Options.Server = "http://127.0.0.1:8421"; Directory.Delete( Data, true ); }
	}

	public class WebServiceTests
	{
		static string Result() { return Play.Text( "txtRedeemedMsgSuccess" ).Replace( "\n", " " ); }

		[Fact]
		public void CouponsGrantHeartsOrUnlocksOnceAndUnknownCodesAreRefused()
		{
			using( LocalServer server = new LocalServer() )
			using( Play play = new Play( "GameInfo_NumHeartsCollected=int:5" ).ToMenu() )
			{
				play.Do( "tap btnCoupons", "wait 0.2", "type txtfieldEnterCode hearts50", "tap btnSubmit", "wait 0.3" );
				// The 50 hearts are added to both counts and to the counter: 5 + 50 = 55.
				Assert.Equal( "Thank you! You received 50 hearts", Result() );
				Assert.Equal( 55, PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
				Assert.Equal( 55, PlayerPrefs.GetInt( "GameInfo_LastNumHeartsCollected" ) );
				Assert.Equal( "55", Play.Text( "txtHeartCounter" ) );

				// Resubmitting the same code is refused as already used.
				play.Do( "tap btnSubmit", "wait 0.3" );
				Assert.Equal( "Oops! You have already entered this code.", Result() );
				play.Do( "type txtfieldEnterCode mountain", "tap btnSubmit", "wait 0.3" );
				Assert.Equal( "Thank you! You unlocked Shark Eye Mountain", Result() );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_SHARK_EYE_MOUNTAIN" ) );
				play.Do( "type txtfieldEnterCode nosuch", "tap btnSubmit", "wait 0.3" );
				Assert.Equal( "Invalid code.", Result() );
				// A code that is too long clears the message instead of showing a reply.
				play.Do( "type txtfieldEnterCode waytoolong", "tap btnSubmit", "wait 0.3" );
				Assert.Equal( "", Play.Active( "txtRedeemedMsgSuccess" ).GetComponent<TextMesh>().text );

				play.Do( "tap CouponCodes/btnOK", "wait 0.2", "tap btnPlay", "wait 0.2" );
				// Unlocking the mountain removes the lock from Level1 in the level list.
				Assert.Null( Play.Active( "Level1/sprLock" ) );
			}
		}

		[Fact]
		public void ACouponWithTheServerDownOrAMalformedReplyFails()
		{
			using( LocalServer server = new LocalServer() )
			{
				// A coupon whose value is not an object counts as a malformed reply.
				File.WriteAllText( Path.Combine( server.Data, "coupons.json" ), "{\"BROKEN\":\"not an object\"}" );
				using( Play play = new Play().ToMenu() )
				{
					play.Do( "tap btnCoupons", "wait 0.2", "type txtfieldEnterCode broken", "tap btnSubmit", "wait 0.3" );
					Assert.Equal( "The code could not be checked. Try again later.", Result() );
					server.Server.Dispose();
					play.Do( "type txtfieldEnterCode hearts50", "tap btnSubmit", "wait 0.3" );
					Assert.Equal( "The code could not be checked. Try again later.", Result() );
					// A redemption that failed is not recorded as used, so the same code can be
					// tried again.
					Assert.False( WebServiceHandler.instance.CouponUsedBefore( "HEARTS50" ) );
				}
			}
		}

		[Fact]
		public void RemoteSettingsArriveOnceAtStartAndThePlayerSearchFindsThisDevice()
		{
			using( LocalServer server = new LocalServer() )
			using( Play play = new Play().ToMenu() )
			{
				Assert.True( WebServiceHandler.instance.SettingsAvailable() );
				Assert.Equal( 40, WebServiceHandler.instance.GetSettingInt( "InterstitialFreq" ) );
				// The settings file gives "{base}/ads/", which comes back with the server's
				// BaseUrl in place of {base}.
				Assert.Equal( server.Server.BaseUrl + "/ads/", WebServiceHandler.instance.GetSettingString( "InterstitialBase" ) );
				Assert.True( WebServiceHandler.instance.GetSettingBool( "statsEnabled" ) );
				// Missing keys return the default passed in.
				Assert.Equal( "x", WebServiceHandler.instance.GetSettingString( "NoSuchSetting", "x" ) );
				Assert.Equal( 7, WebServiceHandler.instance.GetSettingInt( "NoSuchSetting", 7 ) );
				Assert.True( WebServiceHandler.instance.HasWFS );
				// Exactly one "Got settings" line, so the settings are fetched once.
				Assert.Single( play.Output.ToString().Split( '\n' ), l => l.StartsWith( "Got settings" ) );
			}
		}

		[Fact]
		public void HeartsGainedSinceTheLastUploadArePostedOnANewDayAndTheCharityCounterShowsTheTotal()
		{
			using( LocalServer server = new LocalServer() )
			{
				// A LastUpdateDay that is not today makes start-up upload the gains since the last
				// upload: 30 - 10 = 20 hearts and 60 - 20 = 40 charity hearts. Both last counts
				// are then set to their totals.
				using( Play play = new Play( "GameInfo_NumHeartsCollected=int:30", "GameInfo_LastNumHeartsCollected=int:10",
					"GameInfo_NumCharityHeartsCollected=int:60", "GameInfo_LastNumCharityHeartsCollected=int:20", "LastUpdateDay=string:yesterday" ) )
				{
					play.Do( "wait 1" );
					Assert.Equal( 30, PlayerPrefs.GetInt( "GameInfo_LastNumHeartsCollected" ) );
					Assert.Equal( 60, PlayerPrefs.GetInt( "GameInfo_LastNumCharityHeartsCollected" ) );
					Assert.Equal( DateTime.Today.ToString(), PlayerPrefs.GetString( "LastUpdateDay" ) );
					// The next upload sends only the new 5 charity hearts and clears the stored
					// achievements.
					PlayerPrefs.SetInt( "GameInfo_NumCharityHeartsCollected", 65 );
					PlayerPrefs.SetString( "GameInfo_AchievementsCollected", "\"Brave-1\"" );
					play.ToMenu();
					Assert.Equal( 65, PlayerPrefs.GetInt( "GameInfo_LastNumCharityHeartsCollected" ) );
					Assert.Equal( "", PlayerPrefs.GetString( "GameInfo_AchievementsCollected" ) );
					play.Do( "tap btnCharity" );
					// The counter reads "updating" until the reply arrives, then shows 40 + 5 =
					// 45.
					Assert.Equal( "updating", Play.Active( "txtCounterHearts" ).GetComponent<SpriteText>().Text );
					play.Do( "wait 0.2" );
					Assert.Equal( "45", Play.Active( "txtCounterHearts" ).GetComponent<SpriteText>().Text );
				}
				// Read after the Play is disposed, the server state holds the same 45.
				Assert.Contains( "\"blue\":45", File.ReadAllText( Path.Combine( server.Data, "state.json" ) ) );
			}
		}

		[Fact]
		public void WebDataReadsWholeNumbersAsLongOrIntAndElseTheDefault()
		{
			JSON reply = JSON.Parse( "{\"hearts\":50,\"fairy\":\"STELLA\",\"niks\":[1,\"a\"],\"strings\":{\"a\":\"b\"}}" );
			// The whole number 50 reads as either long or int.
			Assert.Equal( 50L, WebData.Get<long>( reply, "hearts", 0 ) );
			Assert.Equal( 50, WebData.Get<int>( reply, "hearts", 0 ) );
			Assert.Equal( "STELLA", WebData.Get<string>( reply, "fairy", "" ) );
			Assert.Equal( 2, WebData.Get<System.Collections.Generic.List<object>>( reply, "niks", null ).Count );
			Assert.Equal( "b", WebData.Get<JSON>( reply, "strings", null ).ToIDictionaryStringObject()[ "a" ] );
			// A string value asked for as long falls back to the default 7.
			Assert.Equal( 7L, WebData.Get<long>( reply, "fairy", 7 ) );
			// Top-level arrays and malformed text both parse to null.
			Assert.Null( JSON.Parse( "[1,2]" ) );
			Assert.Null( JSON.Parse( "{oops" ) );
		}
	}
}
