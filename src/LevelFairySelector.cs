/*
 * One fairy entry in the level-select scroll list. Setting ItemIndex casts the index to eFairy,
 * plays the matching portrait frame, and shows the title and a LOCKED or SELECT label. A tap on an
 * unlocked fairy reports it to LevelSelectPanel, and a tap on a locked one logs the attempt and
 * shows a popup message.
 */
using UnityEngine;

public class LevelFairySelector : MonoBehaviour
{
	public UIButton btnItem = null;
	public PackedSprite sprImage = null;
	public PackedSprite sprBar = null;
	public PackedSprite sprLock = null;
	public TextMesh txtTitle = null;
	public TextMesh txtSelect = null;
	
	private int itemIndex = 0;
	
	public int ItemIndex
	{
		set { itemIndex = value; UpdateSelector(); }
	}
	
	private void Start()
	{
		btnItem.SetInputDelegate(OnTouchedDelegate);
	}
	
	private void OnTouchedDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			// The bar plays frame 1 while pressed and returns to frame 0 on release, release-off
			// or tap.
			sprBar.PlayAnim(1);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			sprBar.PlayAnim(0);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sprBar.PlayAnim(0);
			
			eFairy fairy = (eFairy)itemIndex;
			string strKey = fairy.ToString();
			bool bIsLocked = false;
			// Index 0 is never locked; every other fairy needs at least one inventory item keyed
			// by its enum name.
			if (itemIndex != 0){
				bIsLocked =  !InventoryManager.Instance.GotAny(strKey);
			}
			
			if(bIsLocked)
			{
				FlurryWrapper.Log("LOCKED_ITEM_SELECTED", "Item", strKey);
				
				string strMessage = TextManager.GetText("MSG_COUPON_OOPS") + "\n"
					+ TextManager.GetText("MSG_ITEM_LOCKED_GO_TO_SHOP") + "\n" + TextManager.GetText("FAIRY_" + strKey);
				
				PopupManager.instance.ShowMessageOk(null, strMessage);
			}
			else
			{
				LevelSelectPanel.instance.OnFairySelectedEvent(fairy);
			}
			
			// Click feedback runs for locked and unlocked taps alike.
			MainMenuManager.instance.OnButtonClickEvent();
		}
	}
	
	private void UpdateSelector()
	{
		sprImage.PlayAnim(itemIndex);
		
		eFairy fairy = (eFairy)itemIndex;
		string strKey = fairy.ToString();
		txtTitle.text = TextManager.GetText("FAIRY_" + strKey);
		
		bool bIsLocked = false;
		if (itemIndex != 0){
			bIsLocked =  !InventoryManager.Instance.GotAny(strKey);
		}
		
		txtSelect.text = TextManager.GetText((bIsLocked)? "LOCKED" : "SELECT");
		
		// The lock sprite is shown only when the fairy is locked.
		sprLock.gameObject.SetActive(bIsLocked);
	}
}
