using UnityEngine;

/// <summary>
/// Holds no fields or behaviour.
/// </summary>
public class ShopItemArt : MonoBehaviour
{
	/* EditorPublicVariables */

	/* EditorPrivateVariables */
	 
	/* PublicVariables */

	/* PrivateVariables */
	
	/* Accessors */

	/* Mutators */

	/* UnityMessages */
	
	/* PublicMethods */

	/* PrivateMethods */
}
