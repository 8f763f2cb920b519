using UnityEngine;
using System.Collections;

/**
 * @class GamePlayer
 * 
 * GamePlayer contains all player functionality for the game. (including AI mode)
 * 
 * It provides an interface for game components to Get/Set any status on a player,
 * control input and cause them to respond to events like ring pickups, heart
 * collection, collision with the environment & opponents, etc,
 */
public class GamePlayer : MonoBehaviour 
{
	// -- public  variables -------------------------------------------
	
	///Throttle Multiplier Value
	public float m_Acceleration = 0.29f;
	///Approximate Speed limit of the boat
	public float m_MaxSpeedWithoutBoost = 0.75f;
	///Amount of boost added per ring
	public float m_RingBoostIncrement = 0.05f;
	///Maximum amount of boost achievable.
	public float m_RingBoostMax = 0.25f;
	///Delay between getting hit by Tritannus and regaining control
	public float m_HitRecoveryTime = 3.0f;
	///Speed penalty multiplier whilst inside a pollution cloud.
	public float m_PollutionEffect = 0.5f;
	///Radius around player boat within which hearts are collected
	public float m_CollectionRadius = 1.6f;
	///Amount to multiply hearts by when Sirenix spell is collected.
	public int m_HeartsPerSirenixHeart = 20;
	///Homing time of the direct spell.
	public float m_SpellAccuracy = 0.2f;    // speedburst accuracy
	///Sound to play when player is hit by enemy spell.
	public SoundFXManager.eSoundFX  m_HitSound = SoundFXManager.eSoundFX.FX_BLOOM_HIT;
	
	///Sound to play when player is shown a 'nice' message.
	public SoundFXManager.eSoundFX  m_NiceSound = SoundFXManager.eSoundFX.FX_BLOOM_NICE;
	///Sound to play when the race begins
	public SoundFXManager.eSoundFX  m_StartSound = SoundFXManager.eSoundFX.FX_BLOOM_START;
	// rotation responsiveness
	///Angular speed of the character.  How quickly they can turn the boat.
	public float m_RotationSpeed = 45.0f;
	// Gameobject containing the character's mesh and animations
	///Mesh and animation node of Bloom.
	public GameObject m_RenderModelObject;
	///A reference to the GUICamera.  Used for sprite raycasting.
	private Camera m_GUICamera;
    private Camera m_GameCamera;

	/**
	 * Debug gameobject that marked the ideal spot the AI wanted to go to.
	 * 
	 * Currently unused this version of the game.
	 */
	public GameObject m_DebugObj;
	///FX object which lives a pair of wings that appear behind the boat while the Bloom spell is active.
	public GameObject m_ShieldFXObj ;
    public GameObject m_SirenixFXObj;
    private GameObject m_HeartsParent;
	///FX object containing tail fin FX which appear behind the boat when the speed boost spell is active.
	public GameObject m_BoostFXObj;
	///Touch Controller Sprite reference for player display
	private GameObject m_DPADSprite;
	///Thumbstick Reference
	private GameObject m_DPADStickSprite;
	///Holder object for the right hand buttons, repositioned based on race control-mode options.
	private GameObject m_DPADParent_RightButtons;
	///Holder object for the left hand buttons, repositioned based on race control-mode options.
	private GameObject m_DPADParent_LeftButtons;
	///Barrel Button Reference for touch calculation
	private GameObject m_DPADBarrelButton;
	///Ditto above but for brake
	private GameObject m_BrakeSprite;
	
	///Screen centre of the DPAD
	private Vector2 m_DPADCentre;
	///Screen centre of the brake button
	private Vector2 m_BrakeCentre;
	///Screen centre of the barrel button
	private Vector2 m_BarrelCentre;

	// AI props
	///Should the boat be AI controlled or not.
	private bool m_bAIControlled;
	///Should the boat be locked in place (and angle) or not.
	private bool m_bLocked;
	///Side to side location for AI to attempt to go to on a given path.
	public float m_AIPerpDist;
	///Height to aim for.  (High path or Low path).
	public float m_AIHeight = 4.0f;
	///Raw Accelerometer value at start of race (i.e. how the player is holding the device).
	public float m_AccelerometerCentre = -0.63f;

	///x Axis rotation (pitch), changed by up/down steering.
	public float m_RotationX;
	///y Axis rotation (heading), the primary value changed by the steering controls.
	public float m_RotationY;
	///Renderer Model Tilt Value, Updated to give the impression of 'banking' a corner, not influenced by the rotationX or rotationY values.
	private float m_RenderObjectTilt;
	///Current speed of boat, Speed is increased over time until the max speed is reachd, and decreased immediately when the brake is pressed.
	private float m_Speed;
	///Speed last frame, used in animation processing to trigger animations based on acceleration or deceleration.
	private float m_LastSpeed;
	///Angle that is updated constantly for boat bobbing behaviour.
	private float m_BuoyancyAngle = 1.0f;
	///Roll angle when character is hit by a marine spell.
	private float m_SpinAngle;
	///Amount of FX boost
	private float m_BoostMeter;
	///Magic value multplied by the player speed to get the final movement length applied to the character controller.
	private float m_RealSpeedMultiplier = 0.37f;
	///Speed multiplier used for rubber banding
	private float m_RubberBandingMultiplier = 1.0f;
	///Class that contains information regarding the player's position in the world and progress in a given race.
	private TrackObject m_TrackObject = new TrackObject();
	///Race Mode index used to scale player speed.
	private int m_RaceMode;
	///Height of the ceiling (override the ceiling found in trackObject)
	private float m_CeilingHeight;
	///Should we use the overriden ceiling
	private bool m_OverrideCeiling;
	///How many hearts picked up in this race
	private int m_NumHearts;
	///How many "Charity" hearts picked up in this race.
	private int m_NumCharityHearts;
	///How many polluted barrels destroyed in this race.
	private int m_NumPollutionBarrels;
	///How many rings hit in this race (to set animation and message)
	private int m_NumRingsHit;
	///How long since last ring hit
	private float m_TimeSinceLastRingHit;
	///Number of times hit by the Tritannus spell (the purple/black projectile spell)
	private int m_NumTimesHitBySpell;
	///Is speed boost active.
	private bool m_bSpellSpeedBurstActive = false;
	///Timer for speed boost
	private float m_SpellSpeedBurstTimer = 0.0f;
	///Is magnet mode (auto collect hearts) active.
	private bool m_bSpellHeartMagnetActive = false;
	///Timer for magnet mode
	private float m_SpellHeartMagnetTimer = 0.0f;
	
	/**
	 * Bloom direct spell projectile.
	 */
	public GameObject m_pfbDirectSpell;

	/**
	 * Tritannus direct spell projectile.
	 */
	public GameObject m_pfbDirectSpellAI;
	///Link to the spell sparkle effect which appears as the spell starts.  (Bloom)
	public GameObject m_pfbDirectSpellBloomFX;
	///Link to the spell sparkle/smoke effect which appears as the spell starts. (Tritannus)
	public GameObject m_pfbDirectSpellTritannusFX;
	///Is shield (Wings) spell active.
	private bool m_bSpellShieldActive = false;
	///Timer to make the shield effect fade in/out
	private float m_SpellShieldTimer = 0.0f;
	///Length of time bloom is invincible for.
	private float m_SpellShieldLimit = 6.0f;
	///Tint of the shield effect.
	private Color m_SpellShieldColor = Color.white;
	///Reference to the local instance for shield effect
	private GameObject m_SpellShieldObj = null;
	///Is Sirenix Mode Active.
	private bool m_bSpellSirenixActive = false;
	///Timer to make the Sirenix effect fade in/out
	private float m_SpellSirenixTimer = 0.0f;
	///Reference to the sirenix effect object
	private GameObject m_SpellSirenixObj = null;
	///Character Spin due to hit by spell = true.
	private bool m_bIsCharacterSpinning = false;
	///Timer to count how long Bloom has been spinning.
	private float m_CharacterSpinTimer = 0.0f;
	///Current control mode read from the player preferences
	private int TempControlMode;

	// -- private variables -------------------------------------------

	// -- Touch Controller stuff --
	///Is DPAD being touched.
	private bool bDPADPressed = false;
	///Is Brake being touched.
	private bool bBrakePressed = false;
	///Is Barrel being touched.
	private bool bBarrelPressed = false;
	///0 if Barrel was pressed just now by finger 0 (mouse), 1 if just now by finger 1 (2nd finger)
	private int BarrelPressedTapIndex = -1;
	
	// message queue
	///Visibility Value for above message queue string
	private bool m_bOnScreenMessageAvailable;
	///Message to queue for on screen display
	private string m_OnScreenMessage;

	///Are we in a pollution cloud
	private bool m_bInPollutionCloud;
	///Length of time in pollution cloud
	private float m_TimeInPollutionCloud;

	// system management
	///Furthest distance along the track the character has travelled (used to check for wrong
	///direction).
    private float m_FurthestPointTravelled = -1000.0f;  // for checking wrong way
	///Which animation type is active on Bloom right now.
	private eAnimType m_CurrentAnim;
	///Skip anim update is the current animation is 'locked' until complete.
	private bool m_bAnimLockedUntilComplete;
	///Is the animation type currently blending from one to another.
	private bool m_bAnimBlending;
	///Which animation type is blending with.
	private eAnimType m_BlendingAnim;
	///Current length of the animation blend.
	private float m_BlendTime = 0.0f;
	///How much of the blending animation is still left.
	private float m_BlendTimeRemaining = 0.0f;
	
	// -- accelerometer control  --------------------------------------
	///Are we resetting the play (triggered by shake)
	private bool m_bResetPlayer = false;
	///Timer for how long the reset lasts for.
	private float m_ResetTimer = 0.0f;
	///Constant value applied to the accelerometer every physics tick (the value on how slowly to register changes in the TiltInput value)
	private float m_lowPassFilterFactor = 0.01666666f; // tweakable
	///low-pass filter of the current acceleration tendency
	private Vector3 m_lowPassValue = new Vector3(0.0f, 0.0f, 0.0f);
	///current raw acceleration from the TitInput
	private Vector3 m_acceleration;
	///how much the current acceleration deviates from previous acceleration values
	private Vector3 m_deltaAcceleration;
	
	/**
	 * Test if the character is spinning.
	 * 
	 * This method is used by external code as a hook to check if the character has crashed.
	 * Is true if the timer is greater than 0.8f;  (Which is very early into the hit by spell
	 * phase).
	 * @return Character is counted as having crashed.
	 */
	public bool SurvivalFailed { get { return  ( m_bIsCharacterSpinning && m_CharacterSpinTimer > 0.8f); } }
	
	/**
	 * Get the device roll (side to side rotation).
	 * 
	 * @return the left-to-right device rotation.
	 */
	public float GetRoll() 
	{
		Vector3 acceleration = TiltInput.instance.acceleration;
		// The result is in (-π/2, 3π/2]. The wrap keeps a device held near vertical from jumping
		// between +π and -π, so comparisons against the calibrated centre stay continuous.
		float roll = Mathf.Atan2(-acceleration.y, -acceleration.z);
		if (roll < -0.5f * Mathf.PI) 
		{
			roll += 2 * Mathf.PI;
		}
		return roll;
	}
	
	/**
	 * Recenter the accelerometer tilt value to the way the player currently holds the device.
	 */
	public void SetAccelerometerCentre ()
	{
		float roll = GetRoll();
		m_AccelerometerCentre = roll;
	}
	
	/**
	 * Put the player back onto the track (triggered by shaking the device).
	 */
	public void SetPlayerReset ()
	{
		if (!m_bResetPlayer)
		{
			m_bResetPlayer = true;
			m_ResetTimer = 0.5f;
			
			// reset player state
			float y = 0.0f;
			// Two points 5 units apart along the spline give the direction to face. The boat is
			// placed 4.5 units above the track height, and the floor clamp then eases it back
			// down.
			Vector2 point = TrackManager.instance.GetPointFromDistance(0, m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT, 0.2f, 0.0f, ref y );
			Vector2 pointOnTrack = TrackManager.instance.GetPointFromDistance(0, m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT, 5.2f, 0.0f, ref y );
			y = y + 4.5f;
			
			m_Speed = 0.00f;
			m_LastSpeed = 0.00f;
			
			transform.position = new Vector3( point.x,y, point.y );
			Vector2 pointToFace = (pointOnTrack - point ).normalized;
			
			m_RotationY = Mathf.Atan2(pointToFace.x, pointToFace.y) * Mathf.Rad2Deg;

			// The camera is snapped here. Without the snap it would ease across the whole distance
			// the boat just jumped.
			SmoothFollow smoothFollow = m_GameCamera.GetComponent(typeof(SmoothFollow)) as SmoothFollow;
			smoothFollow.UpdateCamPos(true);
			
		}
	}
	
	/**
	 * Mark the current state as being within a pollution cloud. 
	 * @param bActive Are we within the pollution cloud.
	 */
	public void SetPollutionActive(bool bActive)
	{
		// While Sirenix is active, pollution can never be turned on. It does not clear a cloud
		// entered before Sirenix began.
		m_bInPollutionCloud = bActive && !m_bSpellSirenixActive;
	}
	
	/**
	 * Check if a message is visible
	 * @return is a message currently visible.
	 */
	public bool IsMessageAvailable() { return m_bOnScreenMessageAvailable; }
	
	/**
	 * Remove the message from the internal variable.
	 * 
	 * @return the item previously stored.
	 */
	public string ConsumeMessage() 
	{ 
		m_bOnScreenMessageAvailable = false;
		return m_OnScreenMessage;
	}
	
	/**
	 * Trigger a new message to appear.
	 * @param Message Message text to appear
	 */
	public void TriggerMessage(string Message)
	{
		// Only one message is queued at a time. Later messages are dropped until ConsumeMessage is
		// called, not replaced.
		if (!m_bOnScreenMessageAvailable)
		{
			m_bOnScreenMessageAvailable = true;
			m_OnScreenMessage = Message;
		}
	}
	
	/**
	 * Check if Sirenix Mode is active.
	 * @return Boolean of if Sirenix Mode is active.
	 */
	public bool IsSirenixActive() { return m_bSpellSirenixActive; }
	/**
	 * Check if shield mode is active.
	 * @return Boolean of if The Bloom Shield is active.
	 */
	public bool IsShieldActive () { return m_bSpellShieldActive; }
	
	/**
	 * Trigger for when Bloom's bullets hit Tritannus.
	 */
	public void TriggerHitOpponentWithSpell ()
	{	
		// play hit with spell anim
		StartAnim (GetRandomCelebrationAnim() , true, 0.1f);


	}
	
	/**
	 * Trigger for when Bloom's wins the race.
	 */
	public void TriggerCelebrationAnimation ()
	{	
		// play hit with spell anim
		StartAnim (GetRandomCelebrationAnim(), true, 0.1f);
		
		
	}
	
	/**
	 * Trigger for when Bloom is hit by Tritannus spell.
	 * Starts the spinning of the boat, the damage animation and the hit sounds.
	 */
	public void TriggerHitBySpell ()
	{
		// The shield and an existing spin both block a hit, so a spin cannot be restarted or the
		// counter raised twice by one hit.
		if (!m_bSpellShieldActive && !m_bIsCharacterSpinning)
		{
			m_bIsCharacterSpinning = true;
			m_CharacterSpinTimer = 0.0f;
			m_SpinAngle = 0.0f;
			m_NumTimesHitBySpell++;
			
			StartAnim (eAnimType.AT_DAMAGE, true, 0.1f);
			SoundFXManager.instance.PlaySound(m_HitSound, Vector3.zero);
			
			// sound for hitting spell and/or evil laugh
			if (!m_bAIControlled)
			{
				SoundFXManager.instance.PlaySound(SoundFXManager.eSoundFX.FX_TRIT_LAUGH, Vector3.zero);
				SoundFXManager.instance.PlaySound(SoundFXManager.eSoundFX.FX_TRIT_SPELL_HIT, Vector3.zero);
			}
		}
	}
	
	/**
	 * Trigger on Bloom picking up a ring.  Handles the boost effect, and also the NICE/AWESOME/EPIC
	 * messages.
	 */
	public void TriggerHitRing ()
	{	
		// only player gets boost - and better GUI
		if (!m_bAIControlled)
		{
			// ring boost factor
			m_BoostMeter += m_RingBoostIncrement;
			if (m_BoostMeter > m_RingBoostMax)
				m_BoostMeter = m_RingBoostMax;
			
			// check for NICE messages
			if (m_TimeSinceLastRingHit < 3.1f)
			{
				m_NumRingsHit++;
				m_TimeSinceLastRingHit = 0.0f;
				
				switch (m_NumRingsHit)
				{
				case 2 :TriggerMessage(TextManager.GetText("INGAME_NICE"));
						SoundFXManager.instance.PlaySound(m_NiceSound, Vector3.zero);
						break;
				case 3 :TriggerMessage(TextManager.GetText("INGAME_AWESOME"));
						StartAnim ( GetRandomCelebrationAnim(), true, 0.1f);
						break;
				case 5 :TriggerMessage(TextManager.GetText("INGAME_EPIC"));
						FlurryWrapper.Log("EPIC_MESSAGE");
						StartAnim ( GetRandomCelebrationAnim(), true, 0.1f);
						break;
				}
				
			}
			else
			{
				m_NumRingsHit = 0;
				m_TimeSinceLastRingHit = 0.0f;
			}
			
		}
	}
	
	/**
	 * Trigger on Bloom collecting a heart.  Charity hearts give a bonus.  
	 * 
	 * @param bIsCharityHeart is this a charity heart (awarding a bonus)
	 */
	public void TriggerHitHeart (bool bIsCharityHeart)
	{
		if (bIsCharityHeart)
		{
			m_NumCharityHearts++;
			// A charity heart adds m_HeartsPerSirenixHeart to the normal total and is also counted
			// on its own.
			m_NumHearts += m_HeartsPerSirenixHeart;
			TriggerMessage( "+" + m_HeartsPerSirenixHeart.ToString() );
			
			// show animation
			StartAnim ( GetRandomCelebrationAnim(), true, 0.1f);
		}
		else
		{
			m_NumHearts++;
		}
	}
	
	/**
	 * Get a random celebration animation.
	 * @return One of the 3 celebratory animations.
	 */
	private eAnimType GetRandomCelebrationAnim()
	{
		// Unity's integer Random.Range excludes the upper bound, so this returns 0, 1 or 2. The
		// fallback return is needed only for the compiler.
		switch (Random.Range(0, 3))
		{
		case 0 : return eAnimType.AT_CELEBRATE1;
		case 1 : return eAnimType.AT_CELEBRATE2;
		case 2 : return eAnimType.AT_CELEBRATE3;
		}

		return eAnimType.AT_CELEBRATE1;
	}
	
	/**
	 * Set the AI Controlled flag and let the code handle the rest!
	 * @param bAIControlled  Is the boat AI controlled
	 */
	public void SetAIControlled (bool bAIControlled)
	{
		m_bAIControlled = bAIControlled;
	}

	/**
	 * Set the level of rubber banding on this character.
	 * (Only really applicable to the AI)
	 * 
	 * @param Multiplier the current rubberbanding multiplier
	 */
	public void SetRubberBandingMultiplier(float Multiplier)
	{
		m_RubberBandingMultiplier = Multiplier;
	}
	
	/**
	 * Trigger the character lock/unlock.
	 * @param bLocked should the character be locked or not
	 */
	public void SetLocked (bool bLocked)
	{
		m_bLocked = bLocked;
	}
	
	/**
	 * Get a position along the curve of the track (look along the track to determine a point).
	 * @param LookaheadDistance how far ahead the look point should be
	 * @param PerpDist perpendicular distance to offset by (i.e. to the side of the track)
	 * @param DestHeight height of the lookahead point
	 * @return position of the look point
	 */
	public Vector2 GetLookaheadPoint(float LookaheadDistance, float PerpDist, ref float DestHeight)
	{
		DestHeight = 0.0f;
		Vector2 Position = TrackManager.instance.GetPointFromDistance(0, 
		                                                                m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT,
		                                                                LookaheadDistance, PerpDist, ref DestHeight);
		
		return Position;	
	}
	
	/**
	 * Set the race position of the character.
	 * @param Position the race position.
	 */
	public void SetPosition (int Position)
	{
		m_TrackObject.CurrentPos = Position;
	}

	/**
	 * Get how far perpendicular from the track this player is.
	 * @return perpendicular distance to the spline the player
	 */
	public float GetPerpDistance ()
	{
		return m_TrackObject.PerpDistanceFromSpline;
	}
	
	/**
	 * What index of the selected spline are we nearest to.
	 * @return index no.
	 */
	public int GetNearestSplinePointIdx()
	{
		return m_TrackObject.NearestSplinePointIdx;
	}

	/**
	 * Race position of the character
	 * @return Race position of the character
	 */
	public int GetPosition()
	{
		return m_TrackObject.CurrentPos;
	}

	/**
	 * Is this boat AI Controlled
	 * @return Is the boat AI Controlles
	 */
	public bool IsAIControlled()
	{
		return m_bAIControlled;
	}

	/**
	 * Which lap is the character on (updates per frame), currently this is a float
	 * of what fraction of the current track point we are on + the current lap.
	 * @return Current lap no. plus fraction thereof
	 */
	public float GetCurrentLapFloat()
	{
		return m_TrackObject.CurrentLap_Float;
	}

	/**
	 * 
	 * Which lap is the character on.
	 * @return Current Lap
	 */
	public int GetCurrentLap()
	{
		return m_TrackObject.CurrentLap;
	}

	/**
	 * Get the character's current lap time
	 * @return Current lap time
	 */
	public float GetCurrentLapTime()
	{
		return m_TrackObject.CurrentLapTime;
	}
	
	/**
	 * Get the current speed including boost, speed burst, spin and pollution effects.
	 * This value is intended for display and animation purposes.
	 * @return Internal character velocity
	 */
	public float GetCurrentSpeedWithBoost()
	{
		// This uses the same chain as FixedUpdate but leaves out the race-mode and rubber-band
		// multipliers. The value stays on the unscaled 0..~1 range that the animation thresholds
		// expect.
		float speedWithBoost = m_Speed + m_BoostMeter;
		// Those helpers only read the timers; ticking and expiry happen in UpdateSpells. Calling
		// them here more than once per tick has no side effects.
		float adjustSpeedBurst = UpdateSpellSpeedBurst(speedWithBoost);
		adjustSpeedBurst = UpdateCharacterSpin(adjustSpeedBurst);
		adjustSpeedBurst = UpdatePollutionCloud(adjustSpeedBurst);
		return adjustSpeedBurst;
	}
	
	/**
	 * Get the fastest lap time
	 * @return Fastest Lap time
	 */
	public float GetFastestLapTime()
	{
		return m_TrackObject.FastestLapTime;
	}
	
	/**
	 * Number of hearts haven by character.
	 * @return Number of hearts held.
	 */
	public int GetNumHearts()
	{
		return m_NumHearts;
	}
	
	/**
	 * How many 'charity' hearts have been collected.
	 * @return Number of 'Charity' hearts
	 */
	public int GetNumCharityHearts()
	{
		return m_NumCharityHearts;
	}
	
	/**
	 * Number of polluted barrels destroyed.
	 * @return As heading says, number fo barrels destroyed.
	 */
	public int GetNumPollutionBarrels()
	{
		return m_NumPollutionBarrels;
	}
	
	/**
	 * How many times hit by an enemy spell
	 * @return the number of times this boat has been hit by the enemy spell
	 */
	public int GetNumTimesHitBySpell()
	{
		return m_NumTimesHitBySpell;
	}
	
	/**
	 * MonoBehaviour use function. Obtains links to some gameobjects, also performs first run of 
	 * track spline calculations.
	 */
	void Start () 
	{

		// initial low-pass and motion values
		m_lowPassValue = TiltInput.instance.acceleration;

		
		// speed scale
		m_RaceMode = PlayerPrefs.GetInt("GameInfo_RaceMode", 0);
		// The array is indexed by the saved race mode. Any value other than 0..2 throws here.
		float[] Multis = new float[3] { 0.315f, 0.37f, 0.500f };
		m_RealSpeedMultiplier = Multis[m_RaceMode];
		
		m_GUICamera = GameObject.Find("pfbGUICamera").GetComponent(typeof(Camera)) as Camera;
        m_GameCamera = GameObject.Find("GameCamera").GetComponent(typeof(Camera)) as Camera;

		// AI config
		m_AIPerpDist = Random.Range(-2.0f, 2.0f);
		m_AIHeight = 4.0f;
		
		// init position on track
		m_TrackObject.X = transform.position.x;
		m_TrackObject.Y = transform.position.z;		
		TrackManager.instance.UpdateCarSplinePos(m_TrackObject);
		
		TempControlMode = PlayerPrefs.GetInt("ControlMode");
		
		GameObject ParentGameObject = GameObject.Find("Thumbstick");
		
		m_DPADSprite = ParentGameObject.transform.FindChild("Rim").gameObject;
		m_DPADStickSprite = ParentGameObject.transform.FindChild("Rim/Stick").gameObject;
		
		m_DPADBarrelButton = GameObject.Find("dpad_btnBarrel");
		m_DPADParent_RightButtons = GameObject.Find("AccelBrake");
		m_DPADParent_LeftButtons = GameObject.Find("LeftPanel");
		
		m_BrakeSprite = GameObject.Find("dpad_btnBrake");
		
	
		// Only the pad is guarded. The brake and barrel objects must exist or the lines below
		// throw.
		if (m_DPADSprite)
		{
			m_DPADCentre.x = m_DPADSprite.transform.position.x;
			m_DPADCentre.y = m_DPADSprite.transform.position.y;		
		}

		m_BrakeCentre.x = m_BrakeSprite.transform.position.x;
		m_BrakeCentre.y = m_BrakeSprite.transform.position.y;	
		
		m_BarrelCentre.x = m_DPADBarrelButton.transform.position.x;
		m_BarrelCentre.y = m_DPADBarrelButton.transform.position.y;
		m_HeartsParent = GameObject.Find("Hearts");

		UpdateControlMode();
		
		// start idle
		StartAnim(eAnimType.AT_IDLE, false, 0.0f);
		
		// Turn off collision with all Camera_Collision tagged objects:
		GameObject[] CameraCollisionObjects = GameObject.FindGameObjectsWithTag("CameraCollision");
		// The boat's own collider is skipped, and it is never told to ignore itself.
		foreach (GameObject CamRay in CameraCollisionObjects) {
			if ( CamRay.GetComponent("Collider") && CamRay != gameObject )
				Physics.IgnoreCollision(collider, CamRay.collider);
		}
		
	}

	/**
	 * Update the touch controls' positions and visibility based on the current control mode.
	 */
	public void UpdateControlMode()
	{
		TempControlMode = PlayerPrefs.GetInt("ControlMode");
		
		if (TempControlMode == 0)
		{
			// show the touch dpad
			if (m_DPADSprite)	m_DPADSprite.SetActive(true);
			
			// New DPAD Barrel Position:
			m_DPADBarrelButton.transform.parent = m_DPADParent_RightButtons.transform;
			m_DPADBarrelButton.transform.localPosition = new Vector3(-73, 70, 3);
			
			m_BrakeSprite.transform.localPosition = new Vector3(-210.0f, 70.0f, 3);
		}
		else
		{
			if (m_DPADSprite)	m_DPADSprite.SetActive(false);
			// New DPAD Barrel Position:
			m_DPADBarrelButton.transform.parent = m_DPADParent_LeftButtons.transform;
			m_DPADBarrelButton.transform.localPosition = new Vector3(73, 70, 3);
			
			m_BrakeSprite.transform.localPosition = new Vector3(-73.0f, 70.0f, 3);
		}
		
		// These centres are re-read after reparenting because the hit tests work on world
		// positions, and those change when the buttons move.
		m_BarrelCentre.x = m_DPADBarrelButton.transform.position.x;
		m_BarrelCentre.y = m_DPADBarrelButton.transform.position.y;	
		
		m_BrakeCentre.x = m_BrakeSprite.transform.position.x;
		m_BrakeCentre.y = m_BrakeSprite.transform.position.y;	
		
	}
	
	/**
	 * Monobehaviour use function, called at the fixed physics timestep.
	 */
	void FixedUpdate () 
	{
		
		// decay reset timer
		if (m_bResetPlayer)
		{
			m_ResetTimer -= Time.deltaTime;
			if (m_ResetTimer < 0.0f)
			{
				m_ResetTimer = 0.0f;
				m_bResetPlayer = false;
			}
		}
		
		// decay boost
		m_BoostMeter -= Time.deltaTime / 58.0f;
		if (m_BoostMeter < 0.0f)
			m_BoostMeter = 0.0f;
	
		// increase since last ring timer
		m_TimeSinceLastRingHit += Time.deltaTime;
		
		// update pollution timer
		if (m_bInPollutionCloud)
		{
			m_TimeInPollutionCloud += Time.deltaTime;
		}
		else
		{
			m_TimeInPollutionCloud -= Time.deltaTime;
		}
		m_TimeInPollutionCloud = Mathf.Clamp(m_TimeInPollutionCloud, 0.0f, 1.0f);
		
		CharacterController controller = gameObject.GetComponent(typeof(CharacterController)) as CharacterController;
		
		m_TrackObject.X = transform.position.x;
		m_TrackObject.Y = transform.position.z;
		int LastSplinePointIdx = m_TrackObject.NearestSplinePointIdx;
		float LastSplinePointT = m_TrackObject.NearestSplinePointT;
		TrackManager.instance.UpdateCarSplinePos(m_TrackObject);
		if (m_TrackObject.bLapTimeStarted)
		{
			m_TrackObject.CurrentLapTime += Time.deltaTime;
		}
		
		// handle control
		if (!m_bLocked)
		{
			if (m_bAIControlled)
				UpdateAIControl();
			else
				UpdateHumanControl();
		}
		
		// update position etc
		if (Time.timeScale > 0.0f)
		{
			// Pitch and banking ease back toward level every tick, so they stay bounded even while
			// input is held.
			m_RotationX *= 0.965f;
			
			// update render tile
			m_RenderObjectTilt *= 0.96f;
		
			// update buoyancy
			m_BuoyancyAngle += Time.deltaTime * 3.2f;   
			//Rotation and Buoyancy movement of Visual Boat.
			Vector3 localPosition = m_RenderModelObject.transform.localPosition;
			// The bobbing fades as speed rises and stops completely at speed 1.
			float BuoyancyMultiplier = 0.13f * (1.0f - m_Speed);
			localPosition.y = -0.15f + Mathf.Sin(m_BuoyancyAngle) * BuoyancyMultiplier;		
			m_RenderModelObject.transform.localPosition = localPosition;
			m_RenderModelObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			transform.rotation = Quaternion.Euler(m_RotationX, m_RotationY, m_RenderObjectTilt * 1.5f);
		
			//Movement of Physical Boat.
			if (m_Speed > m_MaxSpeedWithoutBoost )	
				m_Speed = m_MaxSpeedWithoutBoost ;
			
			// The order of modifiers matters only for readability because they all multiply. The
			// boost meter, however, is added before the race-mode and rubber-band scaling, so ring
			// boost is scaled with them.
			float CalculatedSpeed = (m_Speed + m_BoostMeter) * m_RealSpeedMultiplier * m_RubberBandingMultiplier;
			CalculatedSpeed = UpdateSpellSpeedBurst(CalculatedSpeed);
			CalculatedSpeed = UpdateCharacterSpin(CalculatedSpeed);
			CalculatedSpeed = UpdatePollutionCloud(CalculatedSpeed);
		
			CollisionFlags collisionFlags =  controller.Move(transform.TransformDirection(new Vector3(0.0f, 0, CalculatedSpeed)));
			
			if (collisionFlags != CollisionFlags.None)	
			{
				float heightDifference = transform.position.y - m_TrackObject.CurrentHeight;
				// Touching something close to the floor while not pitched up much counts as
				// scraping the seabed. It costs only 0.3% of speed per tick, against 4% for
				// hitting an obstacle.
				if (heightDifference < 1.1f && m_RotationX < 0.9f)
				{
					// scrape along the seabed
					m_Speed *= 0.997f;
				}
				else
				{
					if (collisionFlags != CollisionFlags.Above)
					{
						// hit a ring or some rubbish
						m_Speed *= 0.96f;	
					}
					else
					{
						// scrape along the ceiling
						m_Speed *= 0.997f;
					}
				}
			}
				
			// clamp ceiling and floor
			float LocalHeight = (m_OverrideCeiling) ? m_CeilingHeight : m_TrackObject.CurrentCeiling ;
			if (transform.position.y > LocalHeight)
			{
				Vector3 pos = transform.position;
				DeltaTend(ref pos.y, LocalHeight, 3.2f, Time.deltaTime);	
				transform.position = pos;			
			}				
			
	
			// The boat is kept at least 1.65 units above the track floor, and rises back faster
			// (rate 10.2) than it is pushed down from the ceiling (rate 3.2).
			if (transform.position.y < m_TrackObject.CurrentHeight + 1.65f)
			{
				Vector3 pos = transform.position;
				DeltaTend(ref pos.y, m_TrackObject.CurrentHeight + 1.65f, 10.2f, Time.deltaTime);	
			
				transform.position = pos;			
			}			
				
			// update ai
			if (Random.Range(0.0f, 100.0f) < 1.5f)
			{	
				m_AIPerpDist = Random.Range(-3.4f, 3.4f);
			}
			if (Random.Range(0.0f, 100.0f) < 1.5f)
			{	
				m_AIHeight = Random.Range(2.9f, 6.0f);
			}
		}
		else
		{
			TempControlMode = PlayerPrefs.GetInt("ControlMode");
		}
		// lap calculation
		UpdateLap(LastSplinePointIdx, LastSplinePointT);
		
		// update any spell timers, stuff, expiring stuff
		UpdateSpells();
		
		// animation
		UpdateAnimation();
	}
	
	/**
	 * Provide a ceiling override for the player.
	 * 
	 * Useful for getting the boat to behave under the high bridge.
	 * @param active is the ceiling height to be overridden
	 * @height height of the new ceiling
	 */
	public void OverrideCeiling(bool active, float height = 0.0f)
	{
		Debug.Log ( (active ? "Entering" : "Leaving") + " high ceiling area" );
			
		m_OverrideCeiling = active;
		m_CeilingHeight = height;
	}

	/**
	 * Monobehaviour use function.  Re-reads the control mode while the game is paused.
	 */
	void Update()
	{
		if (Time.timeScale == 0.0f)
		{
			TempControlMode = PlayerPrefs.GetInt("ControlMode");
		}
	}
	
	/**
	 * Handle the character spinning when they're hit by an enemy spell.
	 * Affects movement speed.
	 * @param InputSpeed The current player boat speed
	 * @return InputSpeed revised speed
	 */
    private float UpdateCharacterSpin(float InputSpeed)
    {
		if (m_bIsCharacterSpinning)
		{
			// The speed drops to zero at the hit and rises linearly with the spin timer. It
			// reaches full speed at 3 s, which matches the default m_HitRecoveryTime of 3.0. With
			// a longer recovery time the multiplier would go above 1 before the spin ends.
			InputSpeed *= (m_CharacterSpinTimer / 3.0f);
			
			return InputSpeed;
		}
		
		return InputSpeed;
	}
	
	/**
	 * Revise the player speed if they're in a polluted area.
	 * @param InputSpeed current player speed
	 * @return InputSpeed revised speed
	 */
	private float UpdatePollutionCloud(float InputSpeed)
	{
		float Amount = m_TimeInPollutionCloud * m_PollutionEffect;
		// m_TimeInPollutionCloud is clamped to 0..1, so the slowdown fades in and out over one
		// second. With the default effect of 0.5, a boat fully inside the cloud moves at half
		// speed.
		return InputSpeed * (1.0f - Amount);
	}
	
	/**
	 * Update internal lap state, complete a lap, update the best lap time etc.
	 * @param LastSplinePointIdx Nearest piont along the previous track spline
	 * @param LastSplinePointT Length along this spline point
	 */
	private void UpdateLap(int LastSplinePointIdx, float LastSplinePointT)
	{
		// detect lap increments / decrements
		
		int NumSplinePoints = TrackManager.instance.GetNumSplinePoints(m_TrackObject);
		int CurrentIdx = m_TrackObject.NearestSplinePointIdx;
		// going backwards
		if ( LastSplinePointIdx >= 0 && LastSplinePointIdx <= 3 && CurrentIdx >= (NumSplinePoints - 3) )
		{
			m_TrackObject.CurrentLap--;
			m_TrackObject.CurrentLapTime = 0.00f;
			m_TrackObject.bLapTimeStarted = false;
		}
		// going forwards
		else if (CurrentIdx >= 0 && CurrentIdx <= 3 && LastSplinePointIdx >= (NumSplinePoints - 3)  )
		{
			m_TrackObject.CurrentLap++;
			if (!m_bAIControlled)
				SoundFXManager.instance.PlaySound(SoundFXManager.eSoundFX.FX_NEWLAP, new Vector3(0.0f, 0.0f, 0.0f));
			if (m_TrackObject.bLapTimeStarted)
			{		
				// This is the completed lap's time, corrected below by the part of the last tick
				// that was spent after the finish line. Only this corrected value feeds
				// FastestLapTime.
				float timingHackLaggySwitch = m_TrackObject.CurrentLapTime;
				
				// lap timing is slightly off unless we account for the sub-frame crossing point
				if (LastSplinePointT >= 0.0f && m_TrackObject.NearestSplinePointT >= 0.0f && LastSplinePointT <= 1.0f && m_TrackObject.NearestSplinePointT <= 1.0f)
				{
					// see how far along the arc we are
					float NewLerpAmount = m_TrackObject.NearestSplinePointT + (1.0f - LastSplinePointT);
					if (NewLerpAmount > 0.0f)
					{
						// see how much of the last frame belongs to the new lap
						float RealLerpAmount = ((1.0f - LastSplinePointT) / NewLerpAmount);
						// Worked example: last T = 0.8 and new T = 0.2 give NewLerpAmount 0.4, so
						// 0.2 / 0.4 = 0.5 of the crossing happened before the line. That leaves (1
						// - 0.5) / 60 ≈ 0.0083 s to subtract from the lap time. This assumes a 60
						// Hz tick, which is why the result is clamped to one 1/60 s frame.
						RealLerpAmount = (1.0f - RealLerpAmount) * (1.0f / 60.0f);
						RealLerpAmount = Mathf.Clamp(RealLerpAmount, 0.0f, (1.0f / 60.0f));
						timingHackLaggySwitch -= RealLerpAmount;
					}
				}
				
				if ( timingHackLaggySwitch < m_TrackObject.FastestLapTime )
					m_TrackObject.FastestLapTime = timingHackLaggySwitch;
				
				m_TrackObject.CurrentLapTime = 0.0f;
			}
			else
			{
				// On the first forward crossing there is no complete lap to time yet. Timing
				// starts here, so the run-up before the line never becomes a lap time.
				m_TrackObject.CurrentLapTime = 0.0f;
				m_TrackObject.bLapTimeStarted = true;
			}
		}
		
		// update floating format
		m_TrackObject.OldCurrentLap_Float = m_TrackObject.CurrentLap_Float;
		// CurrentLap_Float is lap + fraction of the track. With 100 spline points, lap 2, index 25
		// and T 0.4, it is 2 + 0.25 + 0.004 = 2.254. The wrong-way check and the race ordering
		// depend on this increasing smoothly.
		m_TrackObject.CurrentLap_Float = m_TrackObject.CurrentLap;
		m_TrackObject.CurrentLap_Float += (float)m_TrackObject.NearestSplinePointIdx / (float)NumSplinePoints;
		m_TrackObject.CurrentLap_Float += m_TrackObject.NearestSplinePointT * (1.0f / (float)NumSplinePoints);
	}
	
	/**
	 * Update visual and physical state of player to respond to up DPAD value to the Magnitude
	 * given.
	 * @param Magnitude Force being applied to up
	 */
	private void OnUpPressed(float Magnitude)
	{
		m_RotationX += m_RotationSpeed * Time.deltaTime * Magnitude;
	}
	/**
	 * Update visual and physical state of player to respond to down DPAD value to the Magnitude
	 * given.
	 * @param Magnitude Force being applied to down
	 */
	private void OnDownPressed(float Magnitude)
	{
		m_RotationX -= m_RotationSpeed * Time.deltaTime * Magnitude;
	}
	/**
	 * Update visual and physical state of player to respond to left DPAD value to the Magnitude
	 * given.
	 * @param Magnitude Force being applied to left
	 */
	private void OnLeftPressed(float Magnitude)
	{
		m_RotationY -= m_RotationSpeed * Time.deltaTime * Magnitude;
		m_RenderObjectTilt += m_RotationSpeed * Time.deltaTime * Magnitude;;
	}
	/**
	 * Update visual and physical state of player to respond to right DPAD value to the Magnitude
	 * given.
	 * @param Magnitude Force being applied to right
	 */
	private void OnRightPressed(float Magnitude)
	{
		m_RotationY += m_RotationSpeed * Time.deltaTime * Magnitude;
		m_RenderObjectTilt -= m_RotationSpeed * Time.deltaTime * Magnitude;;
	}
	
	/**
	 * Handle acceleration.  Speed is capped at the max speed without boost.
	 */
	private void OnAccelPressed()
	{
		m_Speed += m_Acceleration * Time.deltaTime;
		if (m_Speed > m_MaxSpeedWithoutBoost )	
			m_Speed = m_MaxSpeedWithoutBoost ;
	}
	
	/**
	 * Slow the player speed down when the brake is pressed.
	 */
	private void OnBrakePressed()
	{
		bBrakePressed = true;
		m_Speed -= m_Acceleration * Time.deltaTime;
		if (m_Speed < 0 )	
			m_Speed = 0;
	}
	
	/**
	 * Handle the effect on barrel button press over the barrel.
	 */
	private void OnBarrelPressed()
	{
		if( !bBarrelPressed )
		{
			bBarrelPressed = true;
			CheckBarrelHits();
		}
	}
		
	/**
	 * Handle touch control of the DPAD, Brake and Barrel buttons.
	 * @param ScreenPos position of the finger press - if within a button hitbox, let's trigger the functionality!
	 */
	private void ButtonDown(Vector2 ScreenPos)
	{   
		Vector2 BrakeOffset = ScreenPos - m_BrakeCentre;
		float Distance = BrakeOffset.magnitude;
		if (Distance < 65.0f)
		{
			OnBrakePressed();
		}
		
		Vector2 ShootOffset = ScreenPos - m_BarrelCentre;
		float ShootDistance = ShootOffset.magnitude;
		if (ShootDistance < 75.0f)
		{
			OnBarrelPressed();
		}
		
		if (!m_bAIControlled)
		{
			if (TempControlMode == 0)
			{
				Vector2 ScreenOffset = ScreenPos - m_DPADCentre;
				// The 20-pixel inner dead zone avoids an unstable angle when the finger sits right
				// on the centre. The 250-pixel outer limit keeps other buttons from steering.
				if (ScreenOffset.magnitude < 250.0f && ScreenOffset.magnitude > 20.0f)
				{
					bDPADPressed = true;
	
					float Magnitude = ScreenOffset.magnitude;
					
					// Distance is normalised over a 36-pixel throw and held between 0.17 and 1.
					// Any press outside the 20-pixel dead zone therefore turns at least a little,
					// and anything past 36 pixels turns fully. Worked example: 18 px gives 0.5.
					float norm = Magnitude;
					norm /= 36.0f;
					norm = Mathf.Clamp(norm, 0.0f, 1.0f);
					if (norm < 0.17f)
						norm = 0.17f;
					Magnitude = norm;
					
					if (norm > 1.0f)
						norm = 1.0f;
					
					ScreenOffset.Normalize();
					
					// figure out which direction we should turn to
					float Angle = Mathf.Atan2(ScreenOffset.y, ScreenOffset.x) - (Mathf.PI / 2.0f);
					if (Angle < 0.0f)
						Angle += Mathf.PI * 2.0f;
					Angle = Mathf.PI * 2.0f - Angle;
					
					if (Angle > (30.0f * Mathf.Deg2Rad) && Angle < (150.0f * Mathf.Deg2Rad) )
						OnRightPressed(norm * 1.25f);
					if (Angle > (120.0f * Mathf.Deg2Rad) && Angle < (240.0f * Mathf.Deg2Rad) )
						OnDownPressed(norm * 1.15f);
					if (Angle > (210.0f * Mathf.Deg2Rad) && Angle < (330.0f * Mathf.Deg2Rad) )
						OnLeftPressed(norm * 1.25f);
					if (Angle > (300.0f * Mathf.Deg2Rad)  )
						OnUpPressed(norm * 1.15f);
					if (Angle < (60.0f * Mathf.Deg2Rad) )
						OnUpPressed(norm * 1.15f);
	
					
					// position the meter sprite
					Magnitude *= 48.0f;
					m_DPADStickSprite.transform.localPosition = new Vector3 (Mathf.Sin(Angle) * Magnitude, Mathf.Cos(Angle) * Magnitude, -0.1f);
				}
			}
		}
	}
	
	/**
	 * Call hit function on any barrel near player within shooting range.
	 * 
	 * If we shoot a shell, clean it; if it's a pollution barrel, destroy it.
	 */
	private void CheckBarrelHits()
	{
		GameObject[] List = GameObject.FindGameObjectsWithTag("Barrel");
		for (int s = 0; s < List.Length ; ++s)
		{
			Vector3 Diff = List[s].transform.position - transform.position;
			float Mag = Diff.magnitude;
				
	        // Only the first close barrel in front is handled per press, because of the break
	        // statements. A shell that is already clean still uses up the press.
	        bool Close = Mag < 35;
			bool Facing = ( Vector3.Dot(transform.InverseTransformDirection(Diff), Vector3.forward) >= 0.0f);
			if (Close && Facing)
			{
				ShellTrigger ShellLink = List[s].GetComponent(typeof(ShellTrigger)) as ShellTrigger;
				if (ShellLink != null)
                {
					if ( !ShellLink.WasCleaned() )
                    {
						ShellLink.CleanShell();
						m_NumPollutionBarrels ++;
                    }

					break;
                }
				else
				{
					// check if it's an actual barrel trigger
					PollutionTrigger BarrelLink = List[s].GetComponent (typeof(PollutionTrigger)) as PollutionTrigger;
					if (BarrelLink != null)
                    {
						BarrelLink.DestroyBarrel(false);
						m_bInPollutionCloud = false;
						m_NumPollutionBarrels ++;
						break;
                    }
				}
			}
			else if (Close)
            {
				Debug.Log ("nearest barrel is behind");
            }
		}
    }

	/**
	 * Converts a mouse position to a GUI camera world position.
	 * @param MouseXY Mouse position
	 * @return Vector2 World position
	 */
    Vector2 GetGUICameraMousePos(Vector2 MouseXY)
    {
		Vector3 WorldPos = m_GUICamera.ScreenToWorldPoint(MouseXY);
        return new Vector2(WorldPos.x, WorldPos.y);
    }
	
	/**
	 * Move a value towards a target in fixed steps, so the result does not depend on the framerate.
	 * @param Current Current value
	 * @param Target Target value
	 * @param DeltaMult Rate at which to tend towards the target
	 * @param fDeltaTime Elapsed time
	 */
	public static void DeltaTend(ref float Current, float Target, float DeltaMult, float fDeltaTime)
	{
		float Step = 0.2f;
		// The move is split into 0.2-sized steps, each closing 20% of the remaining gap, plus a
		// fractional remainder. This keeps the result close to the same whether it runs in one
		// large tick or several small ones. Worked example: deltaTime 0.02 and DeltaMult 10 give
		// RealDelta 1.0, which is five steps of 0.2 and no remainder.
		float RealDelta = fDeltaTime * DeltaMult / Step;
		// The cast truncates toward zero, so with a zero or negative delta the loop does not run
		// and only the remainder is applied.
		int Stepper = (int)RealDelta;
		RealDelta -= Stepper;
		RealDelta *= Step;
		for (int s = 0; s < Stepper; ++s)
		{
			float diff = (Target - Current);
			Current = Current + (diff * Step);	
		}
		
		float diffend = (Target - Current);
		Current = Current + (diffend * RealDelta);
	}

	/**
	 * AI update of speed, height and steering every physics tick.
	 */
	private void UpdateAIControl()
	{
		m_Speed += m_Acceleration * Time.deltaTime;
		
		// The AI steers toward a point 15 units ahead, offset by its lane, while holding
		// m_AIHeight above the track. Its speed here is capped only by the clamp in FixedUpdate.
		float DestHeight = 0.0f;
		Vector2 SplinePoint = TrackManager.instance.GetPointFromDistance(0, 
			m_TrackObject.NearestSplinePointIdx, m_TrackObject.NearestSplinePointT,
			15.0f, m_AIPerpDist, ref DestHeight);
		
		// set desired height
		float myHeight = transform.position.y;
		DestHeight += m_AIHeight;
		float Distance = DestHeight - myHeight;
		if (Distance < 0.0f)
			OnUpPressed(- Distance * 0.3f);
		else
			OnDownPressed(Distance * 0.3f);
		
		// work out our direction
		
		float MyNewVelocity = (transform.eulerAngles.y + 180.0f) * Mathf.Deg2Rad;
		Vector3 MyVelocity = new Vector3(Mathf.Sin(MyNewVelocity), Mathf.Cos(MyNewVelocity), 0.0f);

		// steer to track		
		Vector3 DesiredVelocity = new Vector3(SplinePoint.x- m_TrackObject.X , SplinePoint.y- m_TrackObject.Y, 0.0f);
		DesiredVelocity.Normalize();
		float CrossZ = Vector3.Cross(MyVelocity, DesiredVelocity).z;
		
		if (CrossZ < 0.0f)
			OnLeftPressed(- CrossZ * 4.0f);
		else
			OnRightPressed(CrossZ * 4.0f);
	}
		
	/**
	 * Updates the animation state based on the current acceleration.
	 * 
	 * When acceleration is positive, use acceleration anim, etx
	 */
	void UpdateAnimation()
	{
		// get current speed
		float CurrentSpeed = GetCurrentSpeedWithBoost();
		float AccelDiff = CurrentSpeed - m_LastSpeed;
		m_LastSpeed = CurrentSpeed;
		
		// select animation to apply dependant on current acceleration this frame
		if (AccelDiff > 0.001f)	StartAnim(eAnimType.AT_ACCELERATE, false, 0.25f); // accelerate
		else if (AccelDiff < -0.001f)
		{
			if (CurrentSpeed > 0.1f)
				StartAnim(eAnimType.AT_BRAKE, false, 0.125f);
			else
				StartAnim(eAnimType.AT_IDLE, false, 0.125f);
		}
		else if (CurrentSpeed < 0.03f)
		{
			StartAnim(eAnimType.AT_IDLE, false, 0.125f);
		}

		else
			StartAnim(eAnimType.AT_SWIM, false, 0.25f);
		
		// update non-looped animation
		if (m_bAnimLockedUntilComplete)
		{	
			// determine if non-looped animation has finished then update flag
			string AnimName = GetAnimName(m_CurrentAnim);
			// One-shot animations release the lock at 60% of their length, so movement animations
			// can blend back in before the clip ends.
			if (m_RenderModelObject.animation[AnimName].normalizedTime >= 0.6f)
				m_bAnimLockedUntilComplete = false;
		}
		else if (m_bAnimBlending)
		{
			// blend from one animation to another
			m_BlendTimeRemaining -= Time.deltaTime;
			if (m_BlendTimeRemaining <= 0.0f)
            {
            	m_bAnimBlending = false;
				m_CurrentAnim = m_BlendingAnim;
				m_BlendingAnim = eAnimType.AT_NULL;
            }
		}
	}
	
	/**
	 * Get the name of an animation type.
	 * @param Type type of animation to give the name of
	 * @return STring representation of the animation name, used as an identifier for animations.
	 */
	private string GetAnimName(eAnimType Type)
	{
		string AnimName = "null";
		switch (Type)
		{
			case eAnimType.AT_IDLE :		AnimName = "Idle"; break;
			case eAnimType.AT_SWIM :		AnimName = "Swim"; break;
			case eAnimType.AT_ACCELERATE :	AnimName = "Accelerate"; break;
			case eAnimType.AT_BRAKE :		AnimName = "Slow"; break;
			case eAnimType.AT_DAMAGE :		AnimName = "Damage"; break;
			case eAnimType.AT_CASTSPELL :	AnimName = "CastSpell"; break;
			case eAnimType.AT_CELEBRATE1 :	AnimName = "Celebrate01"; break;
			case eAnimType.AT_CELEBRATE2 :	AnimName = "Celebrate02"; break;
			case eAnimType.AT_CELEBRATE3 :	AnimName = "Celebrate03"; break;
			case eAnimType.AT_NULL :		AnimName = "Null"; break;
		}
		
		return AnimName;
	}
	
	private void PlayModelAnim(eAnimType Type, eAnimType BlendType, bool bBlend, float BlendTime)
	{
		string AnimName = GetAnimName(Type);
		string BlendAnimName = GetAnimName(BlendType);
		
		
		if (bBlend)
		{
			m_RenderModelObject.animation.CrossFade(BlendAnimName, BlendTime);
		}
		else
		{
			m_RenderModelObject.animation.Play(AnimName, PlayMode.StopAll);
		}
	}

	private void StartAnim(eAnimType NewAnim, bool bOneShot, float BlendTime)
	{
		// if no anim exists - play one
		if (m_CurrentAnim == eAnimType.AT_NULL)
		{
			m_CurrentAnim = NewAnim;
			m_bAnimBlending = false;
			m_bAnimLockedUntilComplete = false;
			PlayModelAnim(m_CurrentAnim, eAnimType.AT_NULL, false, 0.0f);
		}
		else
		{
			// if there is an anim playing already, it's still non-looped!
			if (m_bAnimLockedUntilComplete)	
				return;
			
			// otherwise it's a one-shot and always wins :)
			if (bOneShot)
			{
				m_CurrentAnim = NewAnim;
				m_bAnimBlending = false;
				m_bAnimLockedUntilComplete = true;
				PlayModelAnim(m_CurrentAnim, eAnimType.AT_NULL, false, 0.0f);
			}
			else
			{
				// only change anim if we're not already blending, and if we actually need to update the anim
				if (!m_bAnimBlending && NewAnim != m_CurrentAnim)
				{
					m_BlendingAnim = NewAnim;
					m_BlendTime = m_BlendTimeRemaining = BlendTime;
					m_bAnimBlending = true;
					m_bAnimLockedUntilComplete = false;

					PlayModelAnim(m_CurrentAnim, m_BlendingAnim, true, m_BlendTime);
				}
			}
		}
	}

	/**
	 * Handles the updating of the character based on touch position, tilt and keyboard.
	 * DPad movement / Brake / Accelerate
	 */	
	private void UpdateHumanControl()
	{
		bBrakePressed = false;
		bDPADPressed  = false;

		// These flags become true when the matching finger is up. They are used below to release
		// the barrel latch.
		bool bLocalBarrelPressedStatus_Tap0=false; // true when the first finger is not down
		bool bLocalBarrelPressedStatus_Tap1=false; // true when the second finger is not down

		if ( playarea.instance.GetMouseDownStatus())
		{
			// The finger index is recorded only on the tick where the barrel goes from not pressed
			// to pressed. Only lifting that same finger releases it, so a second finger cannot
			// re-fire the barrel while the first is held.
			bool wasBarrelPressed = bBarrelPressed;
			ButtonDown(GetGUICameraMousePos(playarea.instance.GetMouseXY())); // this sets the bBarrelPressed = true whenever the shoot button is toched. This information is needed for below logic.
			if( !wasBarrelPressed && bBarrelPressed) BarrelPressedTapIndex = 0;
		}
		else
		{
			bLocalBarrelPressedStatus_Tap0=true;
		}

		if ( playarea.instance.GetMouseDown2Status())
		{
			bool wasBarrelPressed = bBarrelPressed;
			ButtonDown(GetGUICameraMousePos(playarea.instance.GetMouseXY2()));
			if( !wasBarrelPressed && bBarrelPressed) BarrelPressedTapIndex = 1;
		}
		else
		{
			bLocalBarrelPressedStatus_Tap1=true;
		}
		
		if(bLocalBarrelPressedStatus_Tap0 && BarrelPressedTapIndex==0)
		{
			bBarrelPressed = false;
		}
		
		if(bLocalBarrelPressedStatus_Tap1 && BarrelPressedTapIndex==1)
		{
			bBarrelPressed = false;
		}
		

		
		// Acceleration is automatic. Holding the brake is the only way to stop it, and
		// bBrakePressed is reset at the top of every tick.
		if (!bBrakePressed)
			OnAccelPressed();
		if (!bDPADPressed && TempControlMode == 0)
		{
			m_DPADStickSprite.transform.localPosition = new Vector3 (0.0f , 0.0f, -0.1f);
		}
		
	 // low pass filter:
	   
		m_acceleration = TiltInput.instance.acceleration;
		// With a factor of 1/60, the average tracks changes over roughly a second at a 60 Hz tick.
		m_lowPassValue = Vector3.Lerp(m_lowPassValue, m_acceleration, m_lowPassFilterFactor);
		m_deltaAcceleration = m_acceleration - m_lowPassValue;
		// A sudden jump in acceleration away from the slow low-pass average, squared magnitude 4
		// or more, is treated as a shake and puts the boat back on the track. SetPlayerReset
		// ignores repeats for 0.5 s.
		if (m_deltaAcceleration.sqrMagnitude >= 4.0f)
		{
			SetPlayerReset();
		}

		
		// The range 1..3 selects tilt control, and mode 0 uses the touch pad. Any other stored
		// value gives no tilt or pad steering.
		if (TempControlMode >= 1 && TempControlMode <= 3)
		{
			// calculate boat height as you tilt
            Vector3 tilt = m_acceleration;
			float Centre = m_AccelerometerCentre  ;
			// Pitch is clamped to ±0.266 rad around the calibrated centre, then scaled by 4.192 so
			// a full deflection gives a magnitude of about 1.115. The sign is flipped so that
			// tilting one way raises the nose.
			float UpExtreme  = Centre + 0.266f ;
			float DownExtreme = Centre - 0.266f ;
			
			tilt.y = GetRoll();
			
			if (tilt.y > UpExtreme)
			{
				tilt.y = UpExtreme;
			}
			
			if (tilt.y < DownExtreme)
			{
				tilt.y = DownExtreme;
			}
			
			tilt.y += -Centre;
			tilt.y *= 4.192f;
			tilt.y =  - tilt.y;
			
			if (tilt.y > 0)
			{
				OnUpPressed(tilt.y );
			}
			else
			{
				OnDownPressed(-tilt.y );
			}
			
			// grab roll
			if ( TempControlMode != 2 )
			{
				if (tilt.x < -0.25f)
				{
					tilt.x = -0.25f;
				}
				
				if (tilt.x > 0.25f)
				{
					tilt.x = 0.25f;
				}
				
				tilt.x *= 4.0f;
				if (tilt.x < 0)
				{
					OnLeftPressed(-tilt.x * 1.15f);
				}
				else
				{
					OnRightPressed(tilt.x  * 1.15f);
				}
			}
		}

		
		// update tilt:
		
		if (Input.GetKey(KeyCode.LeftArrow)) OnLeftPressed(1.15f);
		if (Input.GetKey(KeyCode.RightArrow)) OnRightPressed(1.15f);
		if (Input.GetKey(KeyCode.UpArrow)) OnUpPressed(1.0f);
		if (Input.GetKey(KeyCode.DownArrow)) OnDownPressed(1.0f);

		// (Keyboard movement)
		if (Input.GetKey(KeyCode.Q))
			OnAccelPressed();	
		if (Input.GetKey(KeyCode.A))
			OnBrakePressed();	
		
		// turn around if going the wrong way		
		if (m_TrackObject.CurrentLap_Float > m_FurthestPointTravelled)
			m_FurthestPointTravelled = m_TrackObject.CurrentLap_Float;
		
		// The boat is turned around only when it has slipped more than 0.04 of a lap behind its
		// best progress while within 13 units of the spline. The distance test stops far off-track
		// positions from projecting onto the wrong part of the spline. Resetting the furthest
		// point afterwards stops the turn from firing again on the next tick.
		float Diff = m_TrackObject.CurrentLap_Float - m_FurthestPointTravelled;
		if ( Mathf.Abs(m_TrackObject.PerpDistanceFromSpline) < 13.0f && Diff < -0.04f)
		{
			m_RotationY += 180.0f;
			m_FurthestPointTravelled = m_TrackObject.CurrentLap_Float;
			TriggerMessage(TextManager.GetText("INGAME_WRONGWAY"));
			FlurryWrapper.Log("WRONG_WAY");
		}

	}
	
	/**
	 * Check the active value of the Speed Burst spell.
	 * @returns progress of the spell from 0 to 1, or -1 if the spell is not active.
	 */
	public float GetSpeedBurstActive() { return (m_bSpellSpeedBurstActive) ? (m_SpellSpeedBurstTimer / 3.0f) : -1.0f; }
	
	/**
	 * Begin the Bloom speed boost!
	 */
	public void TriggerSpellSpeedBurst()
	{
		if (!m_bSpellSpeedBurstActive)
		{
			m_bSpellSpeedBurstActive = true;
			m_SpellSpeedBurstTimer = 0.0f;
			
			// The boost effect object is parented to the boat and not tracked here. Its lifetime
			// is left to the prefab.
			GameObject BoostFX = Instantiate (m_BoostFXObj, transform.position, m_BoostFXObj.transform.rotation) as GameObject;
			BoostFX.transform.parent = transform;
		}
	}
	
	/**
	 * Begin Magnet Mode.
	 */
	public void TriggerSpellHeartMagnet()
	{
		if (!m_bSpellHeartMagnetActive)
		{
			m_bSpellHeartMagnetActive = true;
			m_SpellHeartMagnetTimer = 0.0f;
		}
	}

	/**
	 * Coroutine which spawns the direct spell after a short delay.
	 * 
	 * @param Delay length of time to wair before spawning the spell
	 */
	public IEnumerator SpawnDirectSpell(float Delay)
	{
		yield return new WaitForSeconds(Delay);
		
		// calculate spell point based on step length
		InstantiateBullet (m_SpellAccuracy, true);
		PlayAttackSpellSound(false);
		
		if (!m_bAIControlled)
			InstantiateWings();	
	}
	
	/**
	 * Coroutine which spawns the homing spell after a short delay.
	 * 
	 * @param Delay length of time to wair before spawning the spell
	 */
	public IEnumerator SpawnHomingSpell(float Delay)
	{
		yield return new WaitForSeconds(Delay);
		
		// calculate spell point based on step length
		InstantiateBullet (10.0f, true);
		PlayAttackSpellSound(true);
		
		if (!m_bAIControlled)
			InstantiateWings();	
	}
	
	/**
	 * Spawns the velocity reversed homing spell for Tritannus!
	 * @param Delay how long to wait before spawning the spell.
	 */
	public IEnumerator SpawnHomingSpellAI(float Delay)
	{
		yield return new WaitForSeconds(Delay);
		InstantiateBullet (5.0f, false);
	}
	
	/**
	 * Instantiate the wings which appear behind bloom when he casts the spell!
	 */
	private void InstantiateWings()
	{
		Vector3 WingPos = new Vector3 (transform.position.x, transform.position.y - 0.15f, transform.position.z);
		GameObject SpellBloomContinue = Instantiate(m_pfbDirectSpellBloomFX, WingPos, m_pfbDirectSpellBloomFX.transform.rotation) as GameObject;
		SpellBloomContinue.transform.parent = transform;
	}
	
	/**
	 * Instantiate the spell itself!
	 * @param homingTime How long is the spell homing for.
	 * @param atAI Is this homing towardse the AI (as opposed to towards the player).
	 */
	private void InstantiateBullet(float homingTime, bool atAI)
	{
		GameObject Spell = Instantiate (atAI ? m_pfbDirectSpell : m_pfbDirectSpellAI, transform.position, transform.rotation) as GameObject;
		SpellBullet Bullet = Spell.GetComponent(typeof(SpellBullet)) as SpellBullet;
		// SetReverse is passed the opposite of atAI, so only spells aimed at the player are
		// reversed.
		Bullet.SetHoming(homingTime, atAI);	
		
		// some hacky code to control speed of bullet for homing
		Bullet.SetReverse(!atAI);			
	}
	
	/**
	 * Play the sound when the Bloom or Tritannus spell is cast.
	 * @param homing is this spell homing.
	 */
	private void PlayAttackSpellSound(bool homing)
	{
		SoundFXManager.eSoundFX soundFX;

		if (m_bAIControlled)
			soundFX = SoundFXManager.eSoundFX.FX_TRIT_SPELL_THROW;
		else if (homing)
			soundFX = SoundFXManager.eSoundFX.FX_HOMINGSPELL;
		else
			soundFX = SoundFXManager.eSoundFX.FX_DIRECTSPELL;

		SoundFXManager.instance.PlaySound(soundFX, Vector3.zero);
		
	}

	/**
	 * Trigger for when Bloom fires directspell.
	 */
	public void TriggerSpellDirectSpell()
	{
		// launch coroutine to do spawn
		StartCoroutine(SpawnDirectSpell(0.65f));
		
		// do spell animation
		StartAnim (eAnimType.AT_CASTSPELL, true, 0.1f);	
	}
	
	/**
	 * Trigger for when Bloom fires homing spell.
	 */
	public void TriggerSpellHomingSpell()
	{
		// launch coroutine to do spawn
		StartCoroutine(SpawnHomingSpell(0.65f));
		
		// do spell animation
		StartAnim (eAnimType.AT_CASTSPELL, true, 0.1f);	
	}
	
	/**
	 * Trigger for when the reversed homing spell is fired
	 */
	public void TriggerHomingSpellReverse()
	{
		// launch coroutine to do spawn
		StartCoroutine(SpawnHomingSpellAI(0.65f));
		StartAnim (eAnimType.AT_CASTSPELL, true, 0.1f);	
	}
	
	/**
	 * Start bloom shield timer and effect (Bloom invulnerable to enemy attacks).
	 * @param duration of the effect
	 * @param tint of the shield graphic.
	 */
	void BeginSpellShield (float duration, Color tint)
	{
		if (!m_bSpellShieldActive)
		{
			m_bSpellShieldActive = true;
			m_SpellShieldTimer = 0.0f;
			m_SpellShieldLimit = duration;
			
			m_SpellShieldObj = Instantiate (m_ShieldFXObj, transform.position, m_ShieldFXObj.transform.rotation) as GameObject;
			m_SpellShieldObj.transform.parent = transform;
			// The shield starts at zero scale and grows during the fade-in in UpdateSpells. The
			// alpha starts at zero for the same reason.
			m_SpellShieldObj.transform.localScale = Vector3.zero;
			
			m_SpellShieldColor = tint;
			m_SpellShieldObj.renderer.material.color = m_SpellShieldColor;
			
		}
	}
	
	/**
	 * Trigger the default spell shield (Bloom's own).
	 */
	public void TriggerSpellShield()
	{
		// This shield is not started if one is already running, so it neither extends nor
		// recolours an active shield.
		BeginSpellShield(6.0f, new Color (0.95f, 1.0f, 0.95f, 0.0f));
	}
	
	/**
	 * Trigger the longer automatic spell shield.
	 */
	public void TriggerSpellAutoShield()
	{
		BeginSpellShield(8.0f, new Color (1.0f, 0.9f, 1.0f, 0.0f));
	}
	
	/**
	 * Trigger for the full 'sirenix mode' with its effect and speed boost!
	 */
	public void TriggerSpellPowerOfSirenix()
	{
		if (!m_bSpellSirenixActive)
		{
			m_bSpellSirenixActive = true;
			m_SpellSirenixTimer = 0.0f;
			
			m_SpellSirenixObj = Instantiate (m_SirenixFXObj, transform.position, transform.rotation) as GameObject;
			m_SpellSirenixObj.transform.parent = transform;
			m_SpellSirenixObj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
			
			m_SpellSirenixObj.renderer.material.color = new Color (1.0f, 0.1f, 0.0f, 0.0f);
			
			// Sirenix includes a speed burst. The burst is skipped if one is already active, but
			// UpdateSpells still slows that burst's timer while Sirenix is on.
			TriggerSpellSpeedBurst();
		}
	}
	
	/**
	 * Handle the durations and update the visuals of all spells in use in this race.
	 */
	private void UpdateSpells()
	{
		if (m_bIsCharacterSpinning)
		{
			m_CharacterSpinTimer += Time.deltaTime;
			
			if (m_CharacterSpinTimer > m_HitRecoveryTime)
			{
				m_bIsCharacterSpinning = false;
				m_CharacterSpinTimer = 0.0f;
				m_SpinAngle = 0.0f;
			}
			else
			{
				// The spin aims for twelve full turns (4320 degrees), easing toward it. The target
				// is far enough away that the spin is still moving when m_HitRecoveryTime ends it.
				DeltaTend(ref m_SpinAngle, 360.0f * 12.0f, 2.2f, Time.deltaTime);	
			}		
		}
		
		// AI boats still spin from hits, but their spell timers, heart magnet, shield and Sirenix
		// effects are never advanced or expired here.
		if (m_bAIControlled)
			return;
		
		if (m_bSpellSpeedBurstActive)
		{
			// During Sirenix the burst timer runs at quarter speed, so a 3-second burst lasts 12
			// seconds, the same length as Sirenix itself.
			if (m_bSpellSirenixActive)
				m_SpellSpeedBurstTimer += Time.deltaTime * 0.25f;
			else
				m_SpellSpeedBurstTimer += Time.deltaTime;
			
			if (m_SpellSpeedBurstTimer > 3.0f)
				m_bSpellSpeedBurstActive = false;
		}
		
		float SqColRadius = m_CollectionRadius;		// hearts within this radius are collected
		
		if (m_HeartsParent != null)
		{
			// The magnet timer runs every tick whether or not the magnet is active.
			// TriggerSpellHeartMagnet resets it to zero, so the magnet lasts 20 s.
			m_SpellHeartMagnetTimer += Time.deltaTime;
			if (m_SpellHeartMagnetTimer > 20.0f)
				m_bSpellHeartMagnetActive = false;
			
			if (m_bSpellHeartMagnetActive)
				SqColRadius = 12.0f;
			
			// The radius is squared so it can be compared with sqrMagnitude without a square root.
			// With the magnet active, 12 becomes 144.
			SqColRadius *= SqColRadius;
			
			foreach (Transform Heart in m_HeartsParent.transform)
			{
				if ( !Heart.gameObject.activeSelf )
				{
					// Heart is disabled, skip
					continue;
				}
				
				Vector3 HeartDistance = Heart.position - transform.position;
				float SqDistance = HeartDistance.sqrMagnitude;
				if (SqDistance < SqColRadius)
				{
					float Distance = HeartDistance.magnitude;
					
					HeartTrigger Link = Heart.gameObject.GetComponent(typeof(HeartTrigger)) as HeartTrigger;
					
					// move closer over a period of time
					Link.m_MagnetLevel += Time.deltaTime * 0.500f;
					if (Link.m_MagnetLevel > 1.0f)
						Link.m_MagnetLevel = 1.0f;
					
					Vector3 NewPosDiff = transform.position - Heart.position;
					
					// m_MagnetLevel climbs to 1 over 2 s. The sine curve then moves the heart
					// slowly at first and then faster, until at level 1 it sits on the boat. The
					// collection test uses the distance measured before the move, so collection
					// happens on a later tick.
					float NewDistance = Distance * Mathf.Sin(Link.m_MagnetLevel * 1.57f);
					Vector3 NewPos = Heart.position + NewPosDiff.normalized * NewDistance;
					
					Link.UpdatePosition( NewPos );
					
					// collect the heart once it is close enough
					if (Distance < 0.15f)		
						Link.HeartCollected(this, transform);
				}
			}
		}
		
		if (m_bSpellShieldActive)
		{
			m_SpellShieldTimer += Time.deltaTime;
			
			if (m_SpellShieldTimer >= m_SpellShieldLimit)
			{
				m_bSpellShieldActive = false;
				if (m_SpellShieldObj != null)
				{
					Destroy (m_SpellShieldObj, 0.0f);
					m_SpellShieldObj = null;
				}
			}
			else
			{
				float Mult =1.0f;
				if (m_SpellShieldTimer < 0.5f)
				{
					Mult = m_SpellShieldTimer * 2.00f;
				}
				// Fades in over the first 0.5 s and out over the final second, scaling size and
				// alpha together. This assumes the limit is at least 1.5 s; shorter limits overlap
				// the two ramps.
				if (m_SpellShieldTimer > m_SpellShieldLimit - 1.00f)
				{
					Mult = m_SpellShieldLimit - m_SpellShieldTimer;
				}
				m_SpellShieldObj.transform.localScale = new Vector3 (Mult * 2.5f, Mult * 2.5f, Mult * 2.5f);	
				Color Col = m_SpellShieldColor;
				m_SpellShieldObj.renderer.material.color = new Color (Col.r, Col.g, Col.b, Mult);
			}	
		}
		if (m_bSpellSirenixActive)
		{
			m_SpellSirenixTimer += Time.deltaTime;
			
			if (m_SpellSirenixTimer >= 12.0f)
			{
				m_bSpellSirenixActive = false;
				if (m_SpellSirenixObj != null)
				{
					Destroy (m_SpellSirenixObj, 0.0f);
					m_SpellSirenixObj = null;
				}
			}
			else
			{				
				float Mult =1.0f;
				if ( m_SpellSirenixTimer < 0.5f)
				{
					Mult = m_SpellSirenixTimer * 2.00f;
				}
				// This is the same 0.5 s fade-in and 1 s fade-out as the shield, fixed to the 12 s
				// Sirenix length.
				if ( m_SpellSirenixTimer > 11.00f)
				{
					Mult = 12.00f - m_SpellSirenixTimer;
				}
				
				
				m_SpellSirenixObj.transform.rotation = Quaternion.Euler(m_SpellSirenixTimer * 20.0f, m_SpellSirenixTimer * 10.0f, m_SpellSirenixTimer * 40.0f);
				
				m_SpellSirenixObj.transform.localScale = new Vector3 (Mult * 2.5f, Mult * 2.5f, Mult * 2.5f);	
				m_SpellSirenixObj.renderer.material.color = new Color (1.0f, 0.1f, 0.0f, Mult);
			}	
			
		}
		
	}
	
	/**
	 * Do the effect of boosting the players speed.  
	 * @param InputSpeed current speed of the boat
	 * @return revised speed of the boat
	 */
	private float UpdateSpellSpeedBurst(float InputSpeed)
	{
		if (m_bSpellSpeedBurstActive)
		{
			// ramp up / sustain / ramp down as far as speed is concerned
			float amount = 0.0f;
			// The burst eases in over 0.5 s, holds from 0.5 s to 2 s, then eases out by 3 s,
			// reaching up to +60% speed. Worked example: at timer 2.5, amount = 0.5, giving a
			// multiplier of 1.3. Returning the speed unchanged when inactive lets callers chain
			// this with the spin and pollution modifiers.
			if (m_SpellSpeedBurstTimer < 0.5f)
			{
				amount = m_SpellSpeedBurstTimer * 2.0f;
			}
			else
			{
				if (m_SpellSpeedBurstTimer > 2.0f)
				{
					amount = (3.0f - m_SpellSpeedBurstTimer) * 1.0f;
				}
				else
				{
					amount = 1.0f;
				}
			}
						
			InputSpeed *= (1.0f + (amount * 0.6f));
			return InputSpeed;
		}
		
		return InputSpeed;
	}
	
	
	
	private enum eAnimType
	{
		AT_NULL = 0,
		AT_IDLE,
		AT_SWIM,
		AT_ACCELERATE,
		AT_BRAKE,
		AT_DAMAGE,
		AT_CASTSPELL,
		AT_CELEBRATE1,
		AT_CELEBRATE2,
		AT_CELEBRATE3,
	};
}
