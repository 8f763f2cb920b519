/*
 * A GamePlayer entering this trigger has its ceiling overridden to OverrideHeight; leaving
 * switches the override off again.
 */
using UnityEngine;

public class HigherCeilingZone : MonoBehaviour
{
	public float OverrideHeight = 10.5f;

	void OnTriggerEnter(Collider pCollider)
	{
		GamePlayer Script = pCollider.gameObject.GetComponent<GamePlayer>();
		if(Script != null)
		{
			Script.OverrideCeiling(true, OverrideHeight);
		}
	}

	void OnTriggerExit(Collider pCollider)
	{
		GamePlayer Script = pCollider.gameObject.GetComponent<GamePlayer>();
		if(Script != null)
		{
			Script.OverrideCeiling(false, 0.0f);
		}
	}
}
