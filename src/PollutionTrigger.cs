/*
 * Implements a barrel hazard. A floating barrel looks for ground on layer 10 at Start and picks a
 * rest height 6.5 to 11 units above it. FixedUpdate snaps the barrel to that height the first time
 * it falls below, then nudges it with vertical forces. OnTriggerStay sorts a player's distance
 * into bands: under 2 destroys the barrel, 2 to 4.5 marks a human as polluted, and beyond that
 * starts the flash. OnTriggerExit clears both. DestroyBarrel spawns effects and disables the
 * object; Reset re-enables it.
 */
using System;
using UnityEngine;

public class PollutionTrigger : MonoBehaviour
{
	public GameObject pfbBarrelPlayerCollisionExplosionParticleFx;
	public GameObject pfbBarrelExplosionParticleFx;
	public GameObject pfbBarrelExplosionSound;

	public GameObject pfbBarrelRenderMeshObject;
	public Color DefaultColour;
	public Color FlashColour;

	bool bFlashBarrel;
	/// <summary>
	/// Never reset, so it keeps accumulating across flash periods.
	/// </summary>
	float FlashTimer;

	public bool bFloatingBarrel = true;

	// Floating
	bool bInBobMode;
	float BobRotation;
	float BobPositionY;

	void Start()
	{
		if (bFloatingBarrel)
		{
			RaycastHit Hit;
        	// The mask 1 << 10 tests only layer 10, up to 100 units below the barrel.
        	if (Physics.Raycast(transform.position, -Vector3.up, out Hit, 100.0f, 1 << 10))
        	{
            	BobPositionY = Hit.point.y;
            }
        	else
        	{
        		Debug.Log( "Not found ground for barrel");
            	// With no ground found, the rest height is measured from world y 0.
            	BobPositionY = 0.0f;
        	}

        	BobPositionY += UnityEngine.Random.Range(6.5f, 11.0f);
       	}

       	bInBobMode = false;
	}

    // Update is called once per frame
    void Update ()
    {
    	if (bFlashBarrel)
    	{
    		FlashTimer += Time.deltaTime;
    		// The timer times 4 is truncated and its parity picks the colour, which swaps every
    		// 0.25 s. For example, 0.3 gives 1 (odd, flash colour) and 0.6 gives 2 (default
    		// colour).
    		if (((int)(FlashTimer * 4.0f) & 1) == 0)
    		{
    			pfbBarrelRenderMeshObject.renderer.material.color = DefaultColour;
    		}
    		else
    		{
    			pfbBarrelRenderMeshObject.renderer.material.color = FlashColour;
    		}
    	}
    	else
    	{
    		pfbBarrelRenderMeshObject.renderer.material.color = DefaultColour;
    	}
    }

    void FixedUpdate()
    {
    		if (!bFloatingBarrel)
    			return;

    	if (!bInBobMode)
    	{
    		Vector3 Position = transform.position;

    		// The first drop below the rest height snaps the barrel up and switches on the
    		// force-based bobbing.
    		if (Position.y < BobPositionY)
    		{
    			bInBobMode = true;
    			Position.y = BobPositionY;
    			transform.position = Position;
    		}
    	}
    	else
    	{
    		Vector3 Position = transform.position;
    		if(Position.y < BobPositionY)
    		{
    			// The force is the rest height minus (y + 1.5). With a rest height of 10, y 5
    			// gives +3.5 and y 9 gives -0.5, so the push is upward only when the barrel is
    			// more than 1.5 below.
    			float diff = (BobPositionY - (Position.y + 1.5f));
				rigidbody.AddForce(new Vector3(0, diff , 0));
    		}
    		
		}
	}

	public void DestroyBarrel(bool bPlayerHit)
	{
		Vector3 pos = transform.position;

		GameObject ParticleObject;

		if (bPlayerHit)
		{
			ParticleObject = Instantiate(pfbBarrelPlayerCollisionExplosionParticleFx, pos, transform.rotation) as GameObject;
		}
		else
		{
			ParticleObject = Instantiate(pfbBarrelExplosionParticleFx, pos, transform.rotation) as GameObject;
		}

		ParticleObject.transform.localScale = new Vector3(2, 2, 2);

		Instantiate(pfbBarrelExplosionSound, pos, transform.rotation);
		
		// NOTE: We can't destroy the barrels whilst they are being initialised
		// so instead we just disable them for now.
		gameObject.SetActive(false);
		
		// Non-floating barrels are only disabled, so Reset can bring them back; floating ones are
		// removed after 1 second.
		if (bFloatingBarrel)
			Destroy(gameObject, 1.0f);
	}
	
	public void Reset()
	{
		gameObject.SetActive(true);
	}

	void OnTriggerStay(Collider Obj)
	{
		GamePlayer PlayerCmp = Obj.gameObject.GetComponent(typeof(GamePlayer)) as GamePlayer;

		if (PlayerCmp == null)
			return;
		
		// Ignores the trigger once the barrel has been disabled by a hit.
		if (!gameObject.activeSelf)
			return;
		
		float PollutionDistance = (Obj.transform.position - transform.position).magnitude;

		// The distance is measured between the two objects' origins, not the collider surfaces.
		if (PollutionDistance < 2.0f)
		{
			if (!PlayerCmp.IsAIControlled())
			{
				DestroyBarrel(true);
				
				// With Sirenix active the human takes no hit, but the barrel is still destroyed.
				if (!PlayerCmp.IsSirenixActive())
				{
					PlayerCmp.TriggerHitBySpell();
				}
				PlayerCmp.SetPollutionActive(false);
			}
			else
			{
				// AI players destroy the barrel with the non-player effect and are not affected
				// themselves.
				DestroyBarrel(false);
			}
		}
		else if (PollutionDistance < 4.5f)
		{
			if (!PlayerCmp.IsAIControlled())
			{
				PlayerCmp.SetPollutionActive(true);
			}
		}
		else
		{
			if (!PlayerCmp.IsAIControlled())
			{
				PlayerCmp.SetPollutionActive(false);
			}
			// Flashing starts for any player beyond 4.5, AI included.
			bFlashBarrel = true;
		}
	}
	
	void OnTriggerExit(Collider Obj)
	{
		GamePlayer PlayerCmp = Obj.gameObject.GetComponent(typeof(GamePlayer)) as GamePlayer;
		
		if (PlayerCmp == null)
			return;

		// Unlike OnTriggerStay, this clears pollution for AI players too.
		PlayerCmp.SetPollutionActive(false);
		bFlashBarrel = false;
	}
}
