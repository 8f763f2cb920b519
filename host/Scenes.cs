// The scene builders: what Unity's scene files would hold for each scene the code loads. Each
// builds the objects that the scene's scripts find by name, the components with their inspector
// values, the buttons wired to their handlers and the prefabs they instantiate.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene( "Intro", Intro );
			Engine.RegisterScene( "LoadingScreen", LoadingScreen );
			Engine.RegisterScene( "MainMenu", MainMenu );
			for( int track = 0; track < 5; track++ )
			{
				int index = track;
				Engine.RegisterScene( "Track" + ( track + 1 ), () => Track( index ) );
			}
		}

		/// <summary>The fade sprite every scene has.</summary>
		static TransitionManager Transitions()
		{
			TransitionManager tm = Build.Add<TransitionManager>( "TransitionManager" );
			tm.m_FadeObject = Build.Obj( "FadeSprite", tm.gameObject );
			tm.m_FadeSprite = tm.m_FadeObject.AddComponent<SimpleSprite>();
			return tm;
		}

		static void Intro()
		{
			Transitions();
			Intro intro = Build.Add<Intro>( "Intro" );
			intro.m_PublisherScreen = Build.Add<SimpleSprite>( "PublisherSplash" ).gameObject;
			intro.m_EMScreen = Build.Add<SimpleSprite>( "StudioSplash" ).gameObject;
			Build.Add<TiltInput>( "TiltInput" );
			Build.Add<WebServiceHandler>( "WebServiceHandler" ).BaseURL = Options.Server;
			Build.Add<AndroidFlipAndQuit>( "AndroidFlipAndQuit" );
		}

		static void LoadingScreen()
		{
			Transitions();
			LoadingScreen ls = Build.Add<LoadingScreen>( "LoadingScreen" );
			ls.ProgressSlider = Build.Add<UISlider>( "ProgressSlider", ls.gameObject );
			ls.parentMsgBox = Build.Obj( "MsgBox", ls.gameObject );
			ls.msgBoxText = Build.Add<TextMesh>( "txtMsgTop", ls.parentMsgBox );
			ls.msgBoxTextBottom = Build.Add<TextMesh>( "txtMsgBottom", ls.parentMsgBox );
			ls.msgSpr1 = Build.Add<SimpleSprite>( "sprTip2", ls.parentMsgBox ).gameObject;
			ls.msgSpr2 = Build.Add<SimpleSprite>( "sprTip4", ls.parentMsgBox ).gameObject;
			Build.Button( "btnPlay", ls.parentMsgBox, ls, "OnPlayEvent" );
			Build.Add<AndroidFlipAndQuit>( "AndroidFlipAndQuit" );
		}

		/// <summary>The five levels in eLevelName order, each with its fifteen achievements.</summary>
		static LevelData[] LevelsData( GameObject parent )
		{
			LevelData[] levels = new LevelData[ 5 ];
			for( int level = 0; level < 5; level++ )
			{
				levels[ level ] = Build.Add<LevelData>( "Level" + level, parent );
				levels[ level ].levelEnum = (eLevelName)level;
				levels[ level ].achievements = new eAchievement[ 15 ];
				for( int i = 0; i < 15; i++ ) levels[ level ].achievements[ i ] = (eAchievement)( level * 15 + i );
			}
			return levels;
		}
	}
}
