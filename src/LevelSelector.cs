/*
 * One level entry in the level-select scroll list. Setting ItemIndex adds up the stored stars over
 * the four modes, out of 12, and shows either that count or a lock. Levels 0 and 2 are always
 * open; every other level needs an inventory item named after its eLevelName. A tap on an open
 * level passes it to LevelSelectPanel, and a tap on a locked one logs the attempt and shows a
 * popup message.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
	public UIButton btnItem = null;
	public PackedSprite sprLevelImage = null;
	public PackedSprite sprBar = null;
	public PackedSprite sprLock = null;
	public PackedSprite sprStar = null;
	public TextMesh txtTitle = null;
	public TextMesh txtStarCounter = null;
	public TextMesh txtLocked = null;
	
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
			sprBar.PlayAnim(1);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			sprBar.PlayAnim(0);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sprBar.PlayAnim(0);
			
			eLevelName indexToLevelName = (eLevelName)itemIndex;
			// The level image frame is replayed on every tap, whether the level is locked or not.
			sprLevelImage.PlayAnim(itemIndex);
			switch(itemIndex)
			{
			// These two indices skip the inventory check, matching the unlock rule in
			// UpdateSelector.
			case 0:
			case 2:
				LevelSelectPanel.instance.OnLevelSelectedEvent(indexToLevelName);
				break;
			default:
				if(InventoryManager.Instance.GotAny(indexToLevelName.ToString()))
				{
					LevelSelectPanel.instance.OnLevelSelectedEvent(indexToLevelName);
				}
				else
				{
					FlurryWrapper.Log("LOCKED_ITEM_SELECTED", "Item", indexToLevelName);
					string strMessage = TextManager.GetText("MSG_COUPON_OOPS") + "\n"
						+ TextManager.GetText("MSG_ITEM_LOCKED_GO_TO_SHOP") + "\n" + MainMenuManager.instance.GetLevelName(itemIndex);
					
					PopupManager.instance.ShowMessageOk(null, strMessage);
				}
				break;
			}
			
			MainMenuManager.instance.OnButtonClickEvent();
		}
	}
	
	private void UpdateSelector()
	{
		int starCount = 0;
		string strKey = string.Empty;
		// Example: level 1 with stored counts 3, 2, 0 and 1 shows "6/12", and missing keys count
		// as 0.
		for(int iGameMode = 0; iGameMode < 4; ++iGameMode)
		{
			strKey = string.Format("GameInfo_StarCount_{0}_{1}", itemIndex, iGameMode);
			starCount += PlayerPrefs.GetInt(strKey);
		}
		txtStarCounter.text = starCount.ToString() + "/12";
		txtLocked.text = string.Empty;
		
		eLevelName indexToLevelName = (eLevelName)itemIndex;
		bool bUnlocked = ((itemIndex == 0 || itemIndex == 2) || InventoryManager.Instance.GotAny(indexToLevelName.ToString()));
		sprLevelImage.PlayAnim(itemIndex);
		sprLock.gameObject.SetActive(!bUnlocked);
		sprStar.gameObject.SetActive(bUnlocked);
		// A locked level replaces the star count with the LOCKED text and hides the star sprite.
		if(!bUnlocked)
		{
			txtStarCounter.text = string.Empty;
			txtLocked.text = TextManager.GetText("LOCKED");
			
		}

		txtTitle.text = MainMenuManager.instance.GetLevelName(itemIndex);
		// Titles longer than 36 characters get character size 8 instead of 9.
		if(txtTitle.text.Length > 36)
		{
			txtTitle.characterSize = 8f;
		}
		else
		{
			txtTitle.characterSize = 9f;
		}
	}
}
