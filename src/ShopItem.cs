/*
 * One purchasable entry in the shop list for fairies, levels or packs. SetItem stores the row
 * index and IAP item, then lays out either a locked placeholder with its button hidden or the live
 * title, price and buttons. Last, it picks the artwork by matching the game ID against a category
 * enum's names. Taps forward the stored index and item to ShopPanel, which later relabels the
 * entry through ItemPrice.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
	/* EditorPublicVariables */
	public SimpleSprite sprBgLocked;
	public PackedSprite sprImage;
	public UIButton btnItem;
	public PackedSprite sprTitleBar;
	public PackedSprite sprPriceBar;
	public TextMesh txtTitle;
	public TextMesh txtPrice;
	
	/* EditorPrivateVariables */

	/* PublicVariables */

	/* PrivateVariables */
	private int itemIndex;
	private IAPItem iapItem;
	
	/* Accessors */
	public int ItemIndex { get { return itemIndex; } }
	public IAPItem IapItem { get { return iapItem; } }
	
	/* Mutators */
	public string ItemPrice { set { txtPrice.text = value; } }
	
	/* UnityMessages */
	private void Start()
	{
		btnItem.SetInputDelegate(this.OnTouchedDelegate);
	}
	
	/* PublicMethods */
	public void SetItem(eShoppingCategory category, int index, IAPItem item)
	{
		itemIndex = index;
		iapItem = item;

		if (iapItem.Locked)
		{
			sprBgLocked.gameObject.SetActive(true);
			
			// Locked levels show a generic new-level title, and every other category shows the
			// item's own title.
			switch (category)
			{
				case eShoppingCategory.FAIRIES:
				default:
					txtTitle.text = iapItem.ItemTitle;
					break;
				case eShoppingCategory.LEVELS:
					txtTitle.text = TextManager.GetText("MSG_NEW_LEVEL");
					break;
			}
			txtPrice.text = TextManager.GetText("MSG_COMING_SOON");

			btnItem.gameObject.SetActive(false);
			sprTitleBar.gameObject.SetActive(false);
			sprPriceBar.gameObject.SetActive(false);
		}
		else
		{
			sprBgLocked.gameObject.SetActive(false);

			txtTitle.text = iapItem.ItemTitle;
			txtPrice.text = iapItem.ItemPrice;

			// Titles longer than 18 characters drop to character size 7; shorter ones use 9.
			if (iapItem.ItemTitle.Length > 18)
			{
				txtTitle.characterSize = 7f;
			}
			else
			{
				txtTitle.characterSize = 9f;
			}
			
			// A non-consumable item already in the inventory shows the purchased label instead of
			// its price.
			if (InventoryManager.Instance.GotAny(iapItem.GameID) && !(iapItem.isConsumable))
			{
				txtPrice.text = TextManager.GetText("PURCHASED");
			}

			btnItem.gameObject.SetActive(true);			
			sprTitleBar.gameObject.SetActive(true);
			sprPriceBar.gameObject.SetActive(true);
            txtTitle.gameObject.SetActive(true);
            txtPrice.gameObject.SetActive(true);
		}
		
		// The animation index is the position of the enum member whose name equals the game ID.
		// With no match, the image keeps its previous animation. Every category other than fairies
		// and levels uses the pack enum.
		switch (category)
		{
			case eShoppingCategory.FAIRIES:
				for (int i = 0; i < (int)eShoppingItemFairies.NUM_ITEMS; i++)
				{
					if (item.GameID == ((eShoppingItemFairies)i).ToString())
					{
						sprImage.PlayAnim(i);
					}
				}
				break;
			case eShoppingCategory.LEVELS:
				for (int i = 0; i < (int)eShoppingItemLevels.NUM_ITEMS; i++)
				{
					if (item.GameID == ((eShoppingItemLevels)i).ToString())
					{
						sprImage.PlayAnim(i);
					}
				}
				break;
			default:
				for (int i = 0; i < (int)eShoppingItemPacks.NUM_ITEMS; i++)
				{
					if (item.GameID == ((eShoppingItemPacks)i).ToString())
					{
						sprImage.PlayAnim(i);
					}
				}
				break;
		}
	}
	
	/* PrivateMethods */
	private void OnTouchedDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			sprPriceBar.PlayAnim((int)eShopButtonAnims.DOWN);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			sprPriceBar.PlayAnim((int)eShopButtonAnims.UP);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sprPriceBar.PlayAnim((int)eShopButtonAnims.UP);
			ShopPanel.instance.OnItemSelectedEvent(itemIndex, iapItem, false);
			MainMenuManager.instance.OnButtonClickEvent();
		}
	}
}
