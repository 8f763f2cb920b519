/*
 * Moves a decorative fish shoal along the race track relative to the human player. Start registers
 * the spawn point on the track spline and randomises height, animation speed and swim direction.
 * SetAheadOfPlayer places the shoal a few spline points ahead of the player, so SetPlayer must be
 * called first. Each FixedUpdate finds a target point 15 units along the spline, steers pitch and
 * yaw toward it, and moves forward, destroying the shoal once it falls out of range of the player.
 */
using System;
using UnityEngine;

public class FishShoal : MonoBehaviour 
{

	private float m_RotationX = 0.0f;  
	private float m_RotationY = 0.0f;
	
	public GameObject m_pfbFishParticleFx = null;
	

	
	private GamePlayer m_HumanPlayer = null;
	
	private TrackObject m_TrackObject = new TrackObject();

	private float m_CurFishHeight = 4.0f;

	private bool m_bForward = true;
	
	void Start ()
	{
		m_TrackObject.X = this.transform.position.x;
		m_TrackObject.Y = this.transform.position.z;
		TrackManager.instance.UpdateCarSplinePos(m_TrackObject);

		m_CurFishHeight = UnityEngine.Random.Range(4.0f, 8.0f);

		foreach(Transform x in transform)  
		{  
			Animation objAnim = (Animation)x.gameObject.GetComponent(typeof(Animation));
			if(objAnim != null)
			{
				foreach( AnimationState objState in objAnim )
				{
					// Speeds in 0.6–0.85 keep the fish of one shoal out of step.
					objState.speed = UnityEngine.Random.Range(0.6f, 0.85f);
				}
			}
		}

	
		//Be it forward or backward...
		if (UnityEngine.Random.Range(0,100) < 50)
		  	m_bForward = true;
		else
		 	m_bForward = false;
	}
	
	public void SetPlayer(GamePlayer HumanPlayer)
	{
		m_HumanPlayer = HumanPlayer;
	}

	public void SetAheadOfPlayer()
	{

		float ElevationY = 0.0f;
		float Slope = 0.0f;

		if ( m_HumanPlayer != null )  
		{
			// The integer Random.Range excludes its upper bound, so the offset is 10, 11 or 12
			// spline points.
			int nForwardDistance = UnityEngine.Random.Range(10, 13);
			
			m_TrackObject.NearestSplinePointIdx = m_HumanPlayer.GetNearestSplinePointIdx() + nForwardDistance;
			m_TrackObject.NearestSplinePointIdx = TrackManager.instance.ModulateSplinePointIdx(0, m_TrackObject.NearestSplinePointIdx);
			m_TrackObject.NearestSplinePointT = 0.0f;
			
			
			Vector2 SplinePosInWorld = TrackManager.instance.GetPointFromDistance(0, m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT,
				0.0f, 
				Slope, ref ElevationY);
			
			// The spawn height is 4 above the track; FixedUpdate then eases the shoal toward
			// m_CurFishHeight.
			this.transform.position = new Vector3(SplinePosInWorld.x, ElevationY + 4.0f, SplinePosInWorld.y);
			
			m_TrackObject.X = this.transform.position.x;
			m_TrackObject.Y = this.transform.position.z;
		
			//Be it forward or backward...
			if (UnityEngine.Random.Range(0,100) < 50)
			  	m_bForward = true;
			else
			 	m_bForward = false;
				
		}
		
	}
	
	
	void FixedUpdate () 
	{

		m_TrackObject.X = this.transform.position.x;
		m_TrackObject.Y = this.transform.position.z;
		
		TrackManager.instance.UpdateCarSplinePos(m_TrackObject);
		
		float ElevationY = 0.0f;
		float Slope = 0.0f;

		//This will destroy the fish if it is too far ahead of or behind the player.
		if ( m_HumanPlayer != null )  
		{
			// With 200 spline points, a player at index 195 and a fish at index 5 gives a distance
			// of -190, below -100, so the fish is kept as being ahead across the wrap.
			int nCarNearestSplinePointIdx = TrackManager.instance.GetNumSplinePoints(m_TrackObject);
			int nDistance = (m_TrackObject.NearestSplinePointIdx - m_HumanPlayer.GetNearestSplinePointIdx());
			
			if (nDistance > 16)
			{
				Destroy(this.gameObject, 0.0f);
			}
			else if (nDistance < -3 && nDistance > -(nCarNearestSplinePointIdx/2) )
			{
				Destroy(this.gameObject, 0.0f);
			}
			
		}
		
	
		Vector2 SplinePosInWorld = TrackManager.instance.GetPointFromDistance(0, m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT,
			(m_bForward) ? 15.0f : -15.0f, 
			Slope, ref ElevationY);
		
		ElevationY += m_CurFishHeight;

		
		// About a 0.5% chance each step to pick a new cruising height between 2.3 and 6.
		if (UnityEngine.Random.Range(0.0f, 100.0f) < 0.5f)
		{
			m_CurFishHeight = UnityEngine.Random.Range(2.3f, 6.0f);
		}

		
			//Pitch
			
			float FishInWorldPosY = this.transform.position.y;
			// A target above the fish lowers m_RotationX, which in Unity's Euler angles tilts its
			// nose upward.
			float DiffY = ElevationY - FishInWorldPosY;
			
			if (DiffY < 0)
				m_RotationX += (15.0f * Time.deltaTime) *  -(DiffY);
			else
				m_RotationX -= (15.0f * Time.deltaTime) *  (DiffY); 
		
		//Damper
		m_RotationX *= 0.95f;
		
		//Heading
		float ShoalRot = this.transform.eulerAngles.y * Mathf.Deg2Rad;
		// Heading and target vectors hold world x and z in their x and y, matching TrackObject.X
		// and Y.
		Vector3 ShoalHeading = new Vector3(Mathf.Sin(ShoalRot), Mathf.Cos(ShoalRot), 0.0f);
		Vector3 NextSplinePointVector = new Vector3(SplinePosInWorld.x - m_TrackObject.X, SplinePosInWorld.y - m_TrackObject.Y, 0.0f);
		NextSplinePointVector.Normalize();
		// With yaw 0, heading is (0,1); a target at (1,0) gives a cross z of -1, so Hdng is -3 and
		// the yaw grows toward 90 degrees.
		float Hdng =  Vector3.Cross(ShoalHeading, NextSplinePointVector).z;
		Hdng *= 3.0f;
		if ( Hdng < 0 )
		{
			m_RotationY += (35.0f * Time.deltaTime) * -Hdng;
		}
		else
		{
			m_RotationY += (35.0f * Time.deltaTime) * (-Hdng);
		}
		
		transform.rotation = Quaternion.Euler(m_RotationX, m_RotationY, 0);
		// Translate works in local space, so the shoal swims 5 units per second along its new
		// facing.
		transform.Translate( Vector3.forward * Time.deltaTime * 5.0f);
	}
}
