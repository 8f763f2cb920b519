// The "Track1".."Track5" scenes: one race track each (TrackManager.m_TrackIndex 0..4), its
// cameras, managers, car prefabs, spawn points, HUD, menus and popups, and the pickups placed
// along the track's centre spline (read from the same LevelsGameSplines data the game reads).
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// index runs 0 to 4 and picks both TrackManager.m_TrackIndex and the LevelsGameSplines
		/// data that the spawn points and pickups are placed from.
		/// </summary>
		static void Track( int index )
		{
			Transitions();
			Build.Add<TiltInput>( "TiltInput" );
			GameObject gameCamera = Build.Obj( "GameCamera" );
			// MainCamera is the tag that Unity's Camera.main looks for.
			gameCamera.tag = "MainCamera";
			Camera camera = gameCamera.AddComponent<Camera>();
			SmoothFollow follow = gameCamera.AddComponent<SmoothFollow>();
			// The HUD and the race menus are built under this camera, so touch can find a Camera
			// above them.
			GameObject guiCamera = Build.Obj( "pfbGUICamera" );
			guiCamera.AddComponent<Camera>();

			GameObject managers = Build.Obj( "Managers" );
			TrackManager track = managers.AddComponent<TrackManager>();
			track.m_TrackIndex = index;
			MusicManager music = managers.AddComponent<MusicManager>();
			music.m_AudioPlayback = managers.AddComponent<AudioSource>();
			// Seven race clips, RaceMusic0 to RaceMusic6.
			music.m_Tracks = new AudioClip[ 7 ];
			for( int i = 0; i < 7; i++ ) music.m_Tracks[ i ] = Build.Clip( "RaceMusic" + i );
			SoundFXManager sounds = managers.AddComponent<SoundFXManager>();
			// Makes one entry for each eSoundFX value, in enum order, with a sound prefab named
			// after that value, so a value added to the enum gets its entry here too.
			Array fx = Enum.GetValues( typeof( SoundFXManager.eSoundFX ) );
			sounds.pfbSounds = new SoundFXManager.SoundEntry[ fx.Length ];
			for( int i = 0; i < fx.Length; i++ )
				sounds.pfbSounds[ i ] = new SoundFXManager.SoundEntry { Type = (SoundFXManager.eSoundFX)fx.GetValue( i ), pfbSound = Sound( fx.GetValue( i ).ToString() ) };

			GameObject hud = Build.Obj( "HUD", guiCamera );
			GameObject dpad = Build.Obj( "PanelDPAD", hud );
			GameManager gm = managers.AddComponent<GameManager>();
			gm.mainCamera = camera;
			gm.mainCameraFollowCmp = follow;
			// Six player boat prefabs, one for each eFairy value 0 to 5 and named Fairy plus the
			// value's name, all tagged HumanPlayer. The single AI boat is tagged Player.
			gm.pfbGameCar = new GameObject[ 6 ];
			for( int i = 0; i < 6; i++ ) gm.pfbGameCar[ i ] = Car( "Fairy" + ( (eFairy)i ), "HumanPlayer" );
			gm.pfbAICar = Car( "Tritannus", "Player" );
			gm.carStartPositions = Spawns( "Start", index, false );
			gm.carReverseStartPositions = Spawns( "ReverseStart", index, true );
			// Blanks fills the shoal's references before the object is made a prefab.
			gm.pfbFishShoals = new[] { Engine.Prefab( Build.Blanks( Build.Add<FishShoal>( "FishShoal" ) ).gameObject ) };
			gm.parentObjBarrels = Build.Obj( "DroppedBarrels" );
			// A null parent makes the barrel a root object, and Floating gives it a Rigidbody
			// before it becomes the prefab.
			gm.pfbPollutionBarrel = Engine.Prefab( Floating( Barrel( "DroppedBarrel", null ) ).gameObject );
			gm.sprTrixIcons = Build.Many<UIButton>( "sprTrix", 3, dpad );
			gm.spellSprPositions = new GameObject[ 3 ];
			for( int i = 0; i < 3; i++ ) gm.spellSprPositions[ i ] = Build.Obj( "spellSlot" + i, dpad );
			// One button for each spell from 0 up to NUM_ITEMS, named spell plus the spell's name.
			gm.spellObjects = new GameObject[ (int)eShoppingItemSpells.NUM_ITEMS ];
			for( int i = 0; i < gm.spellObjects.Length; i++ ) gm.spellObjects[ i ] = Build.Add<UIButton>( "spell" + (eShoppingItemSpells)i, dpad ).gameObject;
			gm.spellPadlockObjects = new GameObject[ 3 ];
			for( int i = 0; i < 3; i++ ) gm.spellPadlockObjects[ i ] = Build.Add<UIButton>( "spellPadlock" + i, dpad ).gameObject;
			GameObject achievementPopup = Build.Obj( "AchievementPopup", hud );
			gm.sprAchievementBar = Build.Obj( "sprAchievementBar", achievementPopup );
			gm.txtAchievementTitle = Build.Add<TextMesh>( "txtAchievementTitle", gm.sprAchievementBar );
			gm.txtAchievementDescription = Build.Add<TextMesh>( "txtAchievementDescription", gm.sprAchievementBar );
			// These fields are looked up by name, so each name must be a public GameManager field.
			// Otherwise GetField returns null and SetValue throws.
			foreach( string name in new[] { "txtCurrentLapTime", "txtCountdown", "txtHearts", "txtCharityHearts", "txtPollutionBarrels" } )
				typeof( GameManager ).GetField( name ).SetValue( gm, Build.Add<SpriteText>( name, dpad ) );
			foreach( string name in new[] { "sprLapTime", "sprPracticeTrackerLine", "sprGameTrackerLine" } )
				typeof( GameManager ).GetField( name ).SetValue( gm, Build.Add<PackedSprite>( name, dpad ).gameObject );
			// Each bloom and marker sprite is a child of its tracker line.
			gm.sprPracticeTrackerBloom = Build.Add<PackedSprite>( "sprPracticeTrackerBloom", gm.sprPracticeTrackerLine ).gameObject;
			gm.sprGameTrackerBloom = Build.Add<PackedSprite>( "sprGameTrackerBloom", gm.sprGameTrackerLine ).gameObject;
			gm.sprGameTrackerTritannus = Build.Add<PackedSprite>( "sprGameTrackerTritannus", gm.sprGameTrackerLine ).gameObject;
			gm.sprGameTrackerSelkie = Build.Add<PackedSprite>( "sprGameTrackerSelkie", gm.sprGameTrackerLine );
			Build.Button( "btnPause", dpad, gm, "OnPauseButtonPressed" );
			// These objects have no component of their own. They exist under the GUI camera so the
			// host's commands can reach them by path, for example "touch Rim/Stick".
			GameObject thumbstick = Build.Obj( "Thumbstick", dpad );
			Build.Add<SimpleSprite>( "Stick", Build.Add<SimpleSprite>( "Rim", thumbstick ).gameObject );
			Build.Obj( "dpad_btnBarrel", Build.Obj( "AccelBrake", dpad ) );
			Build.Obj( "dpad_btnBrake", dpad );
			Build.Obj( "LeftPanel", dpad );
			// PanelManager moves PanelDPAD from HUD to under a new PanelManager object, so its
			// path becomes pfbGUICamera/HUD/PanelManager/PanelDPAD.
			gm.panelManager = PanelManager( hud, dpad );
			// Blanks comes after every hand-set field, so it fills only what is still empty.
			// panelDPAD and btnBarrelTrigger stay null.
			Build.Blanks( gm, "panelDPAD", "btnBarrelTrigger" );
			gm.gameObject.AddComponent<FPSCounterSetup>().m_txtFPS = Build.Add<SpriteText>( "txtFPS", dpad );

			RaceMenus( guiCamera );
			Pickups( index );
		}

		/// <summary>A sound prefab: an AudioSource that plays on start and goes when it ends.</summary>
		static GameObject Sound( string name )
		{
			// The clip has the same name as the prefab. PlayOnStart plays it when the object
			// starts, and AudioDestroyWhenComplete is added to the same object.
			GameObject go = new GameObject( name );
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = Build.Clip( name );
			go.AddComponent<PlayOnStart>();
			go.AddComponent<AudioDestroyWhenComplete>();
			return Engine.Prefab( go );
		}

		/// <summary>A boat: GamePlayer on a CharacterController, tagged so the spells find it.</summary>
		static GameObject Car( string name, string tag )
		{
			GameObject car = new GameObject( name );
			car.tag = tag;
			car.AddComponent<CharacterController>();
			GamePlayer player = car.AddComponent<GamePlayer>();
			player.m_RenderModelObject = Build.Obj( "Model", car );
			player.m_RenderModelObject.AddComponent<Animation>();
			player.m_RenderModelObject.AddComponent<MeshRenderer>();
			player.m_pfbDirectSpell = Bullet( "SpellBullet" );
			player.m_pfbDirectSpellAI = Bullet( "SpellBulletAI" );
			// The three effect objects are made by hand, each with a MeshRenderer, and named
			// without the m_ prefix: m_ShieldFXObj gives ShieldFXObj.
			foreach( string field in new[] { "m_ShieldFXObj", "m_SirenixFXObj", "m_BoostFXObj" } )
			{
				GameObject fx = new GameObject( field.Substring( 2 ) );
				fx.AddComponent<MeshRenderer>();
				typeof( GamePlayer ).GetField( field ).SetValue( player, Engine.Prefab( fx ) );
			}
			// Runs after the hand-set fields so they are kept. m_DebugObj stays null.
			Build.Blanks( player, "m_DebugObj" );
			return Engine.Prefab( car );
		}

		/// <summary>A spell bullet prefab. The bullet aims at its target's m_AIPerpDist across (up to
		/// 3.4) and m_AIHeight above the track (up to 6; the human's boat drives at 1.65): its trigger
		/// spans that spread.</summary>
		static GameObject Bullet( string name )
		{
			GameObject bullet = Engine.Prefab( Build.Blanks( Build.Add<SpellBullet>( name ) ).gameObject );
			SphereCollider trigger = bullet.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 4f;
			return bullet;
		}

		/// <summary>The human and AI spawn points two spline points before the start line, facing it
		/// (reversed, the points run the other way).</summary>
		static SpawnPoint[] Spawns( string name, int index, bool reverse )
		{
			// Forward, start is the second-to-last point and ahead is the last. Reversed, start is
			// point 2 and ahead is point 1. With 100 points, forward spawns at point 98, facing
			// point 99.
			Vector3[] line = CentreLine( index );
			Vector3 start = reverse ? line[ 2 ] : line[ line.Length - 2 ], ahead = reverse ? line[ 1 ] : line[ line.Length - 1 ];
			Quaternion facing = Quaternion.LookRotation( ahead - start );
			SpawnPoint[] spawns = new SpawnPoint[ 2 ];
			for( int i = 0; i < 2; i++ )
			{
				spawns[ i ] = Build.Add<SpawnPoint>( name + ( i == 0 ? "Human" : "AI" ) );
				spawns[ i ].spawnType = i == 0 ? SpawnPoint.eSpawnType.ST_HUMAN_PLAYER : SpawnPoint.eSpawnType.ST_AI_PLAYER;
				// The offset is in the facing frame: the human is 2 to the left of the direction
				// of travel, the AI 2 to the right, and both are 1.65 up.
				spawns[ i ].transform.position = start + facing * new Vector3( i == 0 ? -2f : 2f, 1.65f, 0f );
				spawns[ i ].transform.rotation = facing;
			}
			return spawns;
		}

		/// <summary>The centre spline's points (world x, height, world z), from the track data.</summary>
		public static Vector3[] CentreLine( int index )
		{
			TextAsset data = (TextAsset)Resources.Load( "LevelsGameSplines" + index );
			using( BinaryReader reader = new BinaryReader( new MemoryStream( data.bytes ) ) )
			{
				// The leading int and float are read only to skip past them to the point count.
				reader.ReadInt32();
				reader.ReadSingle();
				Vector3[] line = new Vector3[ reader.ReadInt32() ];
				for( int i = 0; i < line.Length; i++ )
				{
					TrackSplinePoint p = new TrackSplinePoint();
					p.Read( reader );
					// TrackSplinePoint's 2D position gives world x and z, and m_Height gives world
					// y.
					line[ i ] = new Vector3( p.m_Pos.x, p.m_Height, p.m_Pos.y );
				}
				return line;
			}
		}

		/// <summary>A UIPanelManager over the given panels, made after them so that their scripts start first.</summary>
		static UIPanelManager PanelManager( GameObject parent, params GameObject[] panels )
		{
			// SetParent with false keeps each panel's local position as it was under its old
			// parent.
			UIPanelManager manager = Build.Obj( "PanelManager", parent ).AddComponent<UIPanelManager>();
			foreach( GameObject panel in panels ) panel.transform.SetParent( manager.transform, false );
			return manager;
		}

		static PollutionTrigger Barrel( string name, GameObject parent )
		{
			// The Barrel tag and a trigger of radius 6.
			PollutionTrigger barrel = Build.Add<PollutionTrigger>( name, parent );
			barrel.tag = "Barrel";
			barrel.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			barrel.GetComponent<SphereCollider>().radius = 6f;
			// Set before Blanks, which would otherwise fill this GameObject field, whose name
			// starts with pfb, with a blank effect prefab.
			barrel.pfbBarrelRenderMeshObject = Build.Obj( "Mesh", barrel.gameObject );
			barrel.pfbBarrelRenderMeshObject.AddComponent<MeshRenderer>();
			return Build.Blanks( barrel );
		}

		/// <summary>Pause menu, game-over menu, control choice, tutorial and the interstitial ad.</summary>
		static void RaceMenus( GameObject guiCamera )
		{
			PauseMenuManager pause = Build.Add<PauseMenuManager>( "PauseMenu", guiCamera );
			GameObject panel = Build.Obj( "PanelPauseMenu", pause.gameObject );
			Build.Button( "btnRestart", panel, pause, "SetRestartButtonPressed" );
			Build.Button( "btnResume", panel, pause, "SetResumeButtonPressed" );
			Build.Button( "btnExit", panel, pause, "SetExitButtonPressed" );
			Build.Button( "btnHelp", panel, pause, "SetHelpButtonPressed" );
			Build.Add<UIStateToggleBtn>( "btnMusicToggle", panel );
			Build.Add<UIStateToggleBtn>( "btnSfxToggle", panel );
			Build.Add<TextMesh>( "txtControlSystem", panel );
			Build.Add<TextMesh>( "txtGameMode", panel );
			// Pause uses its own object as mainPanelObject, while game over uses its panel child.
			pause.mainPanelObject = pause.gameObject;
			pause.panelManager = PanelManager( pause.gameObject, panel );

			GameOverMenuManager over = Build.Add<GameOverMenuManager>( "GameOverMenu", guiCamera );
			panel = Build.Obj( "PanelGameOverMenu", over.gameObject );
			over.mainPanelObject = panel;
			Build.Button( "btnRestart", panel, over, "SetRestartButtonPressed" );
			Build.Button( "btnNext", panel, over, "SetContinueButtonPressed" );
			Build.Button( "btnExit", panel, over, "SetExitButtonPressed" );
			GameObject sirenixHearts = Build.Obj( "SirenixHearts", panel );
			// Five groups, SirenixHeart0 to SirenixHeart4, each with a sprite named heart.
			for( int i = 0; i < 5; i++ ) Build.Add<PackedSprite>( "heart", Build.Obj( "SirenixHeart" + i, sirenixHearts ) );
			over.starSprites = new GameObject[ 3 ];
			over.starsGame = new GameObject[ 3 ];
			over.starSpriteBase = Build.Obj( "starSpriteBase", panel );
			for( int i = 0; i < 3; i++ )
			{
				over.starSprites[ i ] = Build.Add<PackedSprite>( "starSprite" + ( i + 1 ), over.starSpriteBase ).gameObject;
				over.starsGame[ i ] = Build.Obj( "starMarker" + ( i + 1 ), panel );
				// Every star marker starts at local x -190.
				over.starsGame[ i ].transform.localPosition = new Vector3( -190f, 0f, 0f );
			}
			over.starSliderGame = Build.Add<UISlider>( "starSliderGame", panel ).gameObject;
			over.SirenixHeartSprites = new GameObject[ 0 ];
			// These names must match public GameOverMenuManager fields, as with the GameManager
			// names above. The same rule holds for the ControlSystemPopupManager names below.
			foreach( string name in new[] { "txtGameResult", "txtGameFastestTime" } )
				typeof( GameOverMenuManager ).GetField( name ).SetValue( over, Build.Add<TextMesh>( name, panel ) );
			over.txtGameCurrentTime = Build.Add<SpriteText>( "txtGameCurrentTime", panel );
			over.sprWinLoseIcon = Build.Add<PackedSprite>( "sprWinLoseIcon", panel );
			over.panelManager = PanelManager( over.gameObject, panel );

			ControlSystemPopupManager controls = Build.Add<ControlSystemPopupManager>( "ControlSystemPopup", guiCamera );
			panel = Build.Obj( "PanelGameControls", controls.gameObject );
			controls.mainPanelObject = controls.gameObject;
			controls.radioBtnTilt = Build.Add<UIRadioBtn>( "radioBtnTilt", panel );
			controls.radioBtnThumbstick = Build.Add<UIRadioBtn>( "radioBtnThumbstick", panel );
			foreach( string name in new[] { "panelTilt", "panelThumbstick", "panelRightTilt", "panelRightThumbstick" } )
				typeof( ControlSystemPopupManager ).GetField( name ).SetValue( controls, Build.Add<PackedSprite>( name, panel ) );
			Build.Button( "btnControlsOK", panel, controls, "SetCancelButtonPressed" );
			controls.panelManager = PanelManager( controls.gameObject, panel );

			TutorialPopupManager tutorial = Build.Add<TutorialPopupManager>( "TutorialPopup", guiCamera );
			panel = Build.Obj( "PanelTutorials", tutorial.gameObject );
			tutorial.mainPanelObject = tutorial.gameObject;
			Build.Button( "btnTutorialOK", panel, tutorial, "SetResumeButtonPressed" );
			tutorial.panelManager = PanelManager( tutorial.gameObject, panel );

			InterstitialAdManager ads = Build.Add<InterstitialAdManager>( "InterstitialAd", guiCamera );
			ads.AdvertObject = Build.Obj( "AdvertObject", ads.gameObject );
			// The advert starts inactive, so its buttons cannot be reached by tap, touch or show
			// until something activates it.
			ads.AdvertObject.SetActive( false );
			Build.Button( "btnAdvert", ads.AdvertObject, ads, "OpenAdURL" );
			Build.Button( "btnCloseAdvert", ads.AdvertObject, ads, "HideAd" );
			TextureFromWebService texture = ads.gameObject.AddComponent<TextureFromWebService>();
			texture.TexturableObject = Build.Obj( "AdvertImage", ads.AdvertObject );
			texture.TexturableObject.AddComponent<MeshRenderer>();
			GameObject reward = Build.Obj( "PopupRewardMessage", ads.gameObject );
			Build.Add<TextMesh>( "txtMessageReward", reward );
			Build.Button( "pfbBtnVideoOk", reward, ads, "PlayVideoConfirmed" );
			Build.Button( "btnRewardClose", reward, ads, "CloseRewardPopup" );
			Build.Add<BoxCollider2D>( "objClickConsume", ads.gameObject );
		}

		/// <summary>Hearts, charity hearts, rings, barrels, shells and a higher-ceiling zone along the centre line.</summary>
		static void Pickups( int index )
		{
			Vector3[] line = CentreLine( index );
			GameObject hearts = Build.Obj( "Hearts" ), charity = Build.Obj( "CharityHearts" ), barrels = Build.Obj( "PollutionBarrels" );
			GameObject staticBarrels = Build.Obj( "StaticPollutionBarrels" ), shells = Build.Obj( "PollutedShells" ), rings = Build.Obj( "Rings" );
			Build.Obj( "Shoals" );
			Build.Add<AudioSource>( "SeaSound" ).gameObject.AddComponent<MuteSoundFX>();
			GameObject seabed = Build.Obj( "Seabed" );
			// The seabed is a 2000 by 1 by 2000 box at height -5.15, so its top face is at -4.65.
			seabed.layer = 10;
			seabed.transform.position = new Vector3( 0f, -5.15f, 0f );
			seabed.AddComponent<BoxCollider>().size = new Vector3( 2000f, 1f, 2000f );
			// Points 3 to Length-4 each get one pickup, and the first rule that matches wins.
			// Points 30 to 35 get rings. When i%10 is 5, a floating barrel goes 8 above. When i%20
			// is 2, a charity heart. At 12, a shell 4 along world -x. At 17, a static barrel, kept
			// from floating. Anything else gets a heart. So 25 gets a barrel, 22 a charity heart,
			// 35 a ring and 37 a static barrel.
			for( int i = 3; i < line.Length - 3; i++ )
			{
				// 1.65 up is the height the boats drive at.
				Vector3 at = line[ i ] + Vector3.up * 1.65f;
				if( i >= 30 && i < 36 ) Ring( "Ring" + i, rings, at );
				else if( i % 10 == 5 ) Place( Floating( Barrel( "Barrel" + i, barrels ) ).transform, at + Vector3.up * 8f );
				else if( i % 20 == 2 ) Place( Heart( "CharityHeart" + i, charity, true ).transform, at );
				else if( i % 20 == 12 ) Place( Shell( "Shell" + i, shells ).transform, at + Vector3.left * 4f );
				else if( i % 20 == 17 ) Place( Barrel( "StaticBarrel" + i, staticBarrels ).transform, at ).GetComponent<PollutionTrigger>().bFloatingBarrel = false;
				else Place( Heart( "Heart" + i, hearts, false ).transform, at );
			}
			// The zone sits at the middle point (point 50 of 100), inside a 30 by 20 by 30 trigger
			// box.
			HigherCeilingZone zone = Build.Add<HigherCeilingZone>( "HigherCeilingZone" );
			Place( zone.transform, line[ line.Length / 2 ] );
			zone.gameObject.AddComponent<BoxCollider>().size = new Vector3( 30f, 20f, 30f );
			zone.GetComponent<BoxCollider>().isTrigger = true;
		}

		/// <summary>A light barrel with drag, so it settles near the water it falls to.</summary>
		static PollutionTrigger Floating( PollutionTrigger barrel )
		{
			Rigidbody body = barrel.gameObject.AddComponent<Rigidbody>();
			body.mass = 0.1f;
			body.drag = 2f;
			return barrel;
		}

		/// <summary>
		/// Blanks runs before the trigger is added, with a trigger radius of 2.5, the same as the
		/// hearts.
		/// </summary>
		static void Ring( string name, GameObject parent, Vector3 at )
		{
			RingTrigger ring = Build.Blanks( Build.Add<RingTrigger>( name, parent ) );
			Place( ring.transform, at );
			SphereCollider trigger = ring.gameObject.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 2.5f;
		}

		/// <summary>
		/// Returns the transform so that a call can be chained onto it.
		/// </summary>
		static Transform Place( Transform t, Vector3 at ) { t.position = at; return t; }

		static HeartTrigger Heart( string name, GameObject parent, bool charity )
		{
			HeartTrigger heart = Build.Add<HeartTrigger>( name, parent );
			heart.m_bIsCharityHeart = charity;
			heart.gameObject.AddComponent<MeshRenderer>();
			heart.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			heart.GetComponent<SphereCollider>().radius = 2.5f;
			return Build.Blanks( heart );
		}

		static ShellTrigger Shell( string name, GameObject parent )
		{
			// Shells share the Barrel tag with the pollution barrels.
			ShellTrigger shell = Build.Add<ShellTrigger>( name, parent );
			shell.tag = "Barrel";
			return Build.Blanks( shell );
		}
	}

	/// <summary>Plays its AudioSource when it starts (Unity's "play on awake").</summary>
	class PlayOnStart : MonoBehaviour
	{
		/// <summary>
		/// Finds the AudioSource that Sound adds to the same object before this component.
		/// </summary>
		void Start() { GetComponent<AudioSource>().Play(); }
	}
}
