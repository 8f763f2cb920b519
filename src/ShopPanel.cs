/*
 * Runs the main-menu shop as a state machine. Init shows the heart total and moves to Shop, which
 * lists the four categories; each category state fills the scroll list once on entry. Selecting an
 * item opens a buy popup, OK starts the store purchase and locks input, and the purchase callbacks
 * update hearts, labels and analytics before unlocking input. While currentPopupAction is
 * BUYING_ITEM, selections and the back action are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPanel : EMS_Panel
{
	/// <summary>
	/// Each state is a method run once per frame by Update; it uses bEnteringState to do its
	/// one-off setup.
	/// </summary>
	private delegate void State();
	
	private enum ePopupAction
	{
		BUY_ITEM = 0,
		BUYING_ITEM = 1,
		NUM_ACTIONS = 2,
		NULL = 3,
	}
	
	/* EditorPublicVariables */
	public TextMesh txtHeartCounter;
	public UIScrollList scrollList;
	public GameObject pfbCategoryItem;
	public GameObject pfbShopPack;
	public GameObject pfbShopLevel;
	public GameObject pfbShopFairy;
	public GameObject pfbShopSpell;
	
	/* EditorPrivateVariables */
	
	/* PublicVariables */
	public static ShopPanel instance = null;
	
	/* PrivateVariables */
	
	// State Machine Variables
	private State stateInit;
	private State stateShop;
	private State stateShopFairies;
	private State stateShopLevels;
	private State stateShopPacks;
	private State stateShopSpells;
	
	/// <summary>
	/// ChangeState only records nextState, and Update swaps it into currentState after the current
	/// state has run for that frame.
	/// </summary>
	private State currentState;
	private State nextState;
	
	/// <summary>
	/// bEnteringState is true on a state's first frame. bExitingState is set by ChangeState and
	/// cleared when the swap happens.
	/// </summary>
	private bool bEnteringState;
	private bool bExitingState;
	
	/// <summary>
	/// NULL means the category overview is showing; the list layout and the purchase handling
	/// branch on this value.
	/// </summary>
	private eShoppingCategory currentShopCategory = eShoppingCategory.NULL;
	private ePopupAction currentPopupAction = ePopupAction.NULL;
	private IAPItem currentShopItem;
	/// <summary>
	/// Scroll-list row of the selected entry, used to find the row to update after a purchase.
	/// </summary>
	private int currentItemIndex;

	
	/* Accessors */

	/* Mutators */
	
	/* UnityMessages */
	private void Awake()
	{
        // State Machine
        stateInit = new State(Init);
        stateShop = new State(Shop);
        stateShopFairies = new State(ShopFairies);
        stateShopLevels = new State(ShopLevels);
        stateShopPacks = new State(ShopPacks);
        stateShopSpells = new State(ShopSpells);

        currentState = nextState = stateInit;
        bEnteringState = true;
        bExitingState = false;
	}
	protected override void OnEnable()
	{
		base.OnEnable();
        // A re-enable after the start event has completed restarts the shop from Init.
        if (isStartEventComplete)
        {
            ChangeState(stateInit);
        }
	}
	protected override void Start()
	{
		base.Start();
		// Tiles reach the panel through this static, which is set only once Start has run.
		instance = this;
	}	
	/// <summary>
	/// Runs the current state, then applies any requested change with entering set, so the new
	/// state's setup runs on the next frame. For example, Init requests Shop on its second frame,
	/// and Shop's entry step runs on the third.
	/// </summary>
	protected override void Update()
	{
		this.currentState.Invoke();
		if (bExitingState)
		{
			this.bEnteringState = true;
			this.bExitingState = false;
			this.currentState = this.nextState;
		}
	}
	
	/* PublicMethods */
	public override void OnPopupOkEvent()
	{
		// BUY_ITEM means the OK came from the buy popup. This registers the completion delegate,
		// starts the purchase and locks input until the callback arrives. The early return keeps
		// the action at BUYING_ITEM, while any other OK resets it to NULL.
		switch (currentPopupAction)
		{
			case ePopupAction.BUY_ITEM:
				Debug.Log("DEBUG - OK BUY SHOP ITEM");
					IAPManager.DelegatePurchaseCompleted = this.PurchaseEventComplete;
					IAPManager.instance.PurchaseProduct(currentShopItem.GameID);
					currentPopupAction = ePopupAction.BUYING_ITEM;
					UIManager.instance.LockInput();
				return;
			case ePopupAction.BUYING_ITEM:
			default:
				break;
		}
		currentPopupAction = ePopupAction.NULL;
	}
	public override void OnPopupNoEvent()
	{
		
	}
	public override void OnPopupCancelEvent()
	{
		FlurryWrapper.Log("PRODUCT_BUY_CANCELLED", "Item", currentShopItem.GameID);
		currentPopupAction = ePopupAction.NULL;
	}
	
	public void OnCategorySelectedEvent(eShoppingCategory category)
	{
		if (currentPopupAction == ePopupAction.BUYING_ITEM)
		{
			return;
		}
		// Store availability gates only the real-money categories; spells open even when the store
		// is unavailable.
		bool bIsStoreAvailable = IAPManager.instance.IsStoreAvailable();;
		switch (category)
		{
			case eShoppingCategory.FAIRIES:
				if (bIsStoreAvailable)
				{
					ChangeState(stateShopFairies);
				}
				else
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_NOT_AVAILABLE"));
				}
				break;
			case eShoppingCategory.LEVELS:
				if (bIsStoreAvailable)
				{
					ChangeState(stateShopLevels);
				}
				else
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_NOT_AVAILABLE"));
				}
				break;
			case eShoppingCategory.PACKS:
				if (bIsStoreAvailable)
				{
					ChangeState(stateShopPacks);
				}
				else
				{
					PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_NOT_AVAILABLE"));
				}
				break;
			case eShoppingCategory.SPELLS:
			default:
				ChangeState(stateShopSpells);
				break;
		}
	}
	
	public void OnItemSelectedEvent(int itemIndex, IAPItem item, bool isLocked = false)
	{
		if (currentPopupAction == ePopupAction.BUYING_ITEM)
		{
			return;
		}
		
		// Spells are paid in hearts. The purchase is refused if the inventory reports the maximum
		// already owned, or if the price, parsed as an integer, exceeds the heart total. For
		// example, 10 hearts against a price of 12 gives -2, so it is refused.
		if (currentShopCategory == eShoppingCategory.SPELLS)
		{
			if (InventoryManager.Instance.GotEnough(item.GameID, item.MaxQuantity))
			{
				PopupManager.instance.ShowMessageOk(null, TextManager.GetText("MSG_SHOP_ITEM_MAXIMUM_PURCHASED"));
				return;
			}
			int numHeartsCollected = PlayerPrefs.GetInt("GameInfo_NumHeartsCollected");
			if (numHeartsCollected - System.Convert.ToInt32(item.ItemPrice) < 0)
			{
				PopupManager.instance.ShowMessageOk(null, TextManager.GetText("MSG_SHOP_ITEM_NOT_ENOUGH_HEARTS"));
				return;
			}
		}
		else 
		{
			// Other categories refuse to sell again a non-consumable item that is already owned.
			if (InventoryManager.Instance.GotAny(item.GameID) && !(item.isConsumable))
			{
				PopupManager.instance.ShowMessageOk(null, TextManager.GetText("MSG_SHOP_ITEM_ALREADY_PURCHASED"));
				return;
			}
		}
				
		// The popup's OK and the purchase callback act on the item and row remembered here.
		currentItemIndex = itemIndex;
		currentShopItem = item;
		currentPopupAction = ePopupAction.BUY_ITEM;
		PopupManager.instance.ShowBuyItemPanel(this, currentShopCategory, item.ItemDescription, item.ItemTitle, item.ItemPrice);
	}
	
	/* PrivateMethods */
	private void ChangeState(State newState)
	{
		// The switch happens in Update after the current state's frame, and the new state's entry
		// step runs on the frame after that.
		this.nextState = newState;
		this.bEnteringState = false;
		this.bExitingState = true;
	}
	
	/// <summary>
	/// The back action returns a category list to the overview. From the overview it leaves for the
	/// main menu, and isNextPanelSet stops a second transition from being started.
	/// </summary>
	private void OnMainMenuEvent()
	{
		if (currentPopupAction == ePopupAction.BUYING_ITEM)
		{
			return;
		}
		
		if (currentState == stateShop)
		{
			if (!this.isNextPanelSet)
			{
				MainMenuManager.instance.OnButtonClickEvent();
				this.isNextPanelSet = true;
				this.nextPanel = "MainMenuPanel";
				Invoke("GoToPanel", 0f);
			}
		}
		else
		{
			ChangeState(stateShop);
		}
	}
	
	private void PopulateScrollList(eShoppingCategory category)
	{
		if (null != scrollList && scrollList.Count > 0)
		{
			scrollList.ClearList(true);
		}
		
		UIListItemContainer item = null;
		List<IAPItem> shopItems = null;
		
		shopItems = this.GetShopItems(category);
		ShopItem shopItem = null;
		switch (category)
		{
			// The overview shows four tiles in the order packs, fairies, levels, spells.
			case eShoppingCategory.NULL:	// Shop Categories
				item = (UIListItemContainer) scrollList.CreateItem(pfbCategoryItem);
				ShopCategory shopCategory = item.GetComponent<ShopCategory>();
				shopCategory.SetItem(eShoppingCategory.PACKS);
				
				item = (UIListItemContainer) scrollList.CreateItem(pfbCategoryItem);
				shopCategory = item.GetComponent<ShopCategory>();
				shopCategory.SetItem(eShoppingCategory.FAIRIES);
				
				item = (UIListItemContainer) scrollList.CreateItem(pfbCategoryItem);
				shopCategory = item.GetComponent<ShopCategory>();
				shopCategory.SetItem(eShoppingCategory.LEVELS);
				
				item = (UIListItemContainer) scrollList.CreateItem(pfbCategoryItem);
				shopCategory = item.GetComponent<ShopCategory>();
				shopCategory.SetItem(eShoppingCategory.SPELLS);				
				break;
								
			case eShoppingCategory.SPELLS:	// Spells
				ShopSpell shopSpell = null;
				if (shopItems.Count > 0)
				{
					// Display slot i shows shopItems[spellOrder[i]], so slot 0 shows the item at
					// position 3. The index stored is the slot, which matches the scroll-list row.
					// This needs at least seven items.
					int[] spellOrder = new int[] { 3, 1, 5, 2, 0, 4, 6 };
					for (int i = 0; i < spellOrder.Length; i++)
					{
						item = (UIListItemContainer) scrollList.CreateItem(pfbShopSpell);
						shopSpell = item.GetComponent<ShopSpell>();
						shopSpell.SetItem(i, shopItems[spellOrder[i]], false);
					}
				}
				break;
			case eShoppingCategory.PACKS:	// Packs
				if (shopItems.Count > 0)
				{
					// Packs use the same reordering, so slot 0 shows shopItems[8]. The slot is
					// what the purchase callback later gets as currentItemIndex.
					int[] packOrder = new int[] { 8, 3, 5, 6, 7, 4, 0, 1, 2 };
					for (int i = 0; i < packOrder.Length; i++)
					{
						item = (UIListItemContainer) scrollList.CreateItem(pfbShopPack);
						shopItem = item.GetComponent<ShopItem>();
						shopItem.SetItem(category, i, shopItems[packOrder[i]]);
					}
				}
				break;
			default:	// Fairies and Levels
				// Fairies and levels keep enum order, and each row's index equals its list
				// position.
				GameObject prefabToUse = null;
				switch (category)
				{
					case eShoppingCategory.LEVELS:
						prefabToUse = pfbShopLevel;
						break;
					case eShoppingCategory.FAIRIES:
						prefabToUse = pfbShopFairy;
						break;
				}
				
				if (shopItems.Count > 0)
				{
					for (int i = 0; i < shopItems.Count; i++)
					{
						item = (UIListItemContainer) scrollList.CreateItem(prefabToUse);
						shopItem = item.GetComponent<ShopItem>();
						shopItem.SetItem(category, i, shopItems[i]);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Collects the IAP items named by the enum's members in declaration order, stopping at
	/// NUM_ITEMS. Names the IAP manager does not return are skipped, so the list can be shorter
	/// than the enum and later positions shift down.
	/// </summary>
	private List<IAPItem> GetShopItems<E>()
	{
		List<IAPItem> itemsList = new List<IAPItem>();
		
		foreach (string itemName in System.Enum.GetNames(typeof(E)))
		{
			if (itemName == "NUM_ITEMS")
			{
				break;
			}
			IAPItem itemData = IAPManager.instance.GetIAPItem(itemName);
			if (itemData != null)
			{
				itemsList.Add(itemData);
			}
		}

		return itemsList;
	}
	
	/// <summary>
	/// Any category other than fairies, levels and packs, including NULL, gets the spell list.
	/// </summary>
	private List<IAPItem> GetShopItems(eShoppingCategory category)
	{
		switch (category)
		{
			case eShoppingCategory.FAIRIES:
				return GetShopItems<eShoppingItemFairies>();
			case eShoppingCategory.LEVELS:
				return GetShopItems<eShoppingItemLevels>();
			case eShoppingCategory.PACKS:
				return GetShopItems<eShoppingItemPacks>();
			case eShoppingCategory.SPELLS:
			default:
				return GetShopItems<eShoppingItemSpells>();
		}
	}
	
	private void MarkPurchased(int index)
	{
		// The index is a scroll-list row, so the list for the purchased category must still be
		// showing when this is called.
		UIListItemContainer item = (UIListItemContainer) scrollList.GetItem(index);
		ShopItem shopItem = item.GetComponent<ShopItem>();
		shopItem.ItemPrice = TextManager.GetText("PURCHASED");
	}
	
	// Delegates
	public void PurchaseEventComplete(bool isSuccess, IAPItem purchasedItem, eIAPReturnCode errorCode)
	{
		// Cancellation and lost connection go to PurchaseEventCancelled; any other failure falls
		// through to the failure message.
		if (!isSuccess)
		{
			if (errorCode == eIAPReturnCode.CANCELLED || errorCode == eIAPReturnCode.NO_CONNECTION)
			{
				PurchaseEventCancelled(errorCode);
				return;
			}
		}
		
		bool showPurchSuccessMesg = true;
		if (isSuccess)
		{
			Debug.Log("PurchaseEventComplete ... Success!");
			UIListItemContainer item = null;
			int numHeartsCollected = 0, lastNumHeartsCollected = 0;
			switch (currentShopCategory)
			{
				case eShoppingCategory.SPELLS:
					FlurryWrapper.Log("SPELL_BOUGHT", "Spell", purchasedItem.GameID);
					// Hearts come off both the current and the last totals, and a missing last
					// total counts as 0. For example, 30 and 25 hearts with a 10-heart spell leave
					// 20 and 15.
					numHeartsCollected = PlayerPrefs.GetInt("GameInfo_NumHeartsCollected");
					if (PlayerPrefs.HasKey("GameInfo_LastNumHeartsCollected"))
					{
						lastNumHeartsCollected = PlayerPrefs.GetInt("GameInfo_LastNumHeartsCollected");
					}
					numHeartsCollected -= System.Convert.ToInt32(purchasedItem.ItemPrice);
					lastNumHeartsCollected -= System.Convert.ToInt32(purchasedItem.ItemPrice);
					
					PlayerPrefs.SetInt("GameInfo_NumHeartsCollected", numHeartsCollected);
					PlayerPrefs.SetInt("GameInfo_LastNumHeartsCollected", lastNumHeartsCollected);
					txtHeartCounter.text = numHeartsCollected.ToString();

					item = (UIListItemContainer) scrollList.GetItem(currentItemIndex);
					ShopSpell sSpell = item.GetComponent<ShopSpell>();
					int qty = InventoryManager.Instance.HowMany(purchasedItem.GameID);
					sSpell.SpellCount = qty;
					showPurchSuccessMesg = false;	// Don't use purchase success message for spells...
					break;
				case eShoppingCategory.FAIRIES:
				case eShoppingCategory.LEVELS:
					MarkPurchased(currentItemIndex);
					break;
				case eShoppingCategory.PACKS:
					// Handling depends on the row. Rows 6 to 8 add the item's quantity as hearts,
					// and row 5 is only relabelled. Any other row is relabelled, then rows 0 to 4
					// are relabelled for each named pack the inventory reports as owned.
					switch (currentItemIndex)
					{
						case 0:
						default:
							MarkPurchased(currentItemIndex);
							if (InventoryManager.Instance.GotAny("SUPER_GAMER_PACK"))
							{
								MarkPurchased(0);
							}
							if (InventoryManager.Instance.GotAny("GAMER_PACK1"))
							{
								MarkPurchased(1);
							}
							if (InventoryManager.Instance.GotAny("FAIRY_PACK1"))
							{
								MarkPurchased(2);
							}
							if (InventoryManager.Instance.GotAny("FAIRY_PACK2"))
							{
								MarkPurchased(3);
							}
							if (InventoryManager.Instance.GotAny("SUPER_FAIRY_PACK"))
							{
								MarkPurchased(4);
							}
							break;
						case 5:
							MarkPurchased(currentItemIndex);
							break;
						case 6:
						case 7:
						case 8:
							// For example, 50 hearts and a quantity of 100 store 150; the last
							// total gets the same increase.
							numHeartsCollected = PlayerPrefs.GetInt("GameInfo_NumHeartsCollected");
							numHeartsCollected += (int)purchasedItem.Quantity;
							PlayerPrefs.SetInt("GameInfo_NumHeartsCollected", numHeartsCollected);

							if (PlayerPrefs.HasKey("GameInfo_LastNumHeartsCollected"))
							{
								lastNumHeartsCollected = PlayerPrefs.GetInt("GameInfo_LastNumHeartsCollected");
							}
							lastNumHeartsCollected += (int)purchasedItem.Quantity;
							PlayerPrefs.SetInt("GameInfo_LastNumHeartsCollected", lastNumHeartsCollected);
							
							txtHeartCounter.text = numHeartsCollected.ToString();
							break;
					}
					break;
			}

			// Only purchases not made in game currency count toward the Previous counter, which is
			// logged before it is incremented and saved.
			if (!purchasedItem.bUseInGameCurrency)
			{
                FlurryWrapper.Log("PURCHASE", "Item", purchasedItem.GameID, "Prev", InventoryManager.Instance.HowMany("Previous"));
                InventoryManager.Instance.Add("Previous", 1);
                InventoryManager.Instance.Save();
			}
			if (showPurchSuccessMesg)
			{
				PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_PURCHASE_SUCCESS"));
			}
		}
		else
		{
			Debug.Log("PurchaseEventComplete ... Failure!");
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_PURCHASE_FAILURE"));
		}

		// Every path here ends the buy flow and releases the input lock taken in OnPopupOkEvent.
		UIManager.instance.UnlockInput();
		currentPopupAction = ePopupAction.NULL;
	}
	
	/// <summary>
	/// The two handled codes show a message; any other code only unlocks input and resets the
	/// action.
	/// </summary>
	public void PurchaseEventCancelled(eIAPReturnCode errorCode)
	{
		if (errorCode == eIAPReturnCode.CANCELLED)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_PURCHASE_CANCELLED"));
		}
		else if (errorCode == eIAPReturnCode.NO_CONNECTION)
		{
			PopupManager.instance.ShowMessageOk(this, TextManager.GetText("MSG_SHOP_NOT_AVAILABLE"));
		}

		UIManager.instance.UnlockInput();
		currentPopupAction = ePopupAction.NULL;
	}
		
	// States
	private void Init()
	{
		// The entry step shows 0 unless a positive saved heart total exists.
		if (this.bEnteringState)
		{
			this.bEnteringState = false;
			
			txtHeartCounter.text = "0";
			if (PlayerPrefs.HasKey("GameInfo_NumHeartsCollected"))
			{
				int numHeartsCollected = PlayerPrefs.GetInt("GameInfo_NumHeartsCollected");
				if (numHeartsCollected > 0)
				{
					txtHeartCounter.text = numHeartsCollected.ToString();
				}
			}
		}
		else if (!bExitingState)
		{
			// On the next frame, with no change pending, moves on to the overview.
			ChangeState(stateShop);
		}
		else
		{
			// With a change already pending, Init performs the swap itself, and Update finds
			// nothing left to do. After OnEnable's ChangeState(stateInit), this reruns Init's
			// entry step on the next frame.
			this.bEnteringState = true;
			this.bExitingState = false;
			this.currentState = this.nextState;
		}
	}
	private void Shop()
	{
		if (this.bEnteringState)
		{
			this.bEnteringState = false;
            currentShopCategory = eShoppingCategory.NULL;
            PopulateScrollList(currentShopCategory);
			UIManager.instance.UnlockInput();
        }
	}
	/// <summary>
	/// Category states build their list only on entry and then idle until ChangeState.
	/// </summary>
	private void ShopFairies()
	{
		if (this.bEnteringState)
		{
			this.bEnteringState = false;
            currentShopCategory = eShoppingCategory.FAIRIES;
            PopulateScrollList(currentShopCategory);
        }
    }
    private void ShopLevels()
	{
		if (this.bEnteringState)
		{
			this.bEnteringState = false;
   			currentShopCategory = eShoppingCategory.LEVELS;
   			PopulateScrollList(currentShopCategory);
		}
    }
    private void ShopPacks()
	{
		if (this.bEnteringState)
		{
			this.bEnteringState = false;
   			currentShopCategory = eShoppingCategory.PACKS;
   			PopulateScrollList(currentShopCategory);
		}
    }
    private void ShopSpells()
	{
		if (this.bEnteringState)
		{
			this.bEnteringState = false;
   			currentShopCategory = eShoppingCategory.SPELLS;
   			PopulateScrollList(currentShopCategory);
		}
	}
}
