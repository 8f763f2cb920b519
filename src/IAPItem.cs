using UnityEngine;

/// <summary>
/// A shop item as the store sells it. GameID is its eShoppingItem* name and inventory id. Spells
/// are paid in hearts (bUseInGameCurrency) and ItemPrice is then their heart cost; Quantity is the
/// hearts a heart pack gives.
/// </summary>
public class IAPItem
{
	public string GameID;
	public string ItemTitle;
	public string ItemDescription;
	public string ItemPrice;
	public int MaxQuantity = 1;
	public bool isConsumable;
	public bool Locked;
	public float Quantity;
	public bool bUseInGameCurrency;
	/// <summary>
	/// Inventory ids a pack grants besides itself.
	/// </summary>
	public string[] Contents = new string[ 0 ];
}
