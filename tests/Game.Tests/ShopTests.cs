/*
 * Opens the shop from the main menu through the Play harness and checks category listings,
 * heart-priced spells, store-billed purchases and restores. It also checks how owned items imply
 * one another. Results are read from PlayerPrefs, shop labels, analytics events and the MessageOk
 * popup. Tests that change the static StoreBilling.Reachable or Application.platform reset them in
 * finally blocks, so a failing assertion does not leave them changed for later tests.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		static Play Shop( params string[] prefs )
		{
			// Do returns the Play, so a test gets a Play already showing the shop.
			return new Play( prefs ).ToMenu().Do( "tap btnShop", "wait 0.2" );
		}

		/// <summary>
		/// The popup label may break lines, so breaks become spaces for comparing whole sentences.
		/// </summary>
		static string Message() { return Play.Text( "MessageOk/lblMessage01" ).Replace( "\n", " " ); }

		[Fact]
		public void CategoriesListTheirItemsAndMoneyCategoriesNeedTheStore()
		{
			// With FLORA owned, the second fairy reads Purchased while the first keeps its price.
			using( Play play = Shop( "Inventory_FLORA=int:1" ) )
			{
				Assert.Equal( "Packs", Play.Text( "Category0/txtTitle" ) );
				play.Do( "tap Category1/btnCategory", "wait 0.2" );
				Assert.Equal( "Stella", Play.Text( "ShopFairy0/txtTitle" ) );
				Assert.Equal( "$0.99", Play.Text( "ShopFairy0/txtPrice" ) );
				Assert.Equal( "Purchased", Play.Text( "ShopFairy1/txtPrice" ) );
				play.Do( "tap ShopPanel/btnBack", "wait 0.2", "tap Category2/btnCategory", "wait 0.2" );
				Assert.Equal( "Coming soon", Play.Text( "ShopLevel2/txtPrice" ) );
				play.Do( "tap ShopPanel/btnBack", "wait 0.2", "tap Category3/btnCategory", "wait 0.2" );
				Assert.Equal( "0/5", Play.Text( "Spell0/txtSpellCounter" ) );

				// While the store is unreachable, opening the money-bought Packs category shows
				// the store message instead of the list.
				StoreBilling.Reachable = false;
				try
				{
					play.Do( "tap ShopPanel/btnBack", "wait 0.2", "tap Category0/btnCategory", "wait 0.2" );
					Assert.Equal( "The store is not available.", Message() );
				}
				finally { StoreBilling.Reachable = true; }
			}
		}

		[Fact]
		public void SpellsAreBoughtWithHeartsUpToTheirMaximum()
		{
			// Spell0 costs 50 hearts and is taken from both counts: 120 - 50 = 70 and 100 - 50 =
			// 50. SPEED_BURST starts at the maximum of 5 that the counters show.
			using( Play play = Shop( "GameInfo_NumHeartsCollected=int:120", "GameInfo_LastNumHeartsCollected=int:100", "Inventory_SPEED_BURST=int:5" ) )
			{
				play.Do( "tap Category3/btnCategory", "wait 0.2", "tap Spell0/btnItem", "wait 0.2" );
				// A heart icon in the price dialog marks a heart price rather than a money price.
				Assert.True( Play.Active( "sprHeart" ) != null );
				play.Do( "tap btnOkPrice", "wait 0.2" );
				Assert.Equal( 70, PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
				Assert.Equal( 50, PlayerPrefs.GetInt( "GameInfo_LastNumHeartsCollected" ) );
				Assert.Equal( "70", Play.Text( "ShopPanel/txtHeartCounter" ) );
				Assert.Equal( "1/5", Play.Text( "Spell0/txtSpellCounter" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_ENCHANTED_BOLT" ) );

				// Spell4 is refused as already at its maximum, and Spell6 costs more than the 70
				// hearts left.
				play.Do( "tap Spell4/btnItem", "wait 0.2" );
				Assert.Equal( "You have the most of this spell you can hold.", Message() );
				play.Do( "tap MessageOk/btnOK", "tap Spell6/btnItem", "wait 0.2" );
				Assert.Equal( "You do not have enough hearts.", Message() );
				// A refused purchase leaves the UI unlocked.
				Assert.False( UIManager.IsLocked );
			}
		}

		[Fact]
		public void MoneyPurchasesAreNotGrantedWhileTheStoreAnswersUnpaid()
		{
			using( Play play = Shop( "Inventory_SHARK_EYE_MOUNTAIN=int:1" ) )
			{
				// Cancelling in the buy dialog logs a cancel event for the item.
				play.Do( "tap Category1/btnCategory", "wait 0.2", "tap ShopFairy0/btnItem", "wait 0.2", "tap BuyItem/btnCancel", "wait 0.2" );
				Assert.Contains( "PRODUCT_BUY_CANCELLED Item=STELLA", FlurryAnalytics.Events );
				// Confirming while the store answers unpaid grants nothing: no inventory key is
				// created and the UI unlocks again.
				play.Do( "tap ShopFairy0/btnItem", "wait 0.2", "tap btnOkPrice", "wait 1" );
				Assert.Equal( "The purchase was cancelled.", Message() );
				Assert.False( PlayerPrefs.HasKey( "Inventory_STELLA" ) );
				Assert.False( UIManager.IsLocked );
				// With SHARK_EYE_MOUNTAIN owned, its level entry refuses a second purchase.
				play.Do( "tap MessageOk/btnOK", "tap ShopPanel/btnBack", "wait 0.2", "tap Category2/btnCategory", "wait 0.2", "tap ShopLevel0/btnItem", "wait 0.2" );
				Assert.Equal( "You already own this item.", Message() );
			}
		}

		[Fact]
		public void APaidPackGrantsItsContentsAndAPaidHeartPackItsHearts()
		{
			using( Play play = Shop( "GameInfo_NumHeartsCollected=int:10" ) )
			{
				// From here on, the store answers paid.
				StoreBilling.PayForTest( true );
				// Pack1 grants the pack key and both of its contents.
				play.Do( "tap Category0/btnCategory", "wait 0.2", "tap Pack1/btnItem", "wait 0.2", "tap btnOkPrice", "wait 1" );
				Assert.Equal( "Thank you for your purchase!", Message() );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_GAMER_PACK1" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_STELLA" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_SHARK_EYE_MOUNTAIN" ) );
				Assert.Equal( "Purchased", Play.Text( "Pack1/txtPrice" ) );
				play.Do( "tap MessageOk/btnOK", "tap Pack7/btnItem", "wait 0.2", "tap btnOkPrice", "wait 1" );
				// HEART_PACK2 adds 500 to the seeded 10. The purchase count goes from 1, logged as
				// Prev=1, to 2.
				Assert.Equal( 510, PlayerPrefs.GetInt( "GameInfo_NumHeartsCollected" ) );
				Assert.Equal( 2, PlayerPrefs.GetInt( "Inventory_Previous" ) );
				Assert.Contains( "PURCHASE Item=HEART_PACK2 Prev=1", FlurryAnalytics.Events );
			}
		}

		[Fact]
		public void RestoreOnIPhoneAsksThenShowsTheStoresAnswer()
		{
			using( Play play = new Play() )
			{
				// The restore button and its confirmation are exercised with the platform set to
				// iPhone.
				Application.platform = RuntimePlatform.IPhonePlayer;
				try
				{
					play.ToMenu().Do( "tap btnOptions", "wait 0.2", "tap btnRestorePurchases", "wait 0.2" );
					Assert.Equal( "Restore your previous purchases?", Play.Text( "MessageCancelOk/lblMessage01" ) );
					play.Do( "tap MessageCancelOk/btnOK", "wait 1" );
					Assert.Equal( "Your purchases were restored.", Message() );
					Assert.False( UIManager.IsLocked );
					play.Do( "tap MessageOk/btnOK", "wait 0.2" );
					Assert.NotNull( Play.Active( "Options" ) );
				}
				finally { Application.platform = RuntimePlatform.Android; }
			}
		}

		[Fact]
		public void OwningTheGamerPackUnlocksItsLevelAndFairyAndOwningBothUnlocksThePack()
		{
			// Owning the pack implies both of its contents. Each Play is disposed before the next
			// one starts.
			using( Play play = new Play( "Inventory_GAMER_PACK1=int:1" ).ToMenu() )
			{
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_SHARK_EYE_MOUNTAIN" ) );
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_STELLA" ) );
			}
			// The reverse also holds: owning both contents implies the pack.
			using( Play play = new Play( "Inventory_SHARK_EYE_MOUNTAIN=int:1", "Inventory_STELLA=int:1" ).ToMenu() )
			{
				Assert.Equal( 1, PlayerPrefs.GetInt( "Inventory_GAMER_PACK1" ) );
			}
		}
	}
}
