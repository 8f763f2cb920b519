using UnityEngine;

public class GameOverMenuManager : MonoBehaviour
{
	static public GameOverMenuManager   instance;

	public  GameObject                  mainPanelObject = null;						  //!< GUI panel main object.
	public  UIPanelManager              panelManager    = null;                       //!< GUI panel object.
	public  TextMesh                    txtGameResult   = null;						  //!< Text showing the game result.
	public  SpriteText                  txtGameCurrentTime = null;                    //!< Text showing the time the user took to complete the race.
	public  TextMesh                    txtGameFastestTime = null;					  //!< Text showing the best time the user took to complete the race.
	public  PackedSprite                sprWinLoseIcon = null;						  //!< Packed sprite with the icon for either game winning or losing.
	public  GameObject                  starSpriteBase = null;						  //!< Base UI Element for either collected stars.
	public GameObject[] starSprites = null;						  //!< Array of three GameObjects that represent the collected stars.
	public GameObject[] starsGame = null;
	public GameObject starSliderGame = null;

	public  GameObject[]				SirenixHeartSprites;	  //!< Array of gameobjects corresponding to the showed Sirenix Hearts.
	private int							SirenixHeartsCollected;   //!< Number of Sirenix Hearts that the user has collected.
	private int							SirenixHeartsRevealed;	  //!< Number of Sirenix Hearts that has been already revealed in the UI.

	private bool                        bButtonPressed   = false;					  //!< GUI vars.
	private int                         ButtonIndex      = 0;						  //!< GUI vars.
	private int                         numStars         = 0;						  //!< GUI vars.
	private float                       starTimer        = 0.0f;					  //!< GUI vars.
	private float heartCurPercentage;
	private float heartDstPercentage;

	public					GameObject	ContinueButton		= null;			      //!< Button that represents the Continue option.

	private float[] heartStarLimiters = new float[3];
	private float barLeft = -190f;
	/*
	* Sets the class instance in Awake()
	*/
	void Awake()
	{
		// Only the last-awoken instance is reachable through this field.
		instance = this;
	}
	
	/*
	* Finds the gui components to show information to the user in regard to what
    * he has achieved in the race.
	*/
	void Start()
	{ 
	   FindUIComponents();
	}
	
	/*
	* Initializes and resets variables
	*/
	public void Reset()
	{
		bButtonPressed = false;
		ButtonIndex    = 0;
		starTimer      = 0;
		numStars       = 0;
	}
	
	/*
	* Returns which button has the user pressed
	*/
	public int GetButtonPressed()
	{ 
		return ButtonIndex; 
	}
	
	/*
	* Returns whether the user has pressed any button
	*/
	public bool WasButtonPressed()
	{ 
		return bButtonPressed; 
	}
	
	/*
	* When the user has pressed the restart button, set flags to
	* notify the game.
	*/
	public void SetRestartButtonPressed()
	{ 
		bButtonPressed = true; 
		ButtonIndex = 0; 
	}
	
	/*
	* When the user has pressed the exit button, set fags to
	* notify the game.
	*/
	public void SetExitButtonPressed()
	{ 
		bButtonPressed = true; 
		// Button indices: 0 restart, 1 continue, 2 exit.
		ButtonIndex =2; 
	}
	
	/*
	* When the user has pressed the continue button, set flags to
	* notify the game.
	*/
	public void SetContinueButtonPressed()
	{ 
		bButtonPressed = true; 
		ButtonIndex = 1; 
	}
	
	/*
	* Finds the GUI components in the hierarchy.
	*/
	void FindUIComponents()
	{
		if(ContinueButton == null)
		{
		   ContinueButton = mainPanelObject.transform.Find("btnNext").gameObject;
		}

		// get SirenixHearts GameObjects (red hearts). One Heart per Sirenix shape)
		if(SirenixHeartSprites.Length == 0)
		{

			Transform sirenixHearts = mainPanelObject.transform.Find("SirenixHearts");
			if(sirenixHearts != null && sirenixHearts.childCount > 0)
			{
				SirenixHeartSprites = new GameObject[sirenixHearts.childCount];
				for (int i = 0; i < SirenixHeartSprites.Length; i++)
				{

					Transform t = sirenixHearts.GetChild(i);
					// One element per heart
					SirenixHeartSprites[i] = t.GetChild(0).gameObject;
				}
			}
			
		}
		// Uses the first star marker's x as the bar's left edge, so starsGame[0] must sit at the
		// bar's left end in the scene before Start runs. SetPanelActive later moves it, and this
		// line only runs once.
		barLeft = starsGame[0].transform.localPosition.x;
	}
	
	/*
	*\brief Shows the panel with several information the user can view with the game result. Could be used
	*       to show either victory or defeat.
	*\param bActive - Whether the menu is active or not
	*\param GameResultText - string to show in the text indicating whether the user won or lost.
	*\param GameCurrentTime - Time the user took to complete the race, optional parameter if losing the race.
	*\param GameBestTime - Best time the user took to complete the race, optional parameter if losing the race.
	*\param a_NumStars - Number of stars instance the player has collected.
	*\param a_IconIndex - Packed sprite index to show in the game result icon.
	*\param a_HeartPercentage - Percentage of hearts the user has collected. Could be shown as stars as well.
	*\param numSirenixHearts - Number of Sirenix Hearts the user has collected. Optional parameter.
	*/
	public void SetPanelActive(bool bActive, string GameResultText, string GameCurrentTime, string GameBestTime,int a_NumStars,int a_IconIndex,float a_HeartPercentage, int numSirenixHearts = 0)
	{ 
		if(bActive)
		{
			// Star animation only works with exactly three star sprites. Update checks the same
			// condition and does nothing otherwise.
			if(starSpriteBase != null && starSprites.Length == 3)
			{
				starSpriteBase.SetActive(true);

				for (int i = 0; i < 3; ++i)
					starSprites[i].SetActive(false);
			}

			numStars = a_NumStars;
			
			// Grab the number of Sirenix Hearts that the user has collected and prepare
			// the visibility of the panel scene with an empty number of revealed hearts.
			SirenixHeartsRevealed = 0;
			SirenixHeartsCollected = numSirenixHearts;
			// Hearts start hidden so Update can reveal them one at a time.
			for (int i = 0; i < SirenixHeartSprites.Length; i++)
				SirenixHeartSprites[i].SetActive(false);
		
			starTimer = 0;
			bButtonPressed = false;
			
			mainPanelObject.SetActive(true);
			
			panelManager.BringIn( "PanelGameOverMenu" );
			
			txtGameResult.text      = GameResultText;
			txtGameCurrentTime.Text = GameCurrentTime;
			txtGameFastestTime.text = GameBestTime;
		
			sprWinLoseIcon.PlayAnim(a_IconIndex);
			
			// Any mode other than 0 uses the race thresholds.
			int RaceMode            = PlayerPrefs.GetInt("GameInfo_RaceMode", 0);
			heartCurPercentage = 0;
			heartDstPercentage = a_HeartPercentage;
			starSliderGame.GetComponent<UISlider>().Value = 0;
			
			if(RaceMode == 0) // Practice mode
			{								
				heartStarLimiters[0] = TrackManager.instance.m_StatPracticeRedHearts1Star;
				heartStarLimiters[1] = TrackManager.instance.m_StatPracticeRedHearts2Star;
				heartStarLimiters[2] = TrackManager.instance.m_StatPracticeRedHearts3Star;
			}
			else // Race mode
			{
				heartStarLimiters[0] = TrackManager.instance.m_StatRaceRedHearts1Star;
				heartStarLimiters[1] = TrackManager.instance.m_StatRaceRedHearts2Star;
				heartStarLimiters[2] = TrackManager.instance.m_StatRaceRedHearts3Star;
			}

			for (int i = 0; i < 3; ++i)
			{
				// Assumes the bar is centred on zero, so it spans barLeft to -barLeft and its
				// length is -2 * barLeft. With barLeft -190, a 50% limiter puts the star at 0.01 *
				// 50 * 380 - 190 = 0.
				float barLen = (-2.0f * barLeft);
				// Limiters are percentages (0-100). A limiter of 75 with barLeft -190 lands at 95.
				float barPos = (0.01f * heartStarLimiters[i] * barLen) + barLeft;
				Vector3 position = starsGame[i].transform.localPosition;
				position = new Vector3(barPos, position.y, position.z);
				starsGame[i].transform.localPosition = position;
			}
			
			if(ContinueButton != null)
				ContinueButton.SetActive(a_NumStars > 0);
		}
		else
		{
			txtGameResult.text = GameResultText;
			panelManager.Dismiss( UIPanelManager.MENU_DIRECTION.NONE );
		}
	}

	/*
	* Animates the trophy/star icons as appropriate. Also reveals 1 extra heart icon at
    * each interval.
	*/
	void Update()
	{
		if(starSpriteBase == null || starSprites.Length != 3)
			return;
		
		starTimer += Time.deltaTime;
		// All animation stops after 5 s. The slider fills at 30% per second, so a target above
		// 150% will not be reached, and heart reveals stop as well.
		if(starTimer >= 5.0f)
			return;

		float anim;
		// Stars appear 0.5 s after the panel opens, and at 1.7 a second each star follows the
		// previous one about 0.59 s later.
		anim = starTimer - 0.5f;
		anim *= 1.7f;

		for(int i = 0; i < numStars; ++i)
		{
			if(anim > i)
			{
				starSprites[i].SetActive(true);
				// loc runs 0 to 0.5 over roughly 0.29 s per star. In that time scale goes from 4
				// to 1, roll from 75 to 0 degrees, and alpha reaches 1 once loc hits about 0.14.
				float loc = anim - i;
				loc = Mathf.Clamp(loc, 0, 0.5f);
				
				float scal = 4 - loc * 6.0f;
				starSprites[i].transform.localScale = new Vector3(scal, scal, 1);

				float roll = 75 - loc * 150.0f;
				starSprites[i].transform.eulerAngles = new Vector3(0,0,roll);

				float alph = (loc * 7.0f);
				if(alph > 1)
					alph = 1;

				(starSprites[i].GetComponent(typeof(PackedSprite)) as PackedSprite).Color = new Color(1,1,1,alph);
			}
		}
		
		// The first heart shows at 1 s and each later one 0.7 s after the previous. Collected
		// counts above the number of heart sprites would index past the array.
		if(starTimer-1 >= SirenixHeartsRevealed * 0.7 && SirenixHeartsRevealed < SirenixHeartsCollected) 
		{
			GameObject SirenixHeartSprite = SirenixHeartSprites[SirenixHeartsRevealed];
			if(SirenixHeartSprite != null)
			{
				SirenixHeartSprite.SetActive(true);
			
				AudioSource audioHeart = SirenixHeartSprite.GetComponent<AudioSource>();	
	            if(audioHeart != null)
	               audioHeart.Play();
			}
			
			SirenixHeartsRevealed++;
		}
		
		
		// The fill may overshoot by one frame's step, and the next frame snaps it back to the
		// target.
		if(heartCurPercentage < heartDstPercentage)
		{
			heartCurPercentage += Time.deltaTime * 30f;
		}
		else
		{
			heartCurPercentage = heartDstPercentage;
		}
		
		// Percentage 0-100 is converted to the slider's 0-1 range.
		starSliderGame.GetComponent<UISlider>().Value = heartCurPercentage/100.0f;	
	}

	void OnPostRender()
	{
	}
}
