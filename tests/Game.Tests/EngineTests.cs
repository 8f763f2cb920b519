/*
 * Checks engine behaviour the game's components depend on, each test starting a fresh Play and
 * stepping simulated time with wait commands before it asserts. One test loads a scene and sees
 * which objects survive, one instantiates a prefab holding a LangSwitch and compares the copy's
 * references with the original's, and one times how long a self-destroying effect lives.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The engine rules the jobs rest on, through the game's own components.</summary>
	public class EngineTests
	{
		[Fact]
		public void LoadingASceneKeepsOnlyDontDestroyOnLoadObjects()
		{
			using( Play play = new Play() )
			{
				TiltInput tilt = TiltInput.instance;
				Intro intro = Object.FindObjectOfType<Intro>();
				Application.LoadLevel( "LoadingScreen" );
				play.Do( "wait 0.1" );
				Assert.True( tilt != null && tilt == TiltInput.instance );
				// Unity's == treats a destroyed object as null, so this passes once the load has
				// destroyed the intro.
				Assert.True( intro == null );
			}
		}

		[Fact]
		public void InstantiateCopiesChildrenAndPointsInnerReferencesAtTheCopy()
		{
			using( Play play = new Play() )
			{
				GameObject prefab = Engine.Prefab( new GameObject( "Title" ) );
				LangSwitch sw = prefab.AddComponent<LangSwitch>();
				sw.DefaultObject = new GameObject( "Default" );
				sw.DefaultObject.transform.parent = prefab.transform;
				sw.Variants = new[] { new LangSwitch.LangOption { LanguageCode = "ru", Variant = new GameObject( "Ru" ) } };
				sw.Variants[ 0 ].Variant.transform.parent = prefab.transform;

				LangSwitch copy = ( (GameObject)Object.Instantiate( prefab ) ).GetComponent<LangSwitch>();
				play.Do( "wait 0.1" );
				Assert.Same( copy.transform.Find( "Default" ).gameObject, copy.ChosenObject );
				Assert.Same( copy.transform.Find( "Ru" ).gameObject, copy.Variants[ 0 ].Variant );
				Assert.NotSame( sw.Variants[ 0 ], copy.Variants[ 0 ] );
				// Only the copy has been started, so only its unchosen variant was switched off
				// and the prefab's variant stays active.
				Assert.False( copy.Variants[ 0 ].Variant.activeSelf );
				Assert.True( sw.Variants[ 0 ].Variant.activeSelf );
			}
		}

		[Fact]
		public void CoroutineWaitsThenDestroyHappensAtTheEndOfTheFrame()
		{
			using( Play play = new Play() )
			{
				GameObject fx = new GameObject( "Sparks" );
				fx.AddComponent<customCFX_AutoDestructShuriken>();
				fx.particleSystem.duration = 0.2f;
				// With a 0.2 s duration the object still exists at 0.4 s and is gone by 0.6 s.
				play.Do( "wait 0.4" );
				Assert.NotNull( GameObject.Find( "Sparks" ) );
				play.Do( "wait 0.2" );
				Assert.Null( GameObject.Find( "Sparks" ) );
			}
		}
	}
}
