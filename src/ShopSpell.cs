/*
 * One spell entry in the shop list. SetItem stores the index, item and lock flag, shows the
 * artwork or a lock, sizes the title and writes the owned/maximum counter. SpellCount rewrites
 * that counter after a purchase and depends on SetItem having set the item first. Taps forward the
 * index, item and lock flag to ShopPanel.
 */
using UnityEngine;

public class ShopSpell : MonoBehaviour
{
	/* EditorPublicVariables */
	public UIButton btnItem;
	public PackedSprite sprImage;
	public PackedSprite sprSelectBar;
	public PackedSprite sprLock;
	public TextMesh txtTitle;
	public TextMesh txtPrice;
	public TextMesh txtSpellCounter;
	
	/* EditorPrivateVariables */

	/* PublicVariables */

	/* PrivateVariables */
	private int itemIndex;
	private IAPItem iapItem;
	private bool isLocked;
	
	/* Accessors */
	public int ItemIndex { get { return itemIndex; } }
	public IAPItem IapItem { get { return iapItem; } }
	public bool IsLocked { get { return isLocked; } }
	
	/* Mutators */
	public int SpellCount { set { txtSpellCounter.text = value.ToString() + "/" + iapItem.MaxQuantity.ToString(); } }
	
	/* UnityMessages */
	private void Start()
	{
		btnItem.SetInputDelegate(this.OnTouchedDelegate);
	}
	
	/* PublicMethods */
	public void SetItem(int index, IAPItem item, bool locked = false)
	{
		itemIndex = index;
		iapItem = item;
		isLocked = locked;
		
		if (isLocked)
		{
			sprImage.gameObject.SetActive(false);
			sprLock.gameObject.SetActive(true);
		}
		else
		{
			// The animation index is the position of the spell enum member whose name matches the
			// game ID.
			for (int i = 0; i < (int)eShoppingItemSpells.NUM_ITEMS; i++)
			{
				if (item.GameID == ((eShoppingItemSpells)i).ToString())
				{
					sprImage.PlayAnim(i);
				}
			}
			sprImage.gameObject.SetActive(true);
			sprLock.gameObject.SetActive(false);
		}
		
		txtTitle.text = iapItem.ItemTitle;
		// Titles longer than 18 characters use character size 7, and others use 9.
		if (iapItem.ItemTitle.Length > 18)
		{
			txtTitle.characterSize = 7f;
		}
		else
		{
			txtTitle.characterSize = 9f;
		}
		
		// For example, 2 owned against a maximum of 5 shows 2/5.
		txtSpellCounter.text = InventoryManager.Instance.HowMany(iapItem.GameID) + "/" + iapItem.MaxQuantity.ToString();
		txtPrice.text = iapItem.ItemPrice;
	}
	
	/* PrivateMethods */
	private void OnTouchedDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			sprSelectBar.PlayAnim((int)eShopButtonAnims.DOWN);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			sprSelectBar.PlayAnim((int)eShopButtonAnims.UP);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sprSelectBar.PlayAnim((int)eShopButtonAnims.UP);
			ShopPanel.instance.OnItemSelectedEvent(itemIndex, iapItem, isLocked);
			MainMenuManager.instance.OnButtonClickEvent();
		}
	}
}
