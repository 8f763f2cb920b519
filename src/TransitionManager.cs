/*
 * Drives a full-screen fade sprite through fade-in, fade-out and whiteout transitions, and other
 * scripts reach it through the static instance set in Awake. StartTransition records the type,
 * length and start time and raises TransitionStarted. Each frame, Update then derives the sprite
 * colour from elapsed time over length and goes idle once the time reaches the length. A fade-in
 * goes from opaque m_SolidColour to transparent and then hides the object. A fade-out goes from
 * transparent to opaque and leaves the screen covered. A whiteout ramps white up and back down
 * over the two halves of its length.
 */
using UnityEngine;

/// <summary>
/// Handles fading to and from black
/// </summary>
public class TransitionManager : MonoBehaviour {

	/// <summary>
	/// Awake overwrites this, so with several managers the last one awakened is the one used.
	/// </summary>
	public static TransitionManager instance = null;
	public enum eTransitionType
	{
		TT_FADEIN,
		TT_FADEOUT,
		TT_WHITEOUT,
	}	

	public delegate void TransitionManagerEventHandler();
	public static event TransitionManagerEventHandler TransitionStarted;	
	
	// Variables
	public GameObject m_FadeObject = null;
	public SimpleSprite m_FadeSprite = null;
	public Camera m_GUICamera = null;
	private enum eTransitionState
	{
		TS_IDLE,
		TS_FADEIN,
		TS_FADEOUT,
		TS_WHITEOUT
	}
	private eTransitionState m_State = eTransitionState.TS_IDLE;
	private float m_TransitionLength = 0.0f;
	private float m_CurrentTransitionTime = 0.0f;
	private Color m_CurColour;
	public Color m_SolidColour = Color.black;
	
	// Use this for initialization
	void Awake () {
		instance = this;
		
		m_State = eTransitionState.TS_IDLE;
		// The screen starts fully covered by the solid colour, ready for a fade-in.
		m_CurColour = m_SolidColour;
		
		// Make fade object active
		m_FadeObject.SetActive( true );
		m_FadeSprite.SetColor( m_CurColour );
	}
	
	public void StartTransition( eTransitionType TransitionType, float TransitionLength )
	{
		// Keep track of the transition events
		bool BroadcastTransitionStart = false;
		
		if( TransitionType == eTransitionType.TT_FADEIN )
		{
			m_TransitionLength = TransitionLength;
			m_CurrentTransitionTime = 0.0f;		
			
			m_CurColour = m_SolidColour;
			m_FadeSprite.SetColor( m_CurColour );
			
			m_FadeObject.SetActive( true );
			m_State = eTransitionState.TS_FADEIN;
			BroadcastTransitionStart = true;
		}
		else if( TransitionType == eTransitionType.TT_FADEOUT )
		{
			// A fade-out request during a running fade-out is ignored and does not restart or
			// rebroadcast.
			if( m_State != eTransitionState.TS_FADEOUT )
			{
				if( m_State == eTransitionState.TS_FADEIN )
				{
					// We're interrupting a fade, so we need to adjust the current transition time
					float CurProportion = m_CurrentTransitionTime / m_TransitionLength;
					m_TransitionLength = TransitionLength;
					m_CurrentTransitionTime = (1.0f - CurProportion) * TransitionLength;
				}
				else
				{
					m_TransitionLength = TransitionLength;
					m_CurrentTransitionTime = 0.0f;	
				}
				
				m_CurColour = m_SolidColour;
				// Only the field changes here, and the sprite picks up the new colour on the next
				// Update.
				m_CurColour.a = 0.0f;
				
				m_FadeObject.SetActive( true );
				m_State = eTransitionState.TS_FADEOUT;
				BroadcastTransitionStart = true;
			}
		}
		else if( TransitionType == eTransitionType.TT_WHITEOUT )
		{
			m_TransitionLength = TransitionLength;
			m_CurrentTransitionTime = 0.0f;	
			
			m_CurColour = Color.white;
			m_CurColour.a = 0.0f;
			
			m_FadeObject.SetActive( true );
			m_State = eTransitionState.TS_WHITEOUT;
			BroadcastTransitionStart = true;		
		}
		else
		{
			m_TransitionLength = TransitionLength;
			m_CurrentTransitionTime = 0.0f;
			m_State = eTransitionState.TS_IDLE;			
		}
		
		if( (BroadcastTransitionStart) && ( TransitionStarted != null ) )
		{
			// Broadcast that the transition has started
			TransitionStarted();
		}
	}
	
	public bool IsInTransition()
	{
		if( m_State == eTransitionState.TS_IDLE )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// A whiteout counts as a transition but not as a normal fade.
	/// </summary>
	public bool IsNormalFade()
	{
		if( ( m_State == eTransitionState.TS_FADEIN ) || ( m_State == eTransitionState.TS_FADEOUT ) )
		{
			return true;
		}
		
		return false;
	}
	
	public float GetAlpha()
	{
		// Returns 1 when the sprite is fully transparent and 0 when it is fully opaque.
		return 1.0f - m_FadeSprite.Color.a;
	}
	
	// Update is called once per frame
	void Update () {
		if( m_State == eTransitionState.TS_IDLE )
		{
			return;
		}
		
		float CurProportion = 0.0f;
		switch( m_State )
		{
			case eTransitionState.TS_FADEIN:
				{
					CurProportion = Mathf.Clamp01( m_CurrentTransitionTime / m_TransitionLength );
					m_CurColour = m_SolidColour;
					m_CurColour.a = 1.0f - CurProportion;
					m_FadeSprite.SetColor( m_CurColour );
				}
				break;
			
			case eTransitionState.TS_WHITEOUT:
				{
					// Example with length 1.0: at 0.25 s the alpha is 0.5 and rising, and at 0.75
					// s it is 0.5 and falling.
					if( m_CurrentTransitionTime < ( m_TransitionLength / 2.0f ) )
					{
						CurProportion = Mathf.Clamp01( m_CurrentTransitionTime / ( m_TransitionLength / 2.0f ) );
						m_CurColour = Color.white;
						m_CurColour.a = CurProportion;
						m_FadeSprite.SetColor( m_CurColour );					
					}
					else
					{
						CurProportion = Mathf.Clamp01( ( m_CurrentTransitionTime - ( m_TransitionLength / 2.0f ) ) / ( m_TransitionLength / 2.0f ) );
						m_CurColour = Color.white;
						m_CurColour.a = 1.0f - CurProportion;
						m_FadeSprite.SetColor( m_CurColour );	
					}
				}
				break;
			
			case eTransitionState.TS_FADEOUT:
				{
					CurProportion = Mathf.Clamp01( m_CurrentTransitionTime / m_TransitionLength );
					m_CurColour = m_SolidColour;
					m_CurColour.a = CurProportion;
					m_FadeSprite.SetColor( m_CurColour );
				}
				break;
			
			default:
				break;
		}
		
		
		// Clamp deltaTime so a long frame doesn't skip most of the transition
		float CurDeltaTime = Time.deltaTime;
		if( CurDeltaTime > ( 1.0f / 30.0f ) )
		{
			CurDeltaTime = 1.0f / 30.0f;
		}

		// Always update the transition time.
		m_CurrentTransitionTime += CurDeltaTime;
		// The colour was applied before the time advanced, so each end state below sets or hides
		// the final look itself.
		if( m_CurrentTransitionTime > m_TransitionLength )
		{
			m_CurrentTransitionTime = m_TransitionLength;
			if( m_State == eTransitionState.TS_FADEIN )
			{
				// Finish fading in -- remove our fade block and remain idle
				m_FadeObject.SetActive( false );
				m_State = eTransitionState.TS_IDLE;
			}
			else if( m_State == eTransitionState.TS_FADEOUT )
			{
				// Finish fading out -- remain idle
				m_FadeSprite.SetColor( m_SolidColour );
				m_State = eTransitionState.TS_IDLE;
			}
			else if( m_State == eTransitionState.TS_WHITEOUT )
			{
				m_FadeObject.SetActive( false );
				
				m_State = eTransitionState.TS_IDLE;
			}
		}
	}
}
