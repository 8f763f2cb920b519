/*
 * Makes a collectible heart that bobs up and down around a start point and is collected when a
 * player not under AI control enters its trigger. On collection it notifies the player, spawns a
 * particle effect attached to the collector, fades out over a tenth of a second, then deactivates
 * itself. Update rebuilds the transform position from m_StartPosition every frame, so
 * UpdatePosition and Reset move the heart by changing that shared value rather than the transform
 * alone.
 */
using UnityEngine;

public class HeartTrigger : MonoBehaviour
{
	public GameObject m_pfbHeartParticleFx;
	public bool m_bIsCharityHeart;
	private float m_BuoyancyAngle;
	public float m_MagnetLevel;
	private bool m_bCollectedAnim;
	private float m_CollectedAnimTimer;

	private Vector3 m_OrigPosition = new Vector3(0.0f,0.0f,0.0f);
	private Vector3 m_StartPosition = new Vector3(0.0f,0.0f,0.0f);
	private Vector3 m_CurrentPosition;

	void Start()
	{
		// The placed position is captured only while the stored origin is still the zero default;
		// a heart placed at the world origin keeps zero here, and Reset then leaves it where it
		// is.
		if(m_OrigPosition.magnitude < 0.001f)
		{
			m_OrigPosition = this.transform.position;
		}

		m_StartPosition = m_OrigPosition;
		// A random starting phase keeps neighbouring hearts from bobbing in step.
		m_BuoyancyAngle = Random.Range(0.0f, 3.141f);

		m_MagnetLevel = 0.0f;

		m_bCollectedAnim = false;
		m_CollectedAnimTimer = 0.0f;
	}

	public void Reset()
	{
		if(m_OrigPosition.magnitude > 0.001f)
		{
			this.transform.position = m_OrigPosition;
			m_StartPosition = m_OrigPosition;
		}
	}
	
	void Update()
	{
		m_BuoyancyAngle += Time.deltaTime * 3.2f;
		float Height = 0.23f;

		m_CurrentPosition.x = m_StartPosition.x;
		m_CurrentPosition.z = m_StartPosition.z;
		// Amplitude is 0.23 and the angle advances 3.2 radians per second, so y swings between
		// start.y - 0.23 and start.y + 0.23.
		m_CurrentPosition.y = m_StartPosition.y + Mathf.Sin(m_BuoyancyAngle) * Height;

		this.transform.position = m_CurrentPosition;

		if(m_bCollectedAnim)
		{
			m_CollectedAnimTimer += Time.deltaTime;
			if(m_CollectedAnimTimer > 0.1f)
			{
				this.gameObject.SetActive(false);
				m_bCollectedAnim = false;
				m_CollectedAnimTimer = 0.0f;

				this.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else
			{
				// Alpha falls linearly from 1 to 0 over 0.1 s: at 0.05 s it is 1 - 0.5 = 0.5.
				float colour = 1.0f - (m_CollectedAnimTimer * 10.0f);
				this.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, colour);
			}
		}
	}

	public void UpdatePosition(Vector3 NewPosition)
	{
		// The difference is taken from the current transform position, which includes the bob
		// offset; with the heart 0.1 above its start and NewPosition.y = 5, the new bob centre
		// lands at y = 4.9.
		Vector3 diff = NewPosition - this.transform.position;
		m_StartPosition += diff;
	}

	void OnTriggerEnter(Collider Obj)
	{
		// The flag blocks a second collection while the fade is running.
		if(!m_bCollectedAnim)
		{
			GamePlayer PlayerCmp = Obj.gameObject.GetComponent(typeof(GamePlayer)) as GamePlayer;
			if(PlayerCmp && !PlayerCmp.IsAIControlled())
			{
				HeartCollected(PlayerCmp, Obj.gameObject.transform);
			}
		}
	}

	public void HeartCollected(GamePlayer PlayerCmp, Transform CurTransform)
	{
		if(!m_bCollectedAnim)
		{
			PlayerCmp.TriggerHitHeart(m_bIsCharityHeart);

			Vector3 ParticlePos = CurTransform.position;
			GameObject HeartParticles = GameObject.Instantiate(m_pfbHeartParticleFx, ParticlePos, this.transform.rotation) as GameObject;
			// Parenting the particles to the collector makes them follow it.
			HeartParticles.transform.parent = CurTransform;

			m_bCollectedAnim = true;
			m_CollectedAnimTimer = 0.0f;
		}
	}
}
