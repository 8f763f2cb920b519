/*
 * Shows one achievement row. Each setter writes straight into its sprite or text mesh and nothing
 * is stored, so the last value written is what shows.
 */
using UnityEngine;

public class PopupAchievementBar : MonoBehaviour
{
	/* EditorPublicVariables */
	public PackedSprite sprBgLeft;
	public PackedSprite sprBgRight;
	public PackedSprite sprTick;
	public TextMesh txtAchievementTitle;
	public TextMesh txtAchievementDesc;
	
	/* EditorPrivateVariables */

	/* PublicVariables */

	/* PrivateVariables */
	
	/* Accessors */
	
	/* Mutators */
	public Color BackgroundColour
	{ set {
		sprBgLeft.SetColor(value);
		sprBgRight.SetColor(value);
		// The title takes 40% of each colour channel and keeps the alpha, so (1, 0.5, 0, 1) gives
		// (0.4, 0.2, 0, 1).
		this.txtAchievementTitle.color = new Color(value.r * 0.4f, value.g * 0.4f, value.b * 0.4f, value.a);
	} }
	
	public bool TickActivated
	{ set {
		if (value)
		{
			sprTick.PlayAnim((int)ePopupAchievementsAnims.TICK_ON);
		}
		else
		{
			sprTick.PlayAnim((int)ePopupAchievementsAnims.TICK_OFF);
		}
	} }
	
	public string Title
	{ set { txtAchievementTitle.text = value; } }

	public string Description
	{ set { txtAchievementDesc.text = value; } }
	
	/* UnityMessages */

	/* PublicMethods */

	/* PrivateMethods */
}
