/*
 * Animates a ring pickup. When a human player enters, the ring swaps to its active meshes,
 * attaches a particle effect to the player and starts a 2-second timer. During the timer Update
 * pulses the ring's scale, then restores the normal meshes.
 */
using UnityEngine;

public class RingTrigger : MonoBehaviour
{
	public GameObject pfbRingParticleFx;

	public GameObject pfbRingNormalGlow;
	public GameObject pfbRingNormalMesh;

	public GameObject pfbRingActiveGlow;
	public GameObject pfbRingActiveMesh;

	/// <summary>
	/// A value above zero means the pop animation is running.
	/// </summary>
	float MeshSwitchTimer;

	void Start()
	{
		SetActiveMesh(0);
		MeshSwitchTimer = 0.0f;
	}

	void SetActiveMesh(int MeshIndex)
	{
		bool bNormalState = MeshIndex == 0;

		pfbRingNormalGlow.SetActive(bNormalState);
		pfbRingNormalMesh.SetActive(bNormalState);
		pfbRingActiveGlow.SetActive(!bNormalState);
		pfbRingActiveMesh.SetActive(!bNormalState);
	}
	
	void Update()
	{
		if (MeshSwitchTimer > 0.0f)
		{
			const float POP_OUT_DURATION = 1.0f;

			float Scale = 1.0f;
	
			if (MeshSwitchTimer > POP_OUT_DURATION)
			{
				// In the first second (timer 2 down to 1) the scale rises from 1.25 and reaches
				// the 2.5 cap at 1.875; t = 1.95 gives 1.75. In the last second it stays capped
				// until 0.125, then falls back toward 1.25.
				Scale = 1.25f + (2.0f - MeshSwitchTimer) * 10.0f;
			}
			else
			{
				Scale = 1.25f + MeshSwitchTimer * 10.0f;
			}
	
			if (Scale > 2.5f)
			{
				Scale = 2.5f;
			}

			transform.localScale = new Vector3(Scale, Scale, Scale);			
	
			MeshSwitchTimer -= Time.deltaTime;
			if (MeshSwitchTimer <= 0.0f)
			{
				// The scale is left at the last computed value, just above 1.25.
				SetActiveMesh(0);
				MeshSwitchTimer = 0.0f;
			}
		}
	}
	
	void OnTriggerEnter(Collider Obj)
	{
		GamePlayer PlayerCmp = Obj.gameObject.GetComponent(typeof(GamePlayer)) as GamePlayer;
		
		// The component's bool conversion doubles as the null check, and AI players are ignored.
		if (PlayerCmp && !PlayerCmp.IsAIControlled())
		{
			PlayerCmp.TriggerHitRing();

			SetActiveMesh(1);
			// Re-entering during the animation restarts it from 2 seconds.
			MeshSwitchTimer = 2.0f;

			Vector3 pos = Obj.gameObject.transform.position;

			GameObject ParticleObject;
			ParticleObject = Instantiate(pfbRingParticleFx, pos, transform.rotation) as GameObject;
			// Parented to the player so the effect follows them.
			ParticleObject.transform.parent = Obj.gameObject.transform;                        
		}
	}
}
