/*
 * Serializable record that pairs an inventory ID with its current quantity.
 */
using UnityEngine;

[System.Serializable]
public class InventoryItem
{
	public string InventoryID;
	public int CurrentQuantity;
}
