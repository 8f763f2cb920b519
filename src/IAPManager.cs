using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's purchases. Its catalogue holds every shop item. Spells are paid in hearts by the
/// shop itself, so they go into the inventory without asking the store; every other item is
/// bought from the app store and granted only when the store says it was paid. Results come back
/// through the static delegates on a later frame. Lives in the first scene and is kept across
/// scenes.
/// </summary>
public class IAPManager : MonoBehaviour
{
	public enum eIAPPlatform
	{
		IOS,
		ANDROID_GOOGLE
	};

	public delegate void IAPManagerPurchaseEventDelegate( bool isSuccess, IAPItem item, eIAPReturnCode errorCode );
	public delegate void IAPManagerRestoreEventDelegate( bool isSuccess, eIAPReturnCode errorCode );
	public delegate void IAPManagerBillingSupportedDelegate( bool isSupported );

	public static IAPManagerPurchaseEventDelegate DelegatePurchaseCompleted;
	public static IAPManagerRestoreEventDelegate DelegateRestoreCompleted;
	public static IAPManagerBillingSupportedDelegate DelegateBillingSupported;

	public static IAPManager instance;

	private Dictionary<string, IAPItem> catalogue;

	/// <summary>
	/// The store this build sells through: the App Store on iPhone, Google Play elsewhere.
	/// </summary>
	public eIAPPlatform Platform
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer ? eIAPPlatform.IOS : eIAPPlatform.ANDROID_GOOGLE; }
	}

	public eIAPPlatform AndroidPlatform
	{
		get { return Platform; }
	}

	void Awake()
	{
		if( instance != null && instance != this )
		{
			Destroy( gameObject );
			return;
		}
		instance = this;
		DontDestroyOnLoad( gameObject );
		catalogue = new Dictionary<string, IAPItem>();
		int[] spellPrices = { 20, 30, 40, 50, 40, 60, 100 };
		for( int i = 0; i < (int)eShoppingItemSpells.NUM_ITEMS; i++ )
		{
			IAPItem spell = AddItem( ( (eShoppingItemSpells)i ).ToString(), spellPrices[ i ].ToString(), true );
			spell.bUseInGameCurrency = true;
			spell.MaxQuantity = 5;
		}
		for( int i = 0; i < (int)eShoppingItemFairies.NUM_ITEMS; i++ )
		{
			AddItem( ( (eShoppingItemFairies)i ).ToString(), "$0.99", false );
		}
		for( int i = 0; i < (int)eShoppingItemLevels.NUM_ITEMS; i++ )
		{
			AddItem( ( (eShoppingItemLevels)i ).ToString(), "$0.99", false );
		}
		// The last level is not for sale yet: the shop shows it as coming soon.
		catalogue[ eShoppingItemLevels.TRACK_05.ToString() ].Locked = true;
		AddItem( "HEART_PACK1", "$0.99", true ).Quantity = 100;
		AddItem( "HEART_PACK2", "$2.99", true ).Quantity = 500;
		AddItem( "HEART_PACK3", "$4.99", true ).Quantity = 1500;
		AddItem( "GAMER_PACK1", "$1.49", false ).Contents = new string[] { "SHARK_EYE_MOUNTAIN", "STELLA" };
		AddItem( "HEART_DOUBLER", "$1.99", false );
		AddItem( "FAIRY_PACK1", "$1.49", false ).Contents = new string[] { "FLORA", "AISHA" };
		AddItem( "FAIRY_PACK2", "$1.49", false ).Contents = new string[] { "MUSA", "TECNA" };
		AddItem( "SUPER_FAIRY_PACK", "$2.99", false ).Contents = new string[] { "STELLA", "FLORA", "AISHA", "MUSA", "TECNA" };
		AddItem( "SUPER_GAMER_PACK", "$4.99", false ).Contents = new string[] { "SHARK_EYE_MOUNTAIN", "PILLAR_OF_BALANCE", "TRACK_05", "STELLA", "FLORA", "AISHA", "MUSA", "TECNA" };
	}

	void Start()
	{
		if( DelegateBillingSupported != null )
		{
			DelegateBillingSupported( StoreBilling.IsBillingSupported() );
		}
	}

	private IAPItem AddItem( string id, string price, bool consumable )
	{
		IAPItem item = new IAPItem();
		item.GameID = id;
		item.ItemTitle = TextManager.GetText( "SHOP_" + id );
		item.ItemDescription = TextManager.GetText( "SHOP_" + id + "_DESC" );
		item.ItemPrice = price;
		item.isConsumable = consumable;
		catalogue[ id ] = item;
		return item;
	}

	/// <summary>
	/// The catalogue's item of that name, or null.
	/// </summary>
	public IAPItem GetIAPItem( string gameID )
	{
		IAPItem item;
		return catalogue.TryGetValue( gameID, out item ) ? item : null;
	}

	public bool IsStoreAvailable()
	{
		return StoreBilling.IsBillingSupported();
	}

	public InventoryItem GetInventoryItem( string id )
	{
		return InventoryManager.Instance.GetItem( id );
	}

	public void SaveInventory()
	{
		InventoryManager.Instance.Save();
	}

	public void PurchaseProduct( string gameID )
	{
		StartCoroutine( Purchase( GetIAPItem( gameID ) ) );
	}

	public void RestoreCompletedTransactions()
	{
		StartCoroutine( Restore() );
	}

	private IEnumerator Purchase( IAPItem item )
	{
		bool paid = false;
		eIAPReturnCode code = eIAPReturnCode.FAILED;
		if( item != null && item.bUseInGameCurrency )
		{
			yield return null;
			paid = true;
		}
		else if( item != null )
		{
			StoreBilling.Request request = StoreBilling.Purchase( item.GameID );
			while( !request.IsDone )
			{
				yield return null;
			}
			paid = request.Paid;
			code = request.Cancelled ? eIAPReturnCode.CANCELLED : request.NoConnection ? eIAPReturnCode.NO_CONNECTION : eIAPReturnCode.FAILED;
		}
		if( paid )
		{
			Grant( item );
			code = eIAPReturnCode.SUCCESS;
		}
		if( DelegatePurchaseCompleted != null )
		{
			DelegatePurchaseCompleted( paid, item, code );
		}
	}

	/// <summary>
	/// Puts a paid item and what it holds into the inventory; heart packs are counted by the shop.
	/// </summary>
	private void Grant( IAPItem item )
	{
		if( item.Quantity > 0 )
		{
			return;
		}
		InventoryManager.Instance.Add( item.GameID, 1 );
		foreach( string content in item.Contents )
		{
			InventoryManager.Instance.Store( content, 1 );
		}
		InventoryManager.Instance.Save();
	}

	private IEnumerator Restore()
	{
		StoreBilling.Request request = StoreBilling.Restore();
		while( !request.IsDone )
		{
			yield return null;
		}
		if( request.Paid )
		{
			foreach( string id in request.Products )
			{
				Grant( GetIAPItem( id ) );
			}
		}
		if( DelegateRestoreCompleted != null )
		{
			DelegateRestoreCompleted( request.Paid, request.Paid ? eIAPReturnCode.SUCCESS : request.NoConnection ? eIAPReturnCode.NO_CONNECTION : eIAPReturnCode.FAILED );
		}
	}
}
