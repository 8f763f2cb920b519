/*
 * Maps up to two touches onto two virtual mouse buttons, each bound to a finger ID until that
 * finger lifts, and adds a frame-rate-independent easing helper; a lazily created singleton holds
 * the shared state.
 */
using UnityEngine;

public class playarea {

	static playarea m_Instance = null;
	
	public static playarea instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new playarea();
				m_Instance.Init();
			}
			
			return m_Instance;
		}
	}
	
	int m_Mouse0FingerID;
	Vector2 m_MousePos0;
	bool m_bMouseDown0;
	
	int m_Mouse1FingerID;
	Vector2 m_MousePos1;
	bool m_bMouseDown1;

	/// <summary>
	/// The value -1 marks a free slot; left at zero, a slot would match a real finger ID.
	/// </summary>
	public void Init()
	{
		m_Mouse0FingerID = -1;
		m_Mouse1FingerID = -1;
		m_bMouseDown0 = m_bMouseDown1 = false;
		m_MousePos0.x = m_MousePos0.y = 0;
		m_MousePos1.x = m_MousePos1.y = 0;
	}

	public bool GetMouseDownStatus()
	{
		return m_bMouseDown0;
	}
	
	public bool GetMouseDown2Status()
	{
		return m_bMouseDown1;
	}
	 
	public Vector2 GetMouseXY()
	{
		return m_MousePos0;
	}
	
	public float GetMouseX()
	{
		return m_MousePos0.x;
	}
	
	public float GetMouseY()
	{
		return m_MousePos0.y;
	}
	
	public Vector2 GetMouseXY2()
	{
		return m_MousePos1;
	}

	public float GetMouseX2()
	{
		return m_MousePos1.x;
	}
	
	public float GetMouseY2()
	{
		return m_MousePos1.y;
	}
	
	/// <summary>
	/// Moves Current 20% of the way to Target for each 0.2 of fDeltaTime*DeltaMult, then a partial
	/// step for the rest; e.g. 0.5, mult 1, 0 toward 10: two steps give 2, then 3.6, and the
	/// leftover adds 10% more, giving 4.24.
	/// </summary>
	public void DeltaTend(/*io*/ref float Current ,
	        			  float Target , 
	        			  float DeltaMult ,
		        		  float fDeltaTime)
	{
		float fBaseDelta = 1.0f/5.0f;
		
		float fFrames = (fDeltaTime*DeltaMult) / fBaseDelta;
		int iFrames = (int)fFrames;
		fFrames -= iFrames;
		fFrames *= fBaseDelta;
	
		for(int i=0;i<iFrames;i++)
		{
			float fDiff = Target - Current;
			Current += fDiff * fBaseDelta;
		}
		
		float fDiffLeft = Target - Current;
		Current += fDiffLeft * fFrames;
	}

	/// <summary>
	/// Unity does not call this, since playarea is not a component. A Began touch fills slot 0,
	/// else slot 1, and extra fingers are ignored; an ending touch records its final position
	/// before its slot is freed.
	/// </summary>
	public void Update () 
	{
		foreach( Touch tch in Input.touches )
		{
			if( tch.fingerId == m_Mouse0FingerID )
			{
				m_MousePos0 = tch.position;

				if( tch.phase == TouchPhase.Ended ||
					tch.phase == TouchPhase.Canceled )
				{
					m_bMouseDown0 = false;
					m_Mouse0FingerID = -1;
				}
			}
			else if( tch.fingerId == m_Mouse1FingerID )
			{
				m_MousePos1 = tch.position;
				
				if( tch.phase == TouchPhase.Ended ||
					tch.phase == TouchPhase.Canceled )
				{
					m_bMouseDown1 = false;
					m_Mouse1FingerID = -1;
				}
			}
			else if( tch.phase == TouchPhase.Began )
			{
				if( m_Mouse0FingerID == -1 )
				{
					m_Mouse0FingerID = tch.fingerId;
					m_bMouseDown0 = true;
					m_MousePos0 = tch.position;
				}
				else if( m_Mouse1FingerID == -1 )
				{
					m_Mouse1FingerID = tch.fingerId;
					m_bMouseDown1 = true;
					m_MousePos1 = tch.position;
				}
			}			
		}
	}
}
