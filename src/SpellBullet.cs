/*
 * Moves a spell projectile in one of two modes. In straight mode it flies forward at 80 units per
 * second while spinning, and is destroyed after 2.5 s or when a 2-unit ray ahead hits layer 10. In
 * homing mode it locates itself on the track spline each frame, aims 20 units along the track at
 * the target's lateral offset and height, and blends toward an AI target within 25 units. After
 * the homing time it falls back to straight mode. OnTriggerEnter hits a player whose AI flag
 * matches the target flag and credits the source player.
 */
using System;
using UnityEngine;

public class SpellBullet : MonoBehaviour
{
	public GameObject m_pfbBulletParticleFx;
	public GameObject m_pfbExplosionParticleFx;

	/// <summary>
	/// Shared by both modes. For example, after 3 s of homing the switch to straight mode finds
	/// m_Time already above 2.5, so the bullet is destroyed on the next frame.
	/// </summary>
	float m_Time;
	
	bool m_bHoming;
	float m_HomingTime;
	
	bool m_bReverse;
	
	GamePlayer m_SrcPlayerCmp;
	GamePlayer m_DestPlayerCmp;
	
	public float m_ZSpinSpeed = 300.0f;

	float m_ZSpin;
 
	/// <summary>
	/// X and Y hold the world x and z, the track's ground plane.
	/// </summary>
	TrackObject m_TrackObject = new TrackObject();

	/// <summary>
	/// Defaults to targeting AI players when SetHoming is never called.
	/// </summary>
	bool m_bTargetAIPlayer = true;

	void Start()
	{
		m_Time = 0.0f;
		
		GameObject ParticleObject = Instantiate(m_pfbBulletParticleFx, transform.position, transform.rotation) as GameObject;
		// Parented so the trail moves with the bullet.
		ParticleObject.transform.parent = transform; 
		
		m_ZSpin = 0.0f;
		Vector3 Rotation = transform.eulerAngles;
		Rotation.z = m_ZSpin;
		
		transform.localRotation = Quaternion.Euler(Rotation);
	}
	
	/// <summary>
	/// Turns the bullet 180 degrees and makes homing look backwards along the track.
	/// </summary>
	public void SetReverse(bool bReverse)
	{
		m_bReverse = bReverse;

		if (bReverse)
		{
			Vector3 Rotation = transform.eulerAngles;
			Rotation.y += 180.0f;
			transform.localRotation = Quaternion.Euler(Rotation);
		}
	}
		
	GamePlayer FindPlayerWithTag( string tag )
	{
		GameObject PlayerObject = GameObject.FindWithTag( tag );
		GamePlayer Component = null;
		if ( PlayerObject != null )
		{
			Component = PlayerObject.GetComponent( typeof(GamePlayer) ) as GamePlayer;
		}
        return Component;
	}
		
	/// <summary>
	/// Zero or negative seconds leaves the bullet in straight mode, with only the source set.
	/// FindWithTag returns a single object, so only one "Player"-tagged object can be the target.
	/// </summary>
	public void SetHoming(float homingSeconds, bool bTargetAIPlayer)
	{
		m_bHoming = homingSeconds > 0.0f;
		m_HomingTime = homingSeconds;
		m_bTargetAIPlayer = bTargetAIPlayer;
		
		if (m_bHoming)
		{
			m_TrackObject.X = transform.position.x;
			m_TrackObject.Y = transform.position.z;
			// Seeds the spline position before the first homing Update.
			TrackManager.instance.UpdateCarSplinePos(m_TrackObject);
			
			if (bTargetAIPlayer)
			{
				m_SrcPlayerCmp = FindPlayerWithTag("HumanPlayer");
				m_DestPlayerCmp = FindPlayerWithTag("Player");
			}
			else
			{
				m_DestPlayerCmp = FindPlayerWithTag("HumanPlayer");
				m_SrcPlayerCmp = FindPlayerWithTag("Player");
			}
		}
		else
		{
			m_SrcPlayerCmp = FindPlayerWithTag("HumanPlayer");
		}
	}

	void Update()
	{
		const float MASSIVE_DISTANCE = 100000.0f;

		m_ZSpin += m_ZSpinSpeed * Time.deltaTime;
		if (!m_bHoming)
		{
			Vector3 Rotation = transform.eulerAngles;
			Rotation.z = m_ZSpin;
			transform.localRotation = Quaternion.Euler(Rotation);
		
			const float BULLET_SPEED = 80.0f;
			transform.position += transform.forward * BULLET_SPEED * Time.deltaTime;
			m_Time += Time.deltaTime;
			if ( m_Time > 2.5f )
			{
				Destroy( gameObject, 0.0f );
			}
			else
			{
				// raycast
				RaycastHit Hit;
        		if (Physics.Raycast( transform.position, transform.forward, out Hit, 2.0f, 1 << 10))
        		{
            		Instantiate(m_pfbExplosionParticleFx, Hit.point, transform.rotation);
            		Destroy( gameObject, 0.0f );
        		}
			}
		}
		else
		{
			const float STEER_SPEED = 50.0f;
			const float HEIGHT_STEER_SPEED = 90.0f;
			
			const float MAX_TRACK_DIST = 20.0f;
			const float TARGET_TEST_HEIGHT = 4.0f;
			
			m_TrackObject.X = transform.position.x;
			m_TrackObject.Y = transform.position.z;
			TrackManager.instance.UpdateCarSplinePos(m_TrackObject);

			float height = 0.0f;
			
			float fPerpDist = 0.0f;
			if (m_DestPlayerCmp != null)
			{
				fPerpDist = m_DestPlayerCmp.m_AIPerpDist;
			}
			// Looks 20 units ahead along the spline, or behind when reversed, offset sideways by
			// the target's lateral distance.
			Vector2 point = TrackManager.instance.GetPointFromDistance(0, m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT, m_bReverse ? -(MAX_TRACK_DIST) : MAX_TRACK_DIST, fPerpDist, ref height);
			
			float fDistToPlayer = MASSIVE_DISTANCE;
			if (m_DestPlayerCmp != null)
			{
				height += m_DestPlayerCmp.m_AIHeight;
				fDistToPlayer = (transform.position - m_DestPlayerCmp.transform.position).magnitude;
			}
			else
			{
				// With no target, aims 4 units above the track.
				height += TARGET_TEST_HEIGHT;			
			}

			const float PLAYER_SNAP_DIST = 25.0f;
			// The distance stays at 100000 when there is no target, so the second test never runs
			// on null. At 10 units away the blend factor is 1 - 10/25 = 0.6.
			if (fDistToPlayer < PLAYER_SNAP_DIST && m_DestPlayerCmp.IsAIControlled())
			{
				Vector2 target = new Vector2(m_DestPlayerCmp.transform.position.x, m_DestPlayerCmp.transform.position.z);
				point = Vector2.Lerp(point, target, 1.0f - (fDistToPlayer / PLAYER_SNAP_DIST));
				height = Mathf.Lerp(height, m_DestPlayerCmp.transform.position.y, 1.0f - (fDistToPlayer / PLAYER_SNAP_DIST));
				
			}
			
			// The direction is normalised. Vertical speed is 90 against 50 horizontally, so height
			// corrects faster.
			Vector3 BulletVel = new Vector3(point.x - m_TrackObject.X, height - transform.position.y, point.y - m_TrackObject.Y);
			BulletVel.Normalize();
			
			Vector3 BulletPos = transform.position;
			BulletPos.x += BulletVel.x * STEER_SPEED * Time.deltaTime;
			BulletPos.y += BulletVel.y * HEIGHT_STEER_SPEED * Time.deltaTime;
			BulletPos.z += BulletVel.z * STEER_SPEED * Time.deltaTime;
			
			transform.position = BulletPos;
			
			Vector3 Rotation = transform.eulerAngles;
			// Yaw is taken from the x and z of the steering direction.
			float fRotationRadians = Mathf.Atan2(BulletVel.x, BulletVel.z);
			float fRotationDegrees = fRotationRadians * (180.0f / Mathf.PI);
			Rotation.y = fRotationDegrees;
			Rotation.z = m_ZSpin;
			transform.localRotation = Quaternion.Euler(Rotation);

			m_Time += Time.deltaTime;
			if ( m_Time > 10.0f )
			{
				Destroy( gameObject, 0.0f );
			}
			// Past the homing time the bullet switches to straight flight, which applies its own
			// 2.5 s limit to the same timer.
			if ( m_Time > m_HomingTime )
			{
				m_bHoming = false;
			}
		}
	}

	void OnTriggerEnter( Collider Obj )
	{

		GamePlayer PlayerCmp = Obj.gameObject.GetComponent( typeof(GamePlayer) ) as GamePlayer;

		// A hit counts only when the player's AI flag equals m_bTargetAIPlayer, so a bullet aimed
		// at humans passes through AI players.
		bool bCheckAIPlayer = PlayerCmp != null && PlayerCmp.IsAIControlled() == m_bTargetAIPlayer;

		if (bCheckAIPlayer)
		{
			Vector3 pos = Obj.gameObject.transform.position;
			GameObject ParticleObject;
			ParticleObject = Instantiate(m_pfbExplosionParticleFx, pos, transform.rotation) as GameObject;
			ParticleObject.transform.parent = Obj.gameObject.transform;
			
			PlayerCmp.TriggerHitBySpell();

			if ( m_SrcPlayerCmp != null )
			{				
				m_SrcPlayerCmp.TriggerHitOpponentWithSpell();
			}
			
			Destroy( gameObject, 0.0f );
		}
	}
}
