/*
 * Shows a shop purchase confirmation popup, showing a heart sprite only for spells, and gives the
 * OK price button a pressed look by swapping a purple bar for a pink one while it is held. A tap
 * restores the purple bar and then runs the base OK handling.
 */
using UnityEngine;
using Alnero;

// This will replace the regular PopupMessagePanel
// For when the player wants to buy an item in the Shop panel
public class PopupBuyShopItem : PopupMessagePanel
{
	public UIButton btnOkPrice;
	public PackedSprite sprHeart;
	public GameObject barPurple;
	public GameObject barPink;
	
	public void OnShowPanelEvent( 
		IPopupPanel target, 
		eShoppingCategory shopCategory, 
		string itemDescription, 
		string itemName,
		string itemPrice)
	{
		if (shopCategory == eShoppingCategory.SPELLS)
			sprHeart.gameObject.SetActive(true);
		else
			sprHeart.gameObject.SetActive(false);
		
		// Passes the same text arguments to the base overload once the heart sprite has been shown
		// or hidden.
		OnShowPanelEvent( target, itemDescription, itemName, itemPrice );
	}
	
	public override void OnEnable()
	{
		// force the animation to relax
		barPurple.SetActive(true);
		barPink.SetActive(false);
	}
	
	 public override void Start()
    {
		btnOkPrice.SetInputDelegate(OnTouchedDelegate);
	}
	
    /// <summary>
    /// The pink bar shows while the button is pressed. Releasing on or off the button restores the
    /// purple bar, and a tap also confirms.
    /// </summary>
    private void OnTouchedDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            barPurple.SetActive(false);
			barPink.SetActive(true);
        }
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			barPurple.SetActive(true);
			barPink.SetActive(false);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			barPurple.SetActive(true);
			barPink.SetActive(false);
			OnOkEvent();
		}
	}
}
