using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the player owns: a quantity for each inventory id (shop item names, "Previous" for the
/// number of real-money purchases). Kept in PlayerPrefs as "Inventory_" + id, so it lasts across
/// starts; IAPManager works on the same items.
/// </summary>
public class InventoryManager : MonoBehaviour
{
	private const string KeyPrefix = "Inventory_";
	private static InventoryManager instance;
	private Dictionary<string, InventoryItem> items = new Dictionary<string, InventoryItem>();

	public static InventoryManager Instance
	{
		get
		{
			if( instance == null )
			{
				GameObject go = new GameObject( "InventoryManager" );
				DontDestroyOnLoad( go );
				instance = go.AddComponent<InventoryManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The item for an id, read from the prefs the first time; changes to it are kept by Save.
	/// </summary>
	public InventoryItem GetItem( string id )
	{
		InventoryItem item;
		if( !items.TryGetValue( id, out item ) )
		{
			item = new InventoryItem();
			item.InventoryID = id;
			item.CurrentQuantity = PlayerPrefs.GetInt( KeyPrefix + id, 0 );
			items[ id ] = item;
		}
		return item;
	}

	public int HowMany( string id )
	{
		return GetItem( id ).CurrentQuantity;
	}

	public bool GotAny( string id )
	{
		return HowMany( id ) >= 1;
	}

	public bool GotEnough( string id, int quantity )
	{
		return HowMany( id ) >= quantity;
	}

	public void Add( string id, int quantity )
	{
		GetItem( id ).CurrentQuantity += quantity;
	}

	/// <summary>
	/// Sets the quantity.
	/// </summary>
	public void Store( string id, int quantity )
	{
		GetItem( id ).CurrentQuantity = quantity;
	}

	/// <summary>
	/// Takes away up to the quantity held.
	/// </summary>
	public void Deduct( string id, int quantity )
	{
		InventoryItem item = GetItem( id );
		item.CurrentQuantity = Mathf.Max( 0, item.CurrentQuantity - quantity );
	}

	public void Save()
	{
		foreach( InventoryItem item in items.Values )
		{
			if( item.CurrentQuantity != 0 || PlayerPrefs.HasKey( KeyPrefix + item.InventoryID ) )
			{
				PlayerPrefs.SetInt( KeyPrefix + item.InventoryID, item.CurrentQuantity );
			}
		}
		PlayerPrefs.Save();
	}
}
