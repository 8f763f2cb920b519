using UnityEngine;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// State function type; both states return at once when bOnPostRender is true.
/// </summary>
public delegate void StateGameManager(bool bOnPostRender);

/// <summary>
/// Scene-wide singleton driving the race. A two-function state machine (init, playing) runs from
/// Update, and eGameState holds the in-race phase. Restart goes back through init; quit loads the
/// loading scene.
/// </summary>
public class GameManager : MonoBehaviour {
  // Singleton
  public static GameManager instance;

  // Game manager
  private StateGameManager stateMainGameInit;
  private StateGameManager stateMainGamePlaying;

  private StateGameManager currentState;
  private StateGameManager nextState;
  private bool bEnteringState;
  private bool bExitingState;
  private bool bASyncLoading;
  
  // Main camera 
  public Camera mainCamera;                            // Game camera
  public SmoothFollow mainCameraFollowCmp;             // Camera follow script
  
  // Game objects
  public GameObject[] pfbGameCar;
  public GameObject pfbAICar;                       // AI car prefab
  
  public UIPanelManager panelManager;               // Panel DPAD

  public GameObject panelDPAD;                      // Panel controls

  public SpawnPoint[] carStartPositions;            // Fwd start points for cars
  public SpawnPoint[] carReverseStartPositions;     // Rev start points for cars

  public GameObject pfbPollutionBarrel;              // Pollution barrel prefab
  public GameObject parentObjBarrels;              // Parent object for dropped pollution barrels

  public GameObject[] pfbFishShoals;                // Reference to fishshoal prefabs
  public int NumShoals = 4;                         // Number of shoals to attempt to keep on screen

  public int MaxRaceMode = 1;                       // Highest race mode reached by cycling modes

  public UIButton[] sprTrixIcons; // 0/1/2 =can/barrel/seaweed

  public TextMesh txtAchievementTitle;                     // Text placeholder for achievement popup title
  public TextMesh txtAchievementDescription;                     // Text placeholder for achievement popup description
  public GameObject sprAchievementBar;                     // Achievement popup bar
  
  public SpriteText txtCurrentLap;                     // Text placeholder for current lap number/total laps
  public SpriteText txtCurrentLapTime;                 // Text placeholder for current lap time
  public SpriteText txtCountdown;                      // Text placeholder for countdown at the start of stage
  public SpriteText txtHearts;
  public SpriteText txtCharityHearts;
  public SpriteText txtPollutionBarrels;                       // Text placeholder for destroyed pollution barrels
  public UISlider sprSpeed;                            // Speed sprite on hud which grows in height

  public GameObject sprProximityMeter;                 // Proximity meter for tutorial mode only, progress bar of nearness to AI
  public SpriteText txtProximityDistance;                 // Text placeholder for nearness to AI player

  public GameObject sprLapTime;                        // Lap time positional bar

  public GameObject sprPracticeTrackerLine;            // Practice mode positional bar
  public GameObject sprGameTrackerLine;                // Race mode positional bar

  public GameObject sprPracticeTrackerBloom;           // Practice mode positional bar, fairy bloom
  public GameObject sprGameTrackerBloom;               // Race mode positional bar, fairy bloom
  public GameObject sprGameTrackerTritannus;           // Race mode positional bar, Tritannus logo
  public PackedSprite sprGameTrackerSelkie;            // Race mode positional bar, reversed race sign

  public GameObject[] spellSprPositions;  // 0/1/2/ = spell icon slots, defines positions
  public GameObject[] spellObjects;       // 0/1/2/3/4/5 = Speed Burst/Heart Magnet/Direct Strike/Homing Spell/Shield/Auto Shield
  public GameObject[] spellPadlockObjects;     // 0/1/2 = padlocks
  public GameObject btnBarrelTrigger;
  
  // Fog: NIGHT (reversed race)
  public float m_NightFogDensity = 1.0f;
  public float m_NightFogStartDistance = 0f;
  public float m_NightFogEndDistance = 30.0f;
  public Color m_NightFogColor = new Color(5f/256f, 5f/256f, 30f/256f);
  public Material m_NightSkyBoxMaterial = null;
  // Fog: DAY
  private float m_DayFogDensity;
  private float m_DayFogStartDistance;
  private float m_DayFogEndDistance;
  private UnityEngine.Color m_DayFogColor;
  private UnityEngine.Material m_DaySkyBoxMaterial;

  // Game state
  public enum eGameState {
    GS_NULL,
    GS_COUNTDOWN,           // Get Ready, 3..2..1..
    GS_PLAYING,             // Racing
    GS_GAMEOVER,            // End screen
    GS_FADE_TO_RESTART,     // User has selected restart, fade state
    GS_FADE_TO_FRONTEND,    // User has selected quit, fade state
    GS_RACE_WON,            // Player has won the race
    GS_RACE_LOST,           // AI has won the race, or the player has not completed the race in time
    GS_TUTORIAL,            // Tutorial mode is active
    GS_CONTROLSELECTION,     // Control selection screen shown on first play
    GS_INTERSTITIAL,         // Interstitial ad is showing
  };
  private eGameState currentGameState;
  private eGameState previousGameState;
  private float gameTimer;
  
  // State
  private bool bPaused;
  private bool bRaceReversed;
  private bool bPracticeMode;
  private bool bSpeedMode;
  private int numStars;
  private float fastestLapTime;
  private int curFairy;
  private bool bNewFastestLap;
  private float StoredFastestLapTime;

  // Players
  private List<GameCar> gameCars = new List<GameCar>();

  private List<string> achievementPopupList = new List<string>();
  private float achievementPopupTimer;
  
  // Hearts and stats
  // - percentage of red hearts collected
  private float PercentageRedHearts;
  // - number of hearts in location
  private int heartsCount;
  // - number of hearts in location adjusting for other modes
  private int adjustedHeartsCount;
  // - number of sirenix hearts in location
  private int sirenixHeartsCount;
  private const int sirenixHeartValue = 20;
  // - number of pollution barrels in location
  private int pollutionBarrelsCount;
  // - number of sirenix hearts collected
  private int sirenixHeartsCollected;

  // Fish shoal stuff
  private GameObject fishShoalBase;                         // Reference to 'Shoals' parent object
  
  // Hud 
  private bool bOnScreenMessageActive;
  private float onScreenMessageTimer;
  private string onScreenMessage;
  
  // Spells
  private List<GameSpell> currentSpells = new List<GameSpell>();
  private int spellsUsedThisGame;                           // Bit flags of spells used this game
  
  // Pollution barrel dropping
  private bool bBarrelDropping;
  private float BarrelDropTimer;
  private int BarrelTrixIndex;
  
  // AI overtaking
  private bool bAIOvertakeMode;
  private float LastAIOvertakeTimer;
  private int NumAIOvertakes;
  
  void Awake () {
    instance = this;
    stateMainGameInit = MainGameInit;
    stateMainGamePlaying = MainGamePlaying;
    
    bEnteringState = true;
    bExitingState = false;
    // With bEnteringState true, the first Update runs the init state's entry branch.
    currentState = nextState = stateMainGameInit;
    
    // Store these once when we first load
    m_DayFogDensity = RenderSettings.fogDensity;
    // Captured before ConfigureRaceMode can overwrite RenderSettings, so day fog and skybox can be
    // restored after a reversed race. Awake runs before Start, which makes the first overwrite.
    m_DayFogStartDistance = RenderSettings.fogStartDistance;
    m_DayFogEndDistance = RenderSettings.fogEndDistance;
    m_DayFogColor = RenderSettings.fogColor;
    m_DaySkyBoxMaterial = RenderSettings.skybox;
  }
  
  void Start () {
    string nicetext = TextManager.GetText("INGAME_NICE");
      
    // Subscribe to popup button press events
    EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
    
    ConfigureRaceMode();
    
    // Which fairy is currently selected in the game?
    curFairy = PlayerPrefs.GetInt("GameInfo_Fairy", 0);
    // Clamped to a valid pfbGameCar index, so a stale saved fairy still spawns a car.
    if (curFairy < 0) curFairy = 0;
    if (curFairy >= pfbGameCar.Length) curFairy = pfbGameCar.Length-1;
    
    // Find scene gameobjects
    fishShoalBase = GameObject.Find("Shoals");
    
    // Current state
    currentGameState = eGameState.GS_COUNTDOWN;
    bPaused = false;
    
    // Music track
    PlayMusicTrack();
    
    // Adjust camera culling distance
    float[] layerCullDistances = new float[32];  
    // One entry per layer; 0 keeps the camera's far clip. Layer 12 culls at 60 m, layer 17 at 95
    // m.
    layerCullDistances[12] = 60.0f;  
    layerCullDistances[17] = 95.0f;
    
    int fillRate = SystemInfo.graphicsPixelFillrate;
    Debug.Log("FillRate: " + fillRate);
    int shaderModel = SystemInfo.graphicsShaderLevel;
    Debug.Log("ShaderModel: " + shaderModel);
    int numProc = SystemInfo.processorCount;
    Debug.Log("procCount: " + numProc);
    Debug.Log("procType: " + SystemInfo.processorType);
    // Layer 14 is dropped on low fill rate (-1 means unknown and is skipped), shader level 20 or
    // less, or two cores or fewer.
    if (fillRate != -1 && fillRate < 1000) { // Galaxy S(1)=464, S2(1)=1814, GalaxyTabS(1)=2656, Nexus 7(1)=897, 
      Camera.main.cullingMask &= ~(1 << 14); // Disable the transparent-zoom layer
    }
    else {
      if (shaderModel <= 20) {
        Camera.main.cullingMask &= ~(1 << 14); // Disable the transparent-zoom layer
      }
      else {
        if (numProc <= 2) { // Galaxy S(1,2) = 2, GalaxyTabS(1,2) = 2
          Camera.main.cullingMask &= ~(1 << 14); // Disable the transparent-zoom layer
        }
      }
    }
    Camera.main.layerCullDistances = layerCullDistances;
  }
  
  void ConfigureRaceMode() {
    // 0 practice, 2 speed run, any other value a normal race.
    int RaceMode = PlayerPrefs.GetInt("GameInfo_RaceMode", 0);
    bPracticeMode = (RaceMode == 0);
    bSpeedMode = (RaceMode == 2);
    // Direction 1 is reversed, which also switches to night fog and skybox.
    bRaceReversed = (PlayerPrefs.GetInt("GameInfo_TrackDirection", 0) == 1);
    
    if (bRaceReversed) {
      RenderSettings.fogDensity = m_NightFogDensity;
      RenderSettings.fogStartDistance = m_NightFogStartDistance;
      RenderSettings.fogEndDistance = m_NightFogEndDistance;
      RenderSettings.fogColor = m_NightFogColor;
      RenderSettings.skybox = m_NightSkyBoxMaterial;
    }
    else {
      RenderSettings.fogDensity = m_DayFogDensity;
      RenderSettings.fogStartDistance = m_DayFogStartDistance;
      RenderSettings.fogEndDistance = m_DayFogEndDistance;
      RenderSettings.fogColor = m_DayFogColor;
      RenderSettings.skybox = m_DaySkyBoxMaterial;
    }
    
    // Lap tracker for practice and speedrun
    sprLapTime.SetActive(bPracticeMode || bSpeedMode);
    
    if (bPracticeMode) {
      sprPracticeTrackerLine.SetActive(true);
      ((PackedSprite)sprPracticeTrackerBloom.GetComponent(typeof(PackedSprite))).PlayAnim(curFairy);
      sprGameTrackerLine.SetActive(false);
    }
    else if (bSpeedMode) {
      sprPracticeTrackerLine.SetActive(false);
      sprGameTrackerLine.SetActive(false);
    }
    else {
      sprPracticeTrackerLine.SetActive(false);
      
      if (bRaceReversed) {
        sprGameTrackerSelkie.gameObject.SetActive(true);
        sprGameTrackerSelkie.PlayAnim(TrackManager.instance.m_TrackIndex);
      } 
      else {
        sprGameTrackerSelkie.gameObject.SetActive(false);
      }
      
      ((PackedSprite)sprGameTrackerBloom.GetComponent(typeof(PackedSprite))).PlayAnim(curFairy);
      sprGameTrackerLine.SetActive(true);
    }
  }
  
  void OnDisable () {
    // Unsubcribe to popup button press events
    EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
  }
  
  void alertButtonClickedEvent( string positiveButton ) {
    Debug.Log("alertButtonClickedEvent: " + positiveButton);
    // Compares the clicked button's label with the localized yes text, so it must match the label
    // passed to showAlert.
    if (positiveButton == TextManager.GetText("POPUP_YES")) {
      Application.Quit();
    }
  }
  
  void UpdatePlaying_TutorialState() {
    // Handle tutorial if it's open
    if (TutorialPopupManager.instance.WasButtonPressed()) {
      switch (TutorialPopupManager.instance.GetButtonPressed()) {
        case 0: // OK
          TutorialPopupManager.instance.SetPanelActive(false);
          
          // Returns to the phase saved when the tutorial opened.
          currentGameState = previousGameState;
          Time.timeScale = 1f;
          break;
      }
    }
  }
  
  void UpdatePlaying_ControlSelectionState() {
    // Handle control selection if it's open
    if (ControlSystemPopupManager.instance.WasButtonPressed()) {
      switch (ControlSystemPopupManager.instance.GetButtonPressed()) {
        case 0: // OK
          ControlSystemPopupManager.instance.SetPanelActive(false);
          
          currentGameState = previousGameState;
          Time.timeScale = 1f;
          
          // The two assignments above restore and re-save the same state, so the tutorial's OK
          // later returns to the state before control selection (COUNTDOWN on first play). Cars
          // stay locked meanwhile because the countdown has not finished, even with timeScale at
          // 1.
          previousGameState = currentGameState;
          currentGameState = eGameState.GS_TUTORIAL;
          TutorialPopupManager.instance.SetPanelActive(true);
          GetHumanPlayer().UpdateControlMode();
          break;
      }
    }
  }
  
  void UpdatePlaying_PauseState() {
    // Handle pause menu if it's open
    if (PauseMenuManager.instance.WasButtonPressed()) {
      switch (PauseMenuManager.instance.GetButtonPressed()) {
      case 0: // Restart
        currentGameState = eGameState.GS_FADE_TO_RESTART;
        Time.timeScale = 1f;
        TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.5f);
        break;
      case 1: // Resume
        OnPauseButtonPressed();
        break;
      case 2: // Quit
        currentGameState = eGameState.GS_FADE_TO_FRONTEND;
        Time.timeScale = 1f;
        TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.5f);
        break;
      case 3: // Toggle tutorial
        // Must run while the state is still PLAYING or COUNTDOWN, since OnPauseButtonPressed does
        // nothing in other states. It closes the pause menu, and previousGameState then lets the
        // tutorial's OK return to the race.
        OnPauseButtonPressed();
        previousGameState = currentGameState;
        currentGameState = eGameState.GS_TUTORIAL;
        // The tutorial opened from the pause menu freezes the game; its OK restores timeScale 1.
        Time.timeScale = 0f;
        TutorialPopupManager.instance.SetPanelActive(true);
        break;
      }
    }
  }
  
  void GameOverTransition() {
    switch (GameOverMenuManager.instance.GetButtonPressed()) {
    case 0: // Restart
      currentGameState = eGameState.GS_FADE_TO_RESTART;
      Time.timeScale = 1f;
      TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.5f);
      break;
    case 1: // NextMode
      int RaceMode = PlayerPrefs.GetInt("GameInfo_RaceMode", 0);
      int TrackDirection = PlayerPrefs.GetInt("GameInfo_TrackDirection", 0);

      // Direction flips on every press. With MaxRaceMode 1 the cycle is mode 0 forward, 0 reverse,
      // 1 forward, 1 reverse, then 0 forward again; mode 2 (speed) is only reached if MaxRaceMode
      // is raised.
      TrackDirection = TrackDirection ^ 1;
      
      // Increment race mode counter... if we have just toggled from REVERSE->FORWARD that is still 
      // the same race mode, so only change at FORWARD->REVERSE
      if (TrackDirection == 0) {
        RaceMode = RaceMode + 1;
        if (RaceMode > MaxRaceMode) {
          RaceMode = 0;
        }
      }
      
      PlayerPrefs.SetInt("GameInfo_RaceMode", RaceMode);
      PlayerPrefs.SetInt("GameInfo_TrackDirection", TrackDirection);
      PlayerPrefs.Save();
      
      currentGameState = eGameState.GS_FADE_TO_RESTART;
      Time.timeScale = 1f;
      TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.5f);
      break;
    case 2: // Quit
      currentGameState = eGameState.GS_FADE_TO_FRONTEND;
      Time.timeScale = 1f;
      TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.5f);
      break;
    }
  }
  
  void UpdatePlaying_InterstitialState() {
    // Wait till ad is gone
    if (InterstitialAdManager.instance.IsShowingAd) {
    }
    else {
      // Acts on the game over button pressed before the ad.
      GameOverTransition();
    }
  }
  
  void UpdatePlaying_GameOverState() {
    // Handle button press
    if (GameOverMenuManager.instance.WasButtonPressed()) {
      // Display interstitial ad
      InterstitialAdManager.instance.ShowAd();
      GameOverMenuManager.instance.SetPanelActive(false, " ", " " , " ", -1, 0, PercentageRedHearts, 0);
      // Moving to GS_INTERSTITIAL keeps this from running again.
      currentGameState = eGameState.GS_INTERSTITIAL;
    }
    
    // Achievement popup bar animation
    if (achievementPopupList.Count > 0) {
      // Each popup gets 2 timer units at 0.65 per second, about 3.1 s. Starting at -0.35 delays
      // the first by about 0.54 s.
      achievementPopupTimer += Time.deltaTime * 0.65f;
      if (achievementPopupTimer > 0) {
        float curTime = achievementPopupTimer / 2f;
        // Past the last entry the index runs off the list and the bar is hidden.
        int listitem = (int)curTime;
        if (listitem >= 0 && listitem < achievementPopupList.Count) {
          sprAchievementBar.transform.parent.gameObject.SetActive(true);
          curTime -= listitem;
          
          float position = 50f;
          // Within a popup curTime runs 0..1. The first and last tenth slide the bar between -100
          // and 50, so it rises in and drops out.
          if (curTime < 0.1f) position -= 150f * (0.1f - curTime) * 10f;
          if (curTime > 0.9f) position -= 150f * (curTime - 0.9f) * 10f;
          
          sprAchievementBar.transform.localPosition = new Vector3(0,position,0);
          txtAchievementDescription.text = achievementPopupList[listitem];
          txtAchievementTitle.text = TextManager.GetText("ACHIEVEMENT_UNLOCKED");
        }
        else {
          sprAchievementBar.transform.parent.gameObject.SetActive(false);
        }
      } 
      else {
        sprAchievementBar.transform.parent.gameObject.SetActive(false);
      }
    }
  }
  
  void UpdatePlaying_CountdownState() {
    // Swing the camera round behind the player as the countdown runs out
    float tendRate = 0.05f;
    // Rate stays 0.05 until 0.9 s remain, then ramps linearly from 0 to 4 at 0.4 s ((0.9 - 0.4) *
    // 8) and holds. This swings the camera from the spawn pose (offset 200, distance 1.4, height
    // 0.6) to 0, 3.7 and 1.4.
    if (gameTimer < 0.4f) {
      tendRate = 4f;
    }
    else if (gameTimer < 0.9f) {
      tendRate = (0.9f - gameTimer) * 8f;
    }
    GamePlayer.DeltaTend(ref mainCameraFollowCmp.rotationOffset, 0f, 2.6f * tendRate, Time.deltaTime);
    GamePlayer.DeltaTend(ref mainCameraFollowCmp.distance, 3.7f, 2.2f * tendRate, Time.deltaTime);
    GamePlayer.DeltaTend(ref mainCameraFollowCmp.height, 1.4f, 2.2f * tendRate, Time.deltaTime);
    
    // Update game timer during countdown
    gameTimer -= Time.deltaTime;
    // Releases all cars together with the start sound and centres the accelerometer on how the
    // device is held now.
    if (gameTimer < 0f) {
      currentGameState = eGameState.GS_PLAYING;
      gameTimer = 0;
      
      SoundFXManager.instance.PlaySound(GetHumanPlayer().m_StartSound, Vector3.zero);
      
      foreach (GameCar GameCar in gameCars) {
        GamePlayer Player = GameCar.Player;
        Player.SetLocked(false);
      }
      
      // Set the accelerometer centre, as if your hand is settled straight down on the screen
      GetHumanPlayer().SetAccelerometerCentre();
      
      txtCountdown.gameObject.SetActive(false);
    }
    else {
      txtCountdown.gameObject.SetActive(true);

      float curTime = gameTimer;
      // Example: gameTimer 2.5 shows "3", 0.2 shows "1".
      int displayTime = (int)curTime + 1;
      // Rises from 0 to 1 across each displayed second. Alpha fades in over the first 0.2 and out
      // after 0.6, so at 0.8 alpha is 0.5; scale then grows from 0.5 to 1.2.
      float reduceCurTime = 1f - (curTime % 1f);
      
      float alpha = 1f;
      if (reduceCurTime < 0.2f) alpha = ((reduceCurTime) * 5);
      if (reduceCurTime > 0.6f) alpha =  ((1f - reduceCurTime) * 2.5f);
      txtCountdown.SetColor(new Color(1,1,1,alpha));
      
      reduceCurTime *= 0.7f;
      txtCountdown.transform.localScale = new Vector3(reduceCurTime+0.5f, reduceCurTime+0.5f, 0.5f);
      
      txtCountdown.Text = displayTime.ToString();
      
      txtCountdown.transform.localPosition = new Vector3(0,-200,0);
    }
    
    // Handle pause menu
    if (bPaused) {
      UpdatePlaying_PauseState();
    }
  }
   
  void UpdatePlaying_CheckFinish() {
    // Loop through players
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      int CurrentLap = Player.GetCurrentLap();
      // Practice is one lap, races three. Speed mode ignores laps and ends only when
      // SurvivalFailed is set.
      int MaxLaps = (bPracticeMode)? 1 : 3;

      // If human player, print message on screen
      if (!Player.IsAIControlled()) {
        // If speedrun, check for distance survived
        if (bSpeedMode) {
          if (Player.SurvivalFailed) {
            Player.SetAIControlled(true);
            currentGameState = eGameState.GS_RACE_LOST;
            // 1.6 s before the game over panel appears, counted down in the RACE_WON/LOST state.
            gameTimer = 1.6f;
          }
        }
        else {
          // If reached end of laps
          if (CurrentLap >= MaxLaps) {
            UpdateHeartCounters();
            
            // Update star counts here
            UpdateStarCounts();
            
            // Update stats and achievements and display achievement on screen
            UpdateStatsAchievements();
            
            // Must run after the three update calls above. They find the human through
            // GetHumanPlayer, which matches the car that is not AI controlled, and that returns
            // null once this line has run. From here on the finished human car is driven by the
            // AI.
            Player.SetAIControlled(true);
            
            sirenixHeartsCollected = Player.GetNumCharityHearts();
            
            if (Player.GetPosition() <= 1) {
              currentGameState = eGameState.GS_RACE_WON;
              
              // Display Sirenix power animation
              Player.TriggerCelebrationAnimation();
            } 
            else {
              currentGameState = eGameState.GS_RACE_LOST;
            }
            // Same 1.6 s delay before the game over panel.
            gameTimer = 1.6f;
          }
        }
      } 
      else {
      
        // The AI finishing only plays its celebration; the game state is decided when the human
        // reaches MaxLaps.
        if (CurrentLap >= MaxLaps) {
          if (Player.GetPosition() <= 1) {
            // Display Sirenix power animation
            Player.TriggerCelebrationAnimation();
          }
        }
      }
    }
  }
  
  void OnApplicationFocus(bool a_bFocus) {
    if (currentGameState == eGameState.GS_PLAYING || currentGameState == eGameState.GS_COUNTDOWN) {
      // OnPauseButtonPressed toggles, so the !bPaused test stops a focus loss from resuming a
      // paused game.
      if (!a_bFocus && !TransitionManager.instance.IsInTransition() && !bPaused) {
        OnPauseButtonPressed();
      }
    }
  }
  
  void OnApplicationPause(bool a_bPause) {
    if (currentGameState == eGameState.GS_PLAYING || currentGameState == eGameState.GS_COUNTDOWN) {
      // Runs on both pause and resume events because a_bPause is not read; the !bPaused test keeps
      // a resume from unpausing.
      if (!TransitionManager.instance.IsInTransition() && !bPaused) {
        OnPauseButtonPressed();
      }
    }
  }
  
  public void OnPauseButtonPressed() {
    if (currentGameState == eGameState.GS_PLAYING || currentGameState == eGameState.GS_COUNTDOWN) {
      if (!bPaused) {
        bPaused = true;
        // timeScale 0 freezes the countdown, spells and barrel timers, which all run on
        // Time.deltaTime.
        Time.timeScale = 0;
        
        Vector3 acc = TiltInput.instance.acceleration;
        float roll = Mathf.Atan2(-acc.y, -acc.z);
        float pitch = Mathf.Atan2(acc.x, Mathf.Sqrt(acc.y * acc.y + acc.z * acc.z));
        Debug.Log("ACC: " + acc.x + " " + acc.y + " " + acc.z + "   Roll:" + roll + "   Pitch:" + pitch);
      }
      else {
        bPaused = false;
        Time.timeScale = 1f;
      }
      
      PauseMenuManager.instance.SetPanelActive(bPaused);      
    }
  }
  
  /// <summary>
  /// Returns the last non-AI car's player, or null when there is none, including after the human is
  /// handed to AI at the finish.
  /// </summary>
  GamePlayer GetHumanPlayer() {
    GamePlayer output = null;
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      
      // Make player global
      if (!Player.IsAIControlled()) {
        output = Player;
      }
    }
    
    return output;
  }
  
  GamePlayer GetAIPlayer() {
    GamePlayer output = null;
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      
      // Make player global
      if (Player.IsAIControlled()) {
        output = Player;
      }
    }
    
    return output;
  }
  
  GameCar GetHumanPlayerCar() {
    GameCar output = null;
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      
      // Make player global
      if (!Player.IsAIControlled()) {
        output = GameCar;
      }
    }
    
    return output;
  }
  
  GameCar GetAIPlayerCar() {
    GameCar output = null;
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      
      // Make player global
      if (Player.IsAIControlled()) {
        output = GameCar;
      }
    }
    
    return output;
  }
  
  // Timetrial fastest times podium
  string TrackShortName(int trackIndex) {
    switch (trackIndex) {
    case 0: return "IO";
    case 1: return "SEM";
    case 2: return "POC";
    case 3: return "POB";
    case 4: return "T5";
    }
    
    // Unknown indexes share "DEFAULT" in analytics and achievement keys.
    return "DEFAULT";
  }
  
  void UpdateStarCounts() {
    GameCar HumanPlayer = GetHumanPlayerCar();
    GameCar AIPlayer = GetAIPlayerCar();
    
    if (HumanPlayer == null) return;
    
    int trackIndex = TrackManager.instance.m_TrackIndex;
    // Key suffix: 0 practice forward, 1 practice reversed, 2 race forward, 3 race reversed. Speed
    // mode never calls this.
    int raceMode = (bPracticeMode)? 0 : 2;
    raceMode += (bRaceReversed)? 1 : 0;
    
    string starCountKey = string.Format("GameInfo_StarCount_{0}_{1}", trackIndex, raceMode);
    
    string fastestLapKey = string.Format("GameInfo_FastestLap_{0}_{1}", trackIndex, raceMode);
    
    bNewFastestLap = false;
    StoredFastestLapTime = 0;
    if (PlayerPrefs.HasKey(fastestLapKey)) {
      float StoredFastestLap = PlayerPrefs.GetFloat(fastestLapKey);
      // Only a lower lap time replaces the stored one; the first finish on a key always stores and
      // counts as a new record.
      if (HumanPlayer.Player.GetFastestLapTime() < StoredFastestLap) {
        PlayerPrefs.SetFloat(fastestLapKey, HumanPlayer.Player.GetFastestLapTime());
        bNewFastestLap = true;
      }
    }
    else {
      PlayerPrefs.SetFloat(fastestLapKey, HumanPlayer.Player.GetFastestLapTime());
      bNewFastestLap = true;
    }
    StoredFastestLapTime = PlayerPrefs.GetFloat(fastestLapKey);

    // Percentange of red hearts collected
    PercentageRedHearts = (float)HumanPlayer.Player.GetNumHearts() / (float)adjustedHeartsCount * 100;
    // Example: 45 hearts against an adjusted count of 150 is 30%. With an adjusted count of 0,
    // float division gives Infinity, clamped here to 100, or NaN for 0 hearts, which meets no star
    // threshold.
    if (PercentageRedHearts > 100f) {
      PercentageRedHearts = 100f;
    }

    string strTrackIndex = TrackShortName(trackIndex);

    numStars = 0;
    if (bPracticeMode) {
      // For practice, we record fastest lap in the mode
      float fl = HumanPlayer.Player.GetFastestLapTime();
      fastestLapTime = fl;

      // Practice mode
      if (PercentageRedHearts >= TrackManager.instance.m_StatPracticeRedHearts3Star) {
        numStars = 3;
      }
      else if (PercentageRedHearts >= TrackManager.instance.m_StatPracticeRedHearts2Star) {
        numStars = 2;
      }
      else if (PercentageRedHearts >= TrackManager.instance.m_StatPracticeRedHearts1Star) {
        numStars = 1;
      }
      
      FlurryWrapper.Log("STARS_AWARDED_PRACTICE_" + strTrackIndex + "_" + numStars);
    } 
    else {
      // Race mode
      if (AIPlayer == null) return;
      
      // Only the sign is used: the human must not be behind the AI to earn race stars. Without an
      // AI car the method returns above and stores nothing.
      float RaceDist = HumanPlayer.LapPositionFloat - AIPlayer.LapPositionFloat;
      RaceDist *= TrackManager.instance.GetCentreSplineLength(); // convert to metres
      
      if (RaceDist >= 0 && PercentageRedHearts >= TrackManager.instance.m_StatRaceRedHearts3Star) {
        numStars = 3;
      }
      else if (RaceDist >= 0 && PercentageRedHearts >= TrackManager.instance.m_StatRaceRedHearts2Star) {
        numStars = 2;
      }
      else if (RaceDist >= 0 && PercentageRedHearts >= TrackManager.instance.m_StatRaceRedHearts1Star) {
        numStars = 1;
      }

      FlurryWrapper.Log("STARS_AWARDED_RACE_" + strTrackIndex + "_" + numStars);
    }
    
    // Get stored star count
    int starCountStored = PlayerPrefs.GetInt(starCountKey, 0);
    
    // If star count is improving, write new star count for this track
    if (numStars > starCountStored) {
      // Stored stars only rise; a worse run keeps the old count.
      PlayerPrefs.SetInt(starCountKey, numStars);
    }
  }

  // Collated hearts for the game
  void UpdateHeartCounters() {
    GamePlayer Player = GetHumanPlayer();
    if (Player == null) return;
    
    bool SpellPack = (PlayerPrefs.GetInt("GameInfo_SpellsPack", 0) == 1);
    int delta = Player.GetNumHearts();
    // The spells pack doubles the normal hearts added to the stored total; charity hearts are
    // added once.
    int deltaC = delta * (SpellPack?2:1); // Normal hearts
    
    PlayerPrefs.SetInt("GameInfo_NumHeartsCollected", PlayerPrefs.GetInt("GameInfo_NumHeartsCollected", 0) + deltaC);
    PlayerPrefs.SetInt("GameInfo_NumCharityHeartsCollected", PlayerPrefs.GetInt("GameInfo_NumCharityHeartsCollected", 0) + Player.GetNumCharityHearts());
  }
  
  void AddAchievementToStats(string AchievementName, string DisplayName) {
    // Popup text is looked up by achievement number, e.g. ACHIEVE_IO_02.
    string AchievementDescription = string.Format("ACHIEVE_IO_{0}", AchievementName);
    AchievementDescription = TextManager.GetText(AchievementDescription);

    achievementPopupList.Add(AchievementDescription );
    
    string strSaved = PlayerPrefs.GetString("GameInfo_AchievementsCollected", string.Empty);
    if (strSaved.Length > 0) {
      // Builds a comma-separated list of quoted names, e.g. "Brave-3","Accurate-3".
      strSaved = strSaved + ",\"" + DisplayName + "\"";
    }
    else {
      strSaved = strSaved + "\"" + DisplayName + "\"";
    }
    PlayerPrefs.SetString("GameInfo_AchievementsCollected", strSaved);
  }
  
  // Give achievements on the basis of how many times stats were met here
  void SetAchievement(string AchievementName, int TrackIndex, string DisplayName) {
    string strTrackIndex = TrackShortName(TrackIndex);
    string statKey = string.Format("ACHIEVE_{0}_{1}", strTrackIndex, AchievementName);
    int stat = PlayerPrefs.GetInt(statKey, 0);
    if (stat == 0) {
      // Keys use the track short name, so each achievement is awarded at most once per track;
      // indexes above 4 share the "DEFAULT" keys. DisplayName gets the 1-based track number
      // appended.
      PlayerPrefs.SetInt(statKey, 1);
      
      // Display achievement on screen
      AddAchievementToStats(AchievementName, DisplayName + "-" + (TrackIndex+1));
    }
  }
  
  int GetStat(string StatName, int TrackIndex) {
    string key = string.Format("Stat{0}_{1}", TrackIndex, StatName);
    return PlayerPrefs.GetInt(key, 0);
  }
  
  void IncrementStat(string StatName, int TrackIndex, int Value, bool bTakeHighestValue = false) {
    string key = string.Format("Stat{0}_{1}", TrackIndex, StatName);
    if (PlayerPrefs.HasKey(key)) {
      int newValue = PlayerPrefs.GetInt(key);
    
      // Star stats keep the best value instead of summing, so the ">= 3" checks mean three stars
      // were reached once in that direction.
      if (bTakeHighestValue) {
        if (Value > newValue) {
          newValue = Value;
        }
      }
      else {
        newValue += Value;
      }
      PlayerPrefs.SetInt(key, newValue);
    }
    else {
      PlayerPrefs.SetInt(key, Value);
    }
  }
  
  void LogicalORStat(string StatName, int TrackIndex, int Value) {
    string key = string.Format("Stat{0}_{1}", TrackIndex, StatName);
    if (PlayerPrefs.HasKey(key)) {
      int newValue = PlayerPrefs.GetInt(key);
      // Bits accumulate across games, so "use all spells" can be met over several races on the
      // same track.
      newValue |= Value;
      PlayerPrefs.SetInt(key, newValue);
    }
    else {
      PlayerPrefs.SetInt(key, Value);
    }
  }

  void UpdateStatsAchievements() {
    
    achievementPopupList.Clear();
    // Reset for the popup animation in UpdatePlaying_GameOverState; the negative start is its
    // initial delay.
    achievementPopupTimer = -0.35f;
    
    GamePlayer HumanPlayer = GetHumanPlayer();
    GamePlayer AIPlayer = GetAIPlayer();
    
    if (HumanPlayer == null) return;
    
    int trackIndex = TrackManager.instance.m_TrackIndex;
    
    // STATS
    if (bPracticeMode) {
      IncrementStat("NumPracticeRacesFinished", trackIndex, 1);
    }
    else {
      // Race won in forward or backward      
      IncrementStat("NumTritannusRacesFinished", trackIndex, 1);
      if (HumanPlayer.GetPosition() <= 1) {
        IncrementStat("NumTritannusRacesWon", trackIndex, 1);
        
        if (bRaceReversed) {
          IncrementStat("NumSerenaRescuesWon", trackIndex, 1);
        }
      }
    }
    
    // General stats
    IncrementStat("NumCharityHearts", trackIndex, HumanPlayer.GetNumCharityHearts());
    IncrementStat("NumPollutionBarrelsDestroyed", trackIndex, HumanPlayer.GetNumPollutionBarrels());
    
    // Amount of stars got across all tracks and all modes
    if (bPracticeMode) {
      if (bRaceReversed) {
        IncrementStat("NumPracticeStarsReverse", trackIndex, numStars, true);
      }
      else {
        IncrementStat("NumPracticeStarsForward", trackIndex, numStars, true);
      }
    }
    else {
      if (bRaceReversed) {
        IncrementStat("NumTritannusRaceStarsReverse", trackIndex, numStars, true);
      }
      else {
        IncrementStat("NumTritannusRaceStarsForward", trackIndex, numStars, true);
      }
    }
      
    if (!bPracticeMode && AIPlayer != null) {
      IncrementStat("NumTritannusHits", trackIndex, AIPlayer.GetNumTimesHitBySpell());
    }

    // Spells used this game
    LogicalORStat("NumSpellsUsed", trackIndex, spellsUsedThisGame);
    
    // ACHIEVEMENT

    // Practice 5 races finished
    if (GetStat("NumPracticeRacesFinished", trackIndex) >= 5) {
      SetAchievement("10", trackIndex, "PracticeStudent");
    }
    
    // Practice 10 races finished
    if (GetStat("NumPracticeRacesFinished", trackIndex) >= 10) {
      SetAchievement("11", trackIndex, "PracticeExpert");
    }
    
    // 3* forward and reverse - practice mode
    if (GetStat("NumPracticeStarsReverse", trackIndex) >= 3 && GetStat("NumPracticeStarsForward", trackIndex) >= 3) {
      SetAchievement("12", trackIndex, "PracticeChampion");
    }
  
    // Race won in forward or backward - 5 wins
    if (GetStat("NumTritannusRacesWon", trackIndex) >= 5) {
      SetAchievement("13", trackIndex, "RescueNovice");
    }
    
    // Reversed race won - 10 rescues
    if (GetStat("NumSerenaRescuesWon", trackIndex) >= 10) {
      SetAchievement("14", trackIndex, "RescueExpert");
    }
    
    // 3* forward and reverse - race forward and reversed
    if (GetStat("NumTritannusRaceStarsReverse", trackIndex) >= 3 && GetStat("NumTritannusRaceStarsForward", trackIndex) >= 3) {
      SetAchievement("15", trackIndex, "RescueMaster");
    }
    
    // Hit Tritannus 10x - aggression 10
    if (GetStat("NumTritannusHits", trackIndex) >= 10) {
      SetAchievement("01", trackIndex, "Accurate");
    }
    
    // Hit Tritannus 25x - aggression 25
    if (GetStat("NumTritannusHits", trackIndex) >= 25) {
      SetAchievement("02", trackIndex, "Brave");
    }

    // Used all spells - use all spells
    int AllSpells = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3) | (1 << 4) | (1 << 5);
    // Bits 0 to 5 are set in StartSpell; bit 4 is set by either shield.
    if ((GetStat("NumSpellsUsed", trackIndex) & AllSpells) == AllSpells) {
       SetAchievement("03", trackIndex, "TopOfTheClass");
    }
    
    // Collect 50 sirenix hearts
    if (GetStat("NumCharityHearts", trackIndex) >= 50) {
      SetAchievement("04", trackIndex, "ApprenticeFairy");
    }

    // Collect 100 sirenix hearts
    if (GetStat("NumCharityHearts", trackIndex) >= 100) {
      SetAchievement("05", trackIndex, "GuardianFairy");
    }
    
    // Collect 250 sirenix hearts
    if (GetStat("NumCharityHearts", trackIndex) >= 250) {
      SetAchievement("06", trackIndex, "HeroineFairy");
    }
    
    // Destroy 50 pollution barrels
    if (GetStat("NumPollutionBarrelsDestroyed", trackIndex) >= 50) {
      SetAchievement("07", trackIndex, "AntiPollution");
    }
    
    // Destroy 100 pollution barrels
    if (GetStat("NumPollutionBarrelsDestroyed", trackIndex) >= 100) {
      SetAchievement("08", trackIndex, "CleanWaters");
    }
    
    // Destroy 250 pollution barrels
    if (GetStat("NumPollutionBarrelsDestroyed", trackIndex) >= 250) {
      SetAchievement("09", trackIndex, "OceanHealer");
    }
  }
  
  public void StartSpellByType(eShoppingItemSpells spellType) {
    // Searches from the last slot, so with duplicates the highest slot wins; nothing happens if no
    // slot holds the type.
    int idx = currentSpells.Count - 1;
    for (; idx >= 0; idx--) {
      if (currentSpells[idx].Type == spellType) {
        break;
      }
    }
    // Start new spell
    if (idx >= 0) {
      StartSpell(idx);
    }
  }
  
  public void StartSpell(int SpellIndex) {
    if (SpellIndex < 0) return;
    if (SpellIndex >= currentSpells.Count) return;

    GameSpell gameSpell = currentSpells[SpellIndex];
    
    // Make sure we aren't calling on non-owned or non-valid or non-active spells
    if (gameSpell.bActive) return;
    if (!gameSpell.bValid) return;
    // A running or spent spell cannot start again until UpdateSpells refills the slot.
    if (gameSpell.NumUsesLeft <= 0) return;
    
    string SpellMethod = string.Empty;
    float Timer = 0;
    SoundFXManager.eSoundFX SoundFX = SoundFXManager.eSoundFX.FX_NO_SOUND;
    
    switch(gameSpell.Type) {
    case eShoppingItemSpells.SPEED_BURST:
      SpellMethod = "TriggerSpellSpeedBurst";
      Timer = 3;
      spellsUsedThisGame |= (1 << 0);
      
      SoundFXManager.instance.PlaySound(GetHumanPlayer().m_StartSound, Vector3.zero);
      SoundFX = SoundFXManager.eSoundFX.FX_SPEEDBURST;
      break;
    case eShoppingItemSpells.HEART_MAGNET:
      SpellMethod = "TriggerSpellHeartMagnet";
      Timer = 20;
      spellsUsedThisGame |= (1 << 1);
      SoundFX = SoundFXManager.eSoundFX.FX_HEARTMAGNET;
      break;
    case eShoppingItemSpells.MAGICAL_STRIKE:
      SpellMethod = "TriggerSpellDirectSpell";
      Timer = 3;
      spellsUsedThisGame |= (1 << 2);
      break;
    case eShoppingItemSpells.ENCHANTED_BOLT:
      SpellMethod = "TriggerSpellHomingSpell";
      Timer = 3;
      spellsUsedThisGame |= (1 << 3);
      break;
    case eShoppingItemSpells.ENERGY_SHIELD:
      SpellMethod = "TriggerSpellShield";
      Timer = 6;
      spellsUsedThisGame |= (1 << 4);
      SoundFX = SoundFXManager.eSoundFX.FX_SHIELD;
      break;
    case eShoppingItemSpells.AUTO_SHIELD:
      SpellMethod = "TriggerSpellAutoShield";
      Timer = 8;
      // Shares bit 4 with ENERGY_SHIELD, so either shield counts toward the all-spells mask of
      // bits 0 to 5.
      spellsUsedThisGame |= (1 << 4);
      SoundFX = SoundFXManager.eSoundFX.FX_SHIELD;
      break;
    case eShoppingItemSpells.SIRENIX_POWER:
      SpellMethod = "TriggerSpellPowerOfSirenix";
      Timer = 12;
      spellsUsedThisGame |= (1 << 5);
      SoundFX = SoundFXManager.eSoundFX.FX_POWEROFSIRENIX;
      SoundFXManager.instance.PlaySound(GetHumanPlayer().m_StartSound, Vector3.zero);
      break;
    }

    gameSpell.bActive = true;
    gameSpell.Timer = Timer;
    
    SoundFXManager.instance.PlaySound(SoundFX, Vector3.zero);
    
    // The spell enum value indexes spellObjects directly, so the enum order must match the array
    // order listed on spellObjects.
    UIButton uiButton = (UIButton)spellObjects[(int)gameSpell.Type].GetComponent(typeof(UIButton));
    uiButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

    // Call on human player cars
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      
      // Make player global
      if (!Player.IsAIControlled()) {
        try {
           // The trigger method is found by name at runtime. Renaming a TriggerSpell method breaks
           // only here, and the failure goes to the log instead of throwing.
           Player.GetType().InvokeMember(SpellMethod, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Player, null);
        } catch {
          Debug.Log("Error: Failed to find member script " + SpellMethod);
        }
      }
    }
  }
  
  // Called from inside Update on Button___ click detection
  public void OnButtonBarrelTrigger() {
  }
  
  // Called from inside Update on Button___ click detection
  public void OnButtonSpellSlot0() {
    StartSpell(0);
  }
  
  // Called from inside Update on Button___ click detection
  public void OnButtonSpellSlot1() {
    StartSpell(1);
  }
  
  // Called from inside Update on Button___ click detection
  public void OnButtonSpellSlot2() {
    StartSpell(2);
  }
  
  void InitFishShoals() {
    GamePlayer HumanPlayer = GetHumanPlayer();
  
    if (HumanPlayer == null) return;
    
    if (fishShoalBase == null) return;
    
    if (pfbFishShoals == null) return;
    
    if (pfbFishShoals.Length <= 0) return;
    
    // First delete any child game objects
    foreach (Transform child in fishShoalBase.transform) {
      // Destroy takes effect at the end of the frame, so these children still count this frame;
      // the loop adds NumShoals either way.
      Destroy(child.gameObject);
    }
    
    // Begin to add fish shoals randomly
    for (int i = 0; i < NumShoals; ++i) {
      AddRandomFishPrefab(HumanPlayer);
    }
  }
  
  void AddRandomFishPrefab(GamePlayer HumanPlayer) {
    // Spawns between 10 m and 100 m short of the centre spline's end, 4 m above the terrain there.
    float RandomDist = Random.Range(10f, TrackManager.instance.GetCentreSplineLength() - 100f);
    float Height = 0;
    float PerpDist = 0;
    Vector2 Point = TrackManager.instance.GetPointFromDistance(0, 0, 0f, RandomDist, PerpDist, ref Height);
    Height += 4; // Always appear at least 4m above terrain height
    Vector3 pos = new Vector3(Point.x, Height, Point.y);
    
    // Grab a random shoal prefab to spawn
    int rndNum = Random.Range(0, pfbFishShoals.Length);
    GameObject fishShoal = (GameObject)Instantiate(pfbFishShoals[rndNum], pos, Quaternion.identity);
    fishShoal.transform.parent = fishShoalBase.transform;
    ((FishShoal)fishShoal.GetComponent(typeof(FishShoal))).SetPlayer(HumanPlayer);
    ((FishShoal)fishShoal.GetComponent(typeof(FishShoal))).SetAheadOfPlayer();
  }
  
  void UpdateFishShoals() {
    if (fishShoalBase == null) return;
    
    // Only update this every so often to keep constant numbers of fish shoals
    if (fishShoalBase.transform.childCount >= NumShoals) return;
    
    // Adds at most one shoal per frame until the count is back at NumShoals.
    AddRandomFishPrefab(GetHumanPlayer());
  }
  
  void PlayMusicTrack() {
    // Choose a track to play from list
    int musicTrack = 0;
    
    if (bPracticeMode) {
      // Practice track selection
      musicTrack = PlayerPrefs.GetInt("GameInfo_LastTrackPractice", 3);
      // Practice rotates through 3, 4, 5 (last + 1, wrapping to 3); races through 0, 1, 2, so the
      // default 0 plays 1 first.
      musicTrack++;
      if (musicTrack > 5 || musicTrack < 2) musicTrack = 3;
      PlayerPrefs.SetInt("GameInfo_LastTrackPractice", musicTrack);
    }
    else {
      // Race Track selection
      musicTrack = PlayerPrefs.GetInt("GameInfo_LastTrackRace", 0);
      musicTrack++;
      if (musicTrack > 2 || musicTrack < 0) musicTrack = 0;
      PlayerPrefs.SetInt("GameInfo_LastTrackRace", musicTrack);
      
      // On track index 2 there is a 30% chance of track 6 instead; the rotation still advances.
      if (TrackManager.instance.m_TrackIndex == 2 /*POC*/ && Random.Range(0f, 100f) < 30f) {
        musicTrack = 6;
      }
    }
    
    // If we specified not to play music, reroute the volmusic parameter
    if (PlayerPrefs.GetInt("MusicOn") > 0) {
      // A missing MusicOn key reads as 0 and mutes music.
      PlayerPrefs.SetFloat("VolMusic", 1f);
    }
    else {
      PlayerPrefs.SetFloat("VolMusic", 0f);
    }
    
    // Play the track
    MusicManager.instance.PlayMusic(musicTrack);
  }
  
  void CountPickups() {
    heartsCount = 0;
    sirenixHeartsCount = 0;
    pollutionBarrelsCount = 0;
    
    // Turn on hearts
    GameObject Hearts = GameObject.Find("Hearts");
    // "Hearts", "CharityHearts" and "PollutionBarrels" must exist in the scene, as their Find
    // results are used without a null check; shells and static barrels are optional.
    foreach (Transform child in Hearts.transform) {
      HeartTrigger heartTrigger = (HeartTrigger)child.gameObject.GetComponent(typeof(HeartTrigger));
      child.gameObject.SetActive(true);
      if (heartTrigger != null)
        heartTrigger.Reset();
      heartsCount++;
    }

    // Turn on sirenix hearts
    GameObject SirenixHearts = GameObject.Find("CharityHearts");
    foreach (Transform child in SirenixHearts.transform) {
      child.gameObject.SetActive(true);
      sirenixHeartsCount++;
    }

    // Adjust heart count based on game mode
    adjustedHeartsCount = heartsCount + (sirenixHeartsCount * sirenixHeartValue);

    // Each charity heart weighs sirenixHeartValue: 100 hearts plus 3 charity hearts gives 160. In
    // practice a positive PracticeHeartMaximum caps this denominator.
    if (bPracticeMode) {
      // Limit number of hearts in practice mode
      int practiceHeartMaximum = TrackManager.instance.PracticeHeartMaximum;
      if (practiceHeartMaximum > 0) {
        if (adjustedHeartsCount > practiceHeartMaximum)
          adjustedHeartsCount = practiceHeartMaximum;
      }
    } 

    // Turn on pollution barrels
    GameObject PollutionBarrels = GameObject.Find("PollutionBarrels");
    foreach (Transform child in PollutionBarrels.transform) {
      child.gameObject.SetActive(true);
      pollutionBarrelsCount++;
    }
    
    // Reactivate polluted shells
    GameObject PollutedShells = GameObject.Find("PollutedShells");
    if (PollutedShells != null) {
      foreach (Transform child in PollutedShells.transform) {
        ShellTrigger shellTrigger = (ShellTrigger)child.gameObject.GetComponent(typeof(ShellTrigger));
        if (shellTrigger != null) {
          shellTrigger.Reset();
        }
      }
    }
    
    GameObject StaticPollutionBarrels = GameObject.Find("StaticPollutionBarrels");
    if (StaticPollutionBarrels != null) {
      foreach (Transform child in StaticPollutionBarrels.transform) {
        PollutionTrigger pollutionTrigger = (PollutionTrigger)child.gameObject.GetComponent(typeof(PollutionTrigger));
        if (pollutionTrigger != null) {
          pollutionTrigger.Reset();
        }
      }
      // Static barrels are hidden only in a reversed race.
      StaticPollutionBarrels.SetActive(bPracticeMode || bSpeedMode || !bRaceReversed);
    }
  }
  
  void UpdateHud() {
    
    if (Input.GetKeyDown(KeyCode.W)) {
      GetHumanPlayer().TriggerSpellPowerOfSirenix();
    }
    if (Input.GetKeyDown(KeyCode.E)) {
      GetHumanPlayer().TriggerSpellHomingSpell();
    }
    if (Input.GetKeyDown(KeyCode.R)) {
      GetHumanPlayer().TriggerSpellDirectSpell();
    }
    
    GameCar HumanPlayer = null;
    GameCar AIPlayer = null;
    // LapPositionFloat is refreshed for every car before the sort below.
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      
      // Make player global
      if (!Player.IsAIControlled()) {
        HumanPlayer = GameCar;
        
        // Update lap timer
        int currentLap = Player.GetCurrentLap();
        float totalLapTime = Player.GetCurrentLapTime();
        float fastestLap = Player.GetFastestLapTime();
        // Before the first lap is complete this shows the running lap time, afterwards the fastest
        // lap, as m:ss; 125.7 s shows "2:05".
        if (currentLap <= 0) {
          txtCurrentLapTime.Text = string.Format("{0}:{1:00}", (int)totalLapTime/60, (int)(totalLapTime % 60));
        }
        else {
          txtCurrentLapTime.Text = string.Format("{0}:{1:00}", (int)fastestLap/60, (int)(fastestLap % 60));
        }
        
        // Update hearts counter
        txtHearts.Text = Player.GetNumHearts() + "/" + adjustedHeartsCount.ToString();
        
        // Update sirenix hearts counter
        txtCharityHearts.Text = Player.GetNumCharityHearts() + "/" + sirenixHeartsCount.ToString();
        
        // Update pollution barrels counter
        txtPollutionBarrels.Text = Player.GetNumPollutionBarrels().ToString();
        
        // Update message board if one is waiting
        if (Player.IsMessageAvailable()) {
          bOnScreenMessageActive = true;
          onScreenMessageTimer = 0f;
          onScreenMessage = Player.ConsumeMessage();
        }
        
        // Speed burst camera zoom - NOT WITHIN COUNTDOWN PHASE
        if (currentGameState != eGameState.GS_COUNTDOWN) {
          
          float SpeedBurstActive = Player.GetSpeedBurstActive();
          if (SpeedBurstActive >= 0) {
            // Negative means no burst; otherwise 0..1, per the remap below. The first quarter
            // pushes the camera out along sin 0..pi/2 (1.57), from 3.7 to 7.7 m; the rest is
            // remapped to 0..1 and eases back to 3.7.
            if (SpeedBurstActive < 0.25f) {
              mainCameraFollowCmp.distance = 3.7f + Mathf.Sin(SpeedBurstActive * 4f * 1.57f) * 4.0f;
            }
            else {
              SpeedBurstActive -= 0.25f; // 0.25..1 -> 0..0.75
              SpeedBurstActive *= 4f * 1f/3f; // 0..0.75 -> 0..1
              mainCameraFollowCmp.distance = 3.7f + Mathf.Sin(1.57f + (SpeedBurstActive * 1.57f)) * 4.0f;
            }
            // Field of view narrows as the camera pulls back: at 7.7 m it is 60 - 4 * 1.5 = 54.
            mainCamera.fieldOfView = 60f - ((mainCameraFollowCmp.distance - 3.7f) * 1.5f);
          }
          else {
            mainCameraFollowCmp.distance = 3.7f;
            mainCamera.fieldOfView = 60f;
          }
        }
        
      }
      else {
        AIPlayer = GameCar;
      }
      
      // Lap progress used for ordering the racers
      GameCar.LapPositionFloat = Player.GetCurrentLapFloat();
    }
    
    // Sort position of racers
    gameCars.Sort(delegate (GameCar p1, GameCar p2) { return p2.LapPositionFloat.CompareTo(p1.LapPositionFloat); });

    // Update in order
    int racePosition = 1;
    // gameCars is sorted above by LapPositionFloat, highest first, so position 1 is the leader.
    // List.Sort is not stable, so cars with equal progress can swap.
    foreach (GameCar GameCar in gameCars) {
      GamePlayer Player = GameCar.Player;
      Player.SetPosition( racePosition );
      racePosition++;
    }

    // Adjust AI rubber banding
    SetRubberBandingAI(HumanPlayer, AIPlayer);

    // In speedrun and reversed race modes, drop pollution barrels ahead of the player
    if (bSpeedMode || (bRaceReversed && !bPracticeMode)) {
      // Speed mode gets both static and dropped barrels; a reversed race gets only dropped ones.
      DropRandomPollutionBarrels(HumanPlayer);
      UpdatePollutionBarrels(HumanPlayer);
    }
    
    // Render bar
    UpdatePositionBar(HumanPlayer, AIPlayer);
  }
  
  void UpdateOnScreenMessage() {
    if (bOnScreenMessageActive) {
      // A message lasts about 0.83 s (1 / 1.2) with the countdown's fade and grow, and reuses
      // txtCountdown at y -150.
      onScreenMessageTimer += Time.deltaTime * 1.2f;
      if (onScreenMessageTimer > 1f) {
        bOnScreenMessageActive = false;
        txtCountdown.gameObject.SetActive(false);
      } 
      else {
        txtCountdown.gameObject.SetActive(true);

        // Animation
        float alpha = onScreenMessageTimer;
        float endAlpha = 1f;
        if (alpha < 0.2f) endAlpha = alpha * 5;
        if (alpha > 0.6f) endAlpha =  ((1f - alpha) * 2.5f);
        txtCountdown.SetColor(new Color(1, 1, 1, endAlpha));
        
        alpha *= 0.7f;
        txtCountdown.transform.localScale = new Vector3(alpha + 0.5f, alpha + 0.5f, 0.5f);
        
        // Render
        txtCountdown.transform.localPosition = new Vector3(0, -150, 0);
        txtCountdown.Text = onScreenMessage;
      }
    }
  }
  
 	void Update () {
    // update stuff
    playarea.instance.Update();
    // States are called every frame with false.
    currentState(false);
    
    // Quit game option for android
    if (Input.GetKeyDown(KeyCode.Escape)) {
      // OnApplicationPause ignores its argument, so this pauses a running race or countdown before
      // the quit alert opens, unless already paused.
      OnApplicationPause(false);
      EtceteraAndroid.showAlert(TextManager.GetText("MSG_QUITGAME"), TextManager.GetText("MSG_QUITGAME_CONFIRMATION"), TextManager.GetText("POPUP_YES"), TextManager.GetText("POPUP_NO"));
    }
  }
  
  public void OnPostRender () {
  }
  
  private void ChangeState (StateGameManager newState) {
    // The swap happens on the next call of the current state, which sees bExitingState and
    // installs nextState.
    nextState = newState;
    bEnteringState = false;
    bExitingState = true;
  }
  
  // Initialise content
  void MainGameInit (bool bOnPostRender) {
    if (bOnPostRender) return;
    
  	if (bEnteringState) {
      bEnteringState = false;
      
      // Init spans three frames: this one configures the mode and prepares splines, the next
      // spawns cars and queues the playing state, the third swaps state.
      ConfigureRaceMode();
      TrackManager.instance.PrepareSplines();
  	}
  	else if (!bExitingState) {
      // Show HUD overlay
      panelManager.BringIn("PanelDPAD");

      // Everything reset here is per race, since restarts come back through this state.
      bPaused = false;
      bBarrelDropping = false;
      bAIOvertakeMode = false;
      LastAIOvertakeTimer = 0;
      NumAIOvertakes = 0;
      BarrelDropTimer = 0;
      spellsUsedThisGame = 0;
      numStars = 0;
      
      // Spells for power ups
      InitSpells();
      
      // Hide trix icons
      for (int i = 0; i < sprTrixIcons.Length; i++) {
        sprTrixIcons[i].gameObject.SetActive(false);
      }
      
      // Setup Players
      SpawnPoint[] Spawns = carStartPositions;
      if (bRaceReversed)
        Spawns = carReverseStartPositions;
      foreach (SpawnPoint spawn in Spawns) {
        // If practice mode, there is no AI player at all
        if (bPracticeMode && spawn.spawnType == SpawnPoint.eSpawnType.ST_AI_PLAYER) {
          // Practice has no AI car, so GetAIPlayer and GetAIPlayerCar return null there.
          continue;
        }
        
        Vector3 posStart = spawn.gameObject.transform.position;
        GameObject newCar = (GameObject)Instantiate(spawn.spawnType == SpawnPoint.eSpawnType.ST_AI_PLAYER ? pfbAICar : pfbGameCar[curFairy], posStart, spawn.gameObject.transform.rotation);
        
        GamePlayer newPlayer = (GamePlayer)newCar.GetComponent(typeof(GamePlayer));
        newPlayer.m_RotationY = spawn.gameObject.transform.eulerAngles.y;
        
        if (spawn.spawnType == SpawnPoint.eSpawnType.ST_AI_PLAYER) {
          newPlayer.SetAIControlled(true);
        } 
        else {
          newPlayer.SetAIControlled(false);
          
          mainCameraFollowCmp.target = newCar.transform;
          mainCameraFollowCmp.rotationOffset = 200f;
          mainCameraFollowCmp.distance = 1.4f;
          mainCameraFollowCmp.height = 0.6f;
          mainCameraFollowCmp.UpdateCamPos(true);
          mainCamera.fieldOfView = 60f;
        }
        // All cars stay locked until the countdown reaches zero.
        newPlayer.SetLocked(true);
        
        GameCar gameCar = new GameCar();
        gameCar.Player = newPlayer;
        gameCar.Position = 0;
        gameCars.Add(gameCar);
      }
      
      // Log the game
      int trackIndex = TrackManager.instance.m_TrackIndex;
      string strRaceMode = (bPracticeMode) ? "TIMETRIAL": "RACE";
      string strDirection = (bRaceReversed) ? "REVERSE" : "FORWARD";
      string strTrackIndex = TrackShortName(trackIndex);
      
      FlurryWrapper.Log("GAMESTART_" + strTrackIndex + "_" + strRaceMode + "_" + strDirection);
      
      // Init fish
      InitFishShoals();
      
      // Green light!
      currentGameState = eGameState.GS_COUNTDOWN;
      // Three seconds of countdown; the digit shown is (int)timer + 1, so 3, 2, 1.
      gameTimer = 3f;
      
      // Setup hearts and pollution barrels
      CountPickups();
      
      // One HUD pass so positions and counters are filled before the first frame shown.
      UpdateHud();
      
      ChangeState(stateMainGamePlaying);
      
      TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
  	}
  	else {
      bEnteringState = true;
      bExitingState = false;
      currentState = nextState;
  	}
  }
  
  void MainGamePlaying (bool bOnPostRender) {
    if (bOnPostRender) return;
    
  	if (bEnteringState) {
      bEnteringState = false;
      
      // Show control system first if need be!
      bool bShowFirstLogin = false;
      if (!PlayerPrefs.HasKey("ControlPopupShown")) {
        bShowFirstLogin = true;
        // Written at once, so the control popup shows only on the first game even if that game is
        // quit.
        PlayerPrefs.SetInt("ControlPopupShown", 1);
      }
      
      if (bShowFirstLogin) {
        previousGameState = currentGameState;
        currentGameState = eGameState.GS_CONTROLSELECTION;
        // Unlike the tutorial from the pause menu, the game is not frozen here.
        Time.timeScale = 1f;
        ControlSystemPopupManager.instance.SetPanelActive(true);
      }
  	}
  	else if (!bExitingState) {
  	  switch (currentGameState) {
  	  case eGameState.GS_COUNTDOWN:
  	    UpdatePlaying_CountdownState();
  	    break;
  	  case eGameState.GS_PLAYING:
  	    UpdateHud();
  	    UpdateOnScreenMessage();
  	    UpdateSpells();
        UpdateFishShoals();
  	    UpdatePlaying_CheckFinish();

  	    // Handle pause menu
  	    if (bPaused) {
          UpdatePlaying_PauseState();
  	    }
  	    break;
  	  case eGameState.GS_TUTORIAL:
  	    UpdatePlaying_TutorialState();
  	    break;
  	  case eGameState.GS_CONTROLSELECTION:
  	    UpdatePlaying_ControlSelectionState();
  	    break;
  	  case eGameState.GS_RACE_WON:
  	  case eGameState.GS_RACE_LOST:
  	    UpdateOnScreenMessage();
        if (gameTimer > 0) {
          gameTimer -= Time.deltaTime;

          // If the game timer has ticked, showup the game over display
          if (gameTimer <= 0f) {
            gameTimer = 0f;
            
            // Practice always counts as won for the panel and the analytics event.
            bool RaceWon = ((bPracticeMode) || (currentGameState == eGameState.GS_RACE_WON));
            
            string strFastest = string.Empty;
            string strBest = string.Empty;
            string strTitle = string.Empty;
            int trackname = 0;
            if (bPracticeMode) {
              float fl = fastestLapTime;
              strFastest = string.Format("{0}:{1:00}", (int)fl/60, (int)(fl % 60));
              
              // The cast binds before %, giving the same m:ss as above for positive times.
              strBest = string.Format("{0}:{1:00}", (int)StoredFastestLapTime/60, (int)StoredFastestLapTime % 60);
              strBest = "<color=yellow>" + TextManager.GetText("BEST_TIME") + "</color> " + strBest;
                     
              strTitle = (bNewFastestLap) ? "BEST_TIME_EVER" : "YOUR_TIME";
            }
            else {
              if (RaceWon) {
                // A win passes track index + 2 to the panel, a loss passes 1.
                trackname = TrackManager.instance.m_TrackIndex + 2;
                strTitle = "INGAME_WON";
              }
              else {
                trackname = 1;
                strTitle = "INGAME_LOST";
              }
            }
            
            GameOverMenuManager.instance.SetPanelActive(true, TextManager.GetText(strTitle), strFastest, strBest, numStars, trackname, PercentageRedHearts, sirenixHeartsCollected);
            if (RaceWon) {
              int trackIndex = TrackManager.instance.m_TrackIndex;
          
              int raceMode = PlayerPrefs.GetInt("GameInfo_RaceMode", 0);
              string strRaceMode = (raceMode == 0) ? "TIMETRIAL": "RACE";
              
              int raceDirection = PlayerPrefs.GetInt("GameInfo_TrackDirection", 0);
              string strDirection = (raceDirection == 1) ? "REVERSE" : "FORWARD";
              
              string strTrackIndex = TrackShortName(trackIndex);
              
              FlurryWrapper.Log("GAMEWON_" + strTrackIndex + "_" + strRaceMode + "_" + strDirection);
            }
          }
        }
        else {
          UpdatePlaying_GameOverState();
        }
        break;
      case eGameState.GS_INTERSTITIAL:
        UpdatePlaying_InterstitialState();
        break;
  	  case eGameState.GS_FADE_TO_RESTART:
  	    // Waits for the fade-out; cars are destroyed here and spawned again by the init state.
  	    if (!TransitionManager.instance.IsInTransition()) {
          // Delete player, AI and track
          foreach (GameCar GameCar in gameCars) {
            Destroy(GameCar.Player.gameObject);
            GameCar.Player = null;
          }
          // gameCars must be empty before init adds new cars, since the Get...Player helpers
          // return the last match.
          gameCars.Clear();
          
          PauseMenuManager.instance.SetPanelActive(false);
          GameOverMenuManager.instance.SetPanelActive(false, " ", " ", " ", -1, 0, PercentageRedHearts, 0);
          ChangeState(stateMainGameInit);
          
          PlayMusicTrack();
        }
  	    break;
  	  case eGameState.GS_FADE_TO_FRONTEND:
  	    if (!TransitionManager.instance.IsInTransition()) {
          PlayerPrefs.SetString("GameInfo_LoadingScene", "MainMenu");
          Application.LoadLevel("LoadingScreen");
        }
  	    break;
  	  }
  	}
  	else {
      bEnteringState = true;
      bExitingState = false;
      currentState = nextState;
  	}
  }
  
  // Render game elements to screen
  void UpdatePositionBar(GameCar HumanPlayer, GameCar AIPlayer) {
  
    if (HumanPlayer == null) return;
    
    if (bPracticeMode) {
      // Update lap completion tracker
      float x = HumanPlayer.LapPositionFloat;
      x = Mathf.Clamp(x, 0f, 1f);
      
      // Practice is one lap: 0..1 maps to -208..208.
      sprPracticeTrackerBloom.transform.localPosition = new Vector3((x * 416f) - 208f, 0, -0.1f);
    }
    else {
      
      // Who is on top for z-ordering
      bool bIsHuman1st = true;
      // The two markers swap z -0.1 and -0.2 depending on who leads, so the overlap order follows
      // the lead.
      float x2 = 0;
      if (AIPlayer != null) {
        x2 = AIPlayer.LapPositionFloat;
        if (x2 > HumanPlayer.LapPositionFloat) bIsHuman1st = false;
        // The AI marker is drawn at three times its real gap: human 1.0 and AI 1.1 put the AI at
        // 1.3.
        x2 = x2 + (x2 - HumanPlayer.LapPositionFloat) * 2;
      }
      
      // LapPositionFloat counts laps, so three laps span the bar; x 0..1 maps to -264..264 across
      // its 528 width.
      float x = HumanPlayer.LapPositionFloat / 3f; // only 1x bar for 3 laps
      x = Mathf.Clamp(x, 0f, 1f);
      
      sprGameTrackerBloom.transform.localPosition = new Vector3((x * 528f) - 264f, 25, (bIsHuman1st)? -0.1f : -0.2f);
      
      if (AIPlayer != null) {
        x = x2 / 3; // only 1x bar for 3 laps
        x = Mathf.Clamp(x, 0f, 1f);
        
        sprGameTrackerTritannus.transform.localPosition = new Vector3((x * 528f) - 264f, -25, (bIsHuman1st)? -0.2f : -0.1f);
      }
    }
  }
  
  void UpdateProximityMeter(GameCar HumanPlayer, GameCar AIPlayer) {
  
    if (HumanPlayer == null) return;
    
    if (AIPlayer == null) return;
    
    // Only for tutorial mode, for showing the nearness to AI
    float x = AIPlayer.LapPositionFloat - HumanPlayer.LapPositionFloat;
    if (x >= 0) {
      sprProximityMeter.SetActive(false);
    }
    else {
      x *= TrackManager.instance.GetCentreSplineLength(); // convert to metres
      
      txtProximityDistance.Text = "" + -((int)(x)) + "m";
      sprProximityMeter.SetActive(true);
      
      // Special
      float x2 = AIPlayer.Player.GetPerpDistance() - HumanPlayer.Player.GetPerpDistance();
      x2 *= 40;
      sprProximityMeter.transform.position = new Vector3(x2, -240, 0);
    }
  }
  
  void SetRubberBandingAI(GameCar HumanPlayer, GameCar AIPlayer) {
  
    if (HumanPlayer == null) return;
    
    if (AIPlayer == null) return;
    
    // Gap in laps, AI minus human: positive when the AI leads.
    float x = AIPlayer.LapPositionFloat - HumanPlayer.LapPositionFloat;
    
    // If we are in the middle of an AI overtake positional awareness mode, disregard other calcs
    if (bAIOvertakeMode) {
      // While overtaking, the AI runs at 1.47, above the 1.34 catch-up rate.
      AIPlayer.Player.SetRubberBandingMultiplier(1.47f); // slightly faster than Putt
      // Overtake mode ends only once the AI leads by more than 0.0125 laps; the early return skips
      // the timer and the normal banding while it lasts.
      if (x > 1.25f * 0.01f) { // Overtaken by 20.83m
        bAIOvertakeMode = false;
      }
      return;
    }
    
    // Start timer for overtaking AI mode
    if (x < 1f * 0.01f) { // within 16.7m
      LastAIOvertakeTimer += Time.deltaTime;
      
      bool bExhaustedCheats = (NumAIOvertakes >= 4 && !bSpeedMode);
      // The timer grows only while the AI is less than 0.01 laps ahead or is behind, and resets
      // only when an overtake starts. No overtake starts from 2.7 laps onward, and outside speed
      // mode at most four per race.
      if (LastAIOvertakeTimer > 11f && !bExhaustedCheats && HumanPlayer.LapPositionFloat < 2.7f && Time.deltaTime > 0f) { // At most 4 overtakes
        float RandomWhim = 1.0f / Time.deltaTime;
        // Frame-rate independent chance. The range is 0..5.9/deltaTime, so each frame succeeds
        // with probability 4*deltaTime/5.9, about 0.68 times per second. At 30 fps the range is
        // 0..177 and a frame hits about 2.3% of the time. The deltaTime > 0 test keeps the
        // division defined while timeScale is 0.
        if (Random.Range(0.0f, RandomWhim * 5.9f) < 4) {
          bAIOvertakeMode = true;
          LastAIOvertakeTimer = 0;
          NumAIOvertakes++;
        }
      }
    }
    
    // Adjust rubber banding
    if (x > 7.5f * 0.01f) { // if AI is more than 125m in front of player, slow AI down a bit
      
      // Worked example: x = 0.10 is 0.025 past the threshold, times 13.3333 gives 0.333, so the AI
      // runs at 0.667. The cap limits the scaled value to 1, and the floor below keeps the
      // multiplier at no less than 0.2.
      x -= 7.5f * 0.01f;
      if (x > 7.5f * 0.01f) x = 7.5f * 0.01f; // Max 7.5% difference
      x *= 13.3333f; // Up to maximum of 1 by scaling this section from 0 to 7.5
      
      float ratio = 1f - x;
      if (ratio < 0.2f) ratio = 0.2f;
      AIPlayer.Player.SetRubberBandingMultiplier(ratio);
    }
    else if (x < -3.0f * 0.01f) { // if AI is more than 50m behind of player, ramp up a bit
      // More than 0.03 laps behind, the AI speeds up to 1.34.
      AIPlayer.Player.SetRubberBandingMultiplier(1.34f); // slightly faster than Putt
    }
    else {
      AIPlayer.Player.SetRubberBandingMultiplier(1f);
      // Only between 0.008 and 0.075 laps ahead does the AI fire backwards; further ahead it is
      // being slowed instead.
      if (x > 0.8f * 0.01f && Time.deltaTime > 0f) { // if AI is more than 11.7m in front of player, attempt to shoot homing spell backwards
        float RandomWhim = 1.0f / Time.deltaTime;
        // Same scaling as the overtake roll with 0.5 in place of 4: about 0.085 tries per second
        // while the AI stays in this band.
        if (Random.Range(0.0f, RandomWhim * 5.9f) < 0.5f) {
          // StartSpellByType then looks in the human's spell slots; the shield only starts if a
          // valid slot holds AUTO_SHIELD idle with a use left.
          AIPlayer.Player.TriggerHomingSpellReverse();
          
          // Also use some defense against spells
          StartSpellByType(eShoppingItemSpells.AUTO_SHIELD);
        }
      }
    }
  }
  
  void DropRandomPollutionBarrels(GameCar HumanPlayer) {
    if (bBarrelDropping) return;
    
    if (HumanPlayer == null) return;
    
    if (pfbPollutionBarrel == null || parentObjBarrels == null) return;
    
    // Up to 11 dropped barrels (the check is > 10) can exist before dropping stops.
    if (parentObjBarrels.transform.childCount > 10) return;
    
    if (Time.deltaTime <= 0) return;
    
    float RandomWhim = 1.0f / Time.deltaTime;
    // Same roll as the AI overtake: a drop is attempted on about 4*deltaTime/5.9 of frames,
    // roughly 0.68 times per second of play.
    if (Random.Range(0.0f, RandomWhim * 5.9f) > 4) return;
    
    // If player is going too slow, ignore
    if (HumanPlayer.Player.GetCurrentSpeedWithBoost() < 0.35f) return;
    
    float OutHeight = 0;
    // Scheduling looks 44 m ahead; the actual drop point is chosen again when the barrel falls.
    float FwdDist = 44f;
    float PerpDist = 0;
    Vector2 Point = HumanPlayer.Player.GetLookaheadPoint(FwdDist, PerpDist, ref OutHeight);
    Vector3 Centre = new Vector3(Point.x, OutHeight + 3, Point.y);
    
    // Only drop where nothing on layer 10 is overhead
    RaycastHit hit;
    // Casts 20 m straight up from 3 m above the lookahead point, against layer 10 only; a drop is
    // scheduled only when nothing is overhead.
    if (!Physics.Raycast(Centre, Vector3.up, out hit, 20f, (1 << 10))) {
      bBarrelDropping = true;
      // Starting at -1 gives one second of Trix warning before the barrel falls as the timer
      // crosses zero.
      BarrelDropTimer = -1f;
      // 0..2 inclusive, one of the three Trix icons; UpdatePollutionBarrels needs at least three.
      BarrelTrixIndex = Random.Range(0, 3);
      
      // Trix announce sound
      SoundFXManager.instance.PlaySound(SoundFXManager.eSoundFX.FX_TRIX, new Vector3(0f, 0f, 0f));
    }
  }
  
  void UpdatePollutionBarrels(GameCar HumanPlayer) {
    if (!bBarrelDropping) return;
    
    // Drop the barrel once the timer crosses zero
    float oldTimer = BarrelDropTimer;
    BarrelDropTimer += Time.deltaTime;
    // Testing the crossing rather than the sign drops exactly one barrel per cycle.
    if (oldTimer < 0f && BarrelDropTimer >= 0f) {
      float OutHeight = 0;
      // The point is picked again, 28 to 44 m ahead and up to 3 m sideways, and rechecked. If
      // covered, no barrel falls, but the cycle still runs to its end.
      float FwdDist = Random.Range(28f,44f);
      float PerpDist = Random.Range(-3f, 3f);
      Vector2 Point = HumanPlayer.Player.GetLookaheadPoint(FwdDist, PerpDist, ref OutHeight);
      Vector3 Centre = new Vector3(Point.x, OutHeight + 3, Point.y);
      
      // Only drop where nothing on layer 10 is overhead
      RaycastHit hit;
      if (!Physics.Raycast(Centre, Vector3.up, out hit, 20f, (1 << 10))) {
        // Spawned 23 m above the track surface (3 + 20) and pushed down.
        Centre.y += 20f;
        GameObject newBarrel = (GameObject)Instantiate(pfbPollutionBarrel, Centre, Quaternion.identity);
        newBarrel.transform.parent = parentObjBarrels.transform;
        
        Rigidbody rigidBody = newBarrel.GetComponent<Rigidbody>();
        rigidBody.AddForce(new Vector3(0,-165f,0));
        rigidBody.AddTorque(new Vector3(Random.Range(-30f,30f),Random.Range(-30f,30f),Random.Range(-30f,30f)));
        
        // Barrel dropped sound
        SoundFXManager.instance.PlaySound(SoundFXManager.eSoundFX.FX_BARRELDROPPED, new Vector3(0f, 0f, 0f));
      }
    }
    
    // GUARD: Just in case
    if (sprTrixIcons.Length < 3) return;
    
    // Finished timer
    if (BarrelDropTimer > 5f) {
      // Ends above 5, six seconds after scheduling, since the timer started at -1.
      bBarrelDropping = false;
      sprTrixIcons[BarrelTrixIndex].gameObject.SetActive(false);
    } 
    else {
      sprTrixIcons[BarrelTrixIndex].gameObject.SetActive(true);
      // curTime runs 0..6 over the cycle. The icon fades in for 0.25, holds, fades out from 2.75
      // to 3, then stays at alpha 0 until the cycle ends and another drop can start.
      float curTime = BarrelDropTimer + 1f;
      float alpha = 1f;
      if (curTime < 0.25f) alpha = ((curTime) * 4);
      if (curTime > 2.75f) alpha =  ((3f - curTime) * 4);
      if (alpha < 0f) alpha = 0f;
      sprTrixIcons[BarrelTrixIndex].SetColor(new Color(1, 1, 1, alpha));
    }
  }
  
  void InitSpells() {
    // If the arrays are short the previous spells remain, as the list is not cleared.
    if (spellSprPositions.Length < 3) { // 3 spell slots only
      Debug.Log("Need to set up spellSprPositions in GameManager - should be 3!");
      return;
    }
    
    if (spellObjects.Length < 6) { // 6 magic sprites
      Debug.Log("Need to set up spellObjects in GameManager - should be 6!");
      return;
    }

    if (spellPadlockObjects.Length < 3) { // 3 padlocks
      Debug.Log("Need to set up spellPadlockObjects in GameManager - should be 3!");
      return;
    }
    
    currentSpells.Clear();
    int numSlots = GetNumSpellSlots();
    for (int i = 0; i < numSlots; i++) {
      GameSpell spell = new GameSpell();
      
      eShoppingItemSpells thisOne = eShoppingItemSpells.NULL;
      bool bFound = GetNextAvailableSpell(ref thisOne);

      spell.bValid = bFound;
      if (bFound) {
        spell.Type = thisOne;
      }
      spell.bActive = false;
      spell.Timer = 0;
      // Each slot allows one cast; UpdateSpells refills it when the timer ends.
      spell.NumUsesLeft = 1;
      currentSpells.Add(spell);
    }
    
    UpdateSpellRenderIcons(true, numSlots);
  }

  // Number of spell slots, none in practice mode
  int GetNumSpellSlots() {
    int numSlots = 3;
    // Practice has no spell slots; UpdateSpellRenderIcons then hides every icon and padlock.
    if (bPracticeMode) numSlots = 0;
    return numSlots;
  }
  
  // Pick a random spell from the inventory that is not already in a slot
  bool GetNextAvailableSpell(ref eShoppingItemSpells OutType) {
    List<eShoppingItemSpells> availableSpells = new List<eShoppingItemSpells>();
    // Possible spells
    if (InventoryManager.Instance != null) {      
      // Casts 0 to 6 to the enum; the inventory item name is the enum's ToString.
      for (int i = 0; i < 7; i++) {
        eShoppingItemSpells thisOne = (eShoppingItemSpells)i;
        if (InventoryManager.Instance.GotEnough(thisOne.ToString(), 1)) {
          
          // Check we don't have this one already in the list
          bool bFound = false;
          foreach (GameSpell test in currentSpells) {
            
            // Only valid slots reserve a type, so a slot being refilled does not block its own
            // type.
            if (test.Type == thisOne && test.bValid) {
              bFound = true;
              break;
            }
          }
          
          if (!bFound) {
            availableSpells.Add(thisOne);
          }
        }
      }
    }
    
    // False with NULL when the inventory offers nothing new; the slot then shows a padlock.
    OutType = eShoppingItemSpells.NULL;
    if (availableSpells.Count == 0) {
      return false;
    }
    
    // pick randomly out of the spells
    int rand = Random.Range(0, availableSpells.Count);
    OutType = availableSpells[rand];
    return true;
  }

  void DecrementInventorySpell(eShoppingItemSpells Type) {
    string NameID = Type.ToString();
    if (InventoryManager.Instance.GotEnough(NameID, 1)) {
      InventoryManager.Instance.Deduct(NameID, 1);
      InventoryManager.Instance.Save();
      
      FlurryWrapper.Log("SPELL_USED_" + NameID);
    }
  }
  
  void UpdateSpellRenderIcons(bool bSwitchToActiveState, int SpellSlots) {
    // Disable spells icons
    for (int k = 0; k < spellObjects.Length; k++) {
      spellObjects[k].SetActive(false);
      
      UIButton itemButton = (UIButton)spellObjects[k].GetComponent(typeof(UIButton));
      // Only the full reset restores button states.
      if (bSwitchToActiveState) {
        itemButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
      }
    }

    // Padlocks and positions always assume three slots, matching the length checks in InitSpells.
    int numSlots = 3; // Always have three slots
    
    // Disable all padlocks
    for (int k = 0; k < numSlots; k++) {
      spellPadlockObjects[k].SetActive(false);
    }
    
    if (SpellSlots == 0) return;
    
    // Turn on spell-icon sprites
    for (int k = 0; k < numSlots; k++) {
      if (k < SpellSlots) {
        // Turn on spell icon
        GameObject spellIcon = spellObjects[(int)currentSpells[k].Type];
        
        // The buttons call OnButtonSpellSlot0..2 by name, so those method names must stay in step
        // with the slot index k.
        if (currentSpells[k].bValid) {
          spellIcon.transform.position = spellSprPositions[k].transform.position;
          spellIcon.SetActive(true);
          ((UIButton)spellIcon.GetComponent(typeof(UIButton))).methodToInvoke = "OnButtonSpellSlot" + k;
          ((UIButton)spellIcon.GetComponent(typeof(UIButton))).scriptWithMethodToInvoke = this;
        } 
        else {
          spellPadlockObjects[k].SetActive(true);
          spellPadlockObjects[k].transform.position = spellSprPositions[k].transform.position;
          ((UIButton)spellPadlockObjects[k].GetComponent(typeof(UIButton))).scriptWithMethodToInvoke = null;
        }
      } 
      else {
        // Turn on spell padlock
        spellPadlockObjects[k].SetActive(true);
        spellPadlockObjects[k].transform.position = spellSprPositions[k].transform.position;
        ((UIButton)spellPadlockObjects[k].GetComponent(typeof(UIButton))).scriptWithMethodToInvoke = null;
      }
    }
  }

  void UpdateSpells() {

    // Update timer on spell durations
    foreach (GameSpell spell in currentSpells) {
      // Timers run only in the playing state, so they stop while paused and in other phases.
      if (spell.bActive && spell.bValid) {
        spell.Timer -= Time.deltaTime;
        
        // Spell has run out
        if (spell.Timer <= 0) { // SPELL GONE
          // Re-enabled here after StartSpell disabled it.
          UIButton itemButton = (UIButton)spellObjects[(int)spell.Type].GetComponent(typeof(UIButton));
          itemButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
          
          // Cleared before the search so GetNextAvailableSpell does not count this slot's own type
          // as taken; the spent type can come back if the inventory still holds one. The inventory
          // is charged here, when the timer runs out, not when the spell is cast.
          spell.bValid = false;
          // Spell used up!  Decrement user Inventory by one...
          DecrementInventorySpell(spell.Type);
        
          // And get a new random one instead
          eShoppingItemSpells thisOne = eShoppingItemSpells.NULL;
          bool bFound = GetNextAvailableSpell(ref thisOne);
    
          spell.bValid = bFound;
          if (bFound) {
            spell.Type = thisOne;
          }
          spell.bActive = false;
          spell.Timer = 0;
          spell.NumUsesLeft = 1;
          
          // Passing false leaves button control states alone, so spells still running in other
          // slots stay DISABLED.
          UpdateSpellRenderIcons(false, GetNumSpellSlots());
        }
      }
    }
  }
}
