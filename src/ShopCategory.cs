/*
 * One category tile in the shop list. SetItem stores the category and picks its logo animation and
 * localised title. The button's touch delegate animates the bar, and on a tap it reports the
 * stored category to ShopPanel and plays the click.
 */
using UnityEngine;

public class ShopCategory : MonoBehaviour
{
	/* EditorPublicVariables */
	public UIButton btnCategory;
	public PackedSprite sprImage;
	public PackedSprite sprBar;
	public TextMesh txtTitle;
	
	/* EditorPrivateVariables */
	
	/* PublicVariables */
	
	/* PrivateVariables */
	private eShoppingCategory shoppingCategory = eShoppingCategory.NULL;
	
	/* Accessors */
	
	/* Mutators */
	
	/* UnityMessages */
	private void Start()
	{
		btnCategory.SetInputDelegate(this.OnTouchedDelegate);
	}
	
	/* PublicMethods */
	public void SetItem(eShoppingCategory category)
	{
		shoppingCategory = category;
		
		// Any category other than fairies, levels and packs, including NULL, shows the spells logo
		// and title.
		switch (shoppingCategory)
		{
			case eShoppingCategory.FAIRIES:
				sprImage.PlayAnim((int)eShopLogoAnims.FAIRIES);
				txtTitle.text = TextManager.GetText("CATEGORY_FAIRIES");
				break;
			case eShoppingCategory.LEVELS:
				sprImage.PlayAnim((int)eShopLogoAnims.LEVELS);
				txtTitle.text = TextManager.GetText("CATEGORY_LEVELS");
				break;
			case eShoppingCategory.PACKS:
				sprImage.PlayAnim((int)eShopLogoAnims.PACKS);
				txtTitle.text = TextManager.GetText("CATEGORY_PACKS");
				break;
			default:
				sprImage.PlayAnim((int)eShopLogoAnims.SPELLS);
				txtTitle.text = TextManager.GetText("CATEGORY_SPELLS");
				break;
		}
	}
	
	/* PrivateMethods */
	private void OnTouchedDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			sprBar.PlayAnim((int)eShopButtonAnims.DOWN);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			sprBar.PlayAnim((int)eShopButtonAnims.UP);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sprBar.PlayAnim((int)eShopButtonAnims.UP);
			// The category passed here is the one stored by SetItem, so SetItem must run before
			// the tile can be tapped.
			ShopPanel.instance.OnCategorySelectedEvent(shoppingCategory);
			MainMenuManager.instance.OnButtonClickEvent();
		}
	}
}
