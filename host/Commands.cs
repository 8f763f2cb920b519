// The host's typed commands, one a line: they set input, advance simulated time and print what
// the game shows. See README for the list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Parses one command line at a time and drives Engine, Input and the prefs store. Each input
	/// command ends with at least one Engine.Step of Frame, so the game sees the input before the
	/// next command runs. The exception is tilt, which only sets Input.acceleration for the frames
	/// that later commands step.
	/// </summary>
	public class Commands
	{
		/// <summary>Length of one frame in simulated seconds.</summary>
		public const float Frame = 1f / 30f;
		/// <summary>
		/// Receives Execute's replies and its notes on names that match nothing. The static Start
		/// writes nothing to it.
		/// </summary>
		readonly TextWriter output;

		public Commands( TextWriter output ) { this.output = output; }

		/// <summary>A fresh player: scenes registered, prefs read from prefsFile, the first scene loaded.</summary>
		public static void Start( string prefsFile )
		{
			// Resets the engine and each stubbed service before the prefs are read, so a fresh
			// start carries no state from an earlier one.
			Engine.Reset();
			EtceteraAndroidManager.Reset();
			StoreBilling.PayForTest( false );
			ChartboostSDK.Chartboost.Reset();
			AdColony.Reset();
			PlayerPrefs.FilePath = prefsFile;
			PlayerPrefs.Load();
			// Register must run before LoadScene, which loads a scene by the name it was
			// registered under.
			Scenes.Register();
			Engine.LoadScene( "Intro" );
		}

		public void Wait( float seconds )
		{
			// Steps whole frames until their total reaches seconds, and stops early once the game
			// has quit. The 1e-4 slack keeps float error from adding a frame: wait 0.1 runs 3
			// frames, because the sum after three, about 0.0999999, is no longer below 0.0999.
			// Zero or negative seconds runs none.
			for( float t = 0; t < seconds - 1e-4f && !Engine.QuitRequested; t += Frame ) Engine.Step( Frame );
		}

		/// <summary>Runs one command line; false once the game has quit.</summary>
		public bool Execute( string line )
		{
			// The limit of three pieces keeps the rest of the line in one piece with its spaces,
			// so "type Field hello world" gives rest "hello world".
			string[] words = line.Trim().Split( new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries );
			// Blank lines and lines starting with # run nothing, but they still report whether the
			// game has quit.
			if( words.Length == 0 || words[ 0 ].StartsWith( "#" ) ) return !Engine.QuitRequested;
			string arg = words.Length > 1 ? words[ 1 ] : "", rest = words.Length > 2 ? words[ 2 ] : "";
			switch( words[ 0 ] )
			{
				case "wait": Wait( float.Parse( arg, CultureInfo.InvariantCulture ) ); break;
				case "click": Input.Click( 0 ); Engine.Step( Frame ); break;
				case "key":
					// Key names join with +, as in "key LeftShift+A". All of them are pressed,
					// then one frame shows them together.
					foreach( string k in arg.Split( '+' ) ) Input.PressKey( Key( k ) );
					Engine.Step( Frame );
					break;
				case "hold":
					// The key stays down through the whole wait and is released after it: "hold
					// UpArrow 2" keeps it down for 60 frames.
					Input.HoldKey( Key( arg ), true );
					Wait( float.Parse( rest, CultureInfo.InvariantCulture ) );
					Input.HoldKey( Key( arg ), false );
					break;
				case "tilt":
					// arg and rest are joined again because the split stops at three words, so
					// "tilt 0 -1 0" arrives as "0" and "-1 0". Fewer than three numbers gives an
					// IndexOutOfRangeException.
					string[] xyz = ( arg + " " + rest ).Split( ' ' );
					Input.acceleration = new Vector3( F( xyz[ 0 ] ), F( xyz[ 1 ] ), F( xyz[ 2 ] ) );
					break;
				case "tap":
				{
					// Tap runs the control's handler directly, with no touch input, and one frame
					// then lets the handler take effect.
					AutoSpriteControlBase control = Control( arg );
					if( control == null ) output.WriteLine( "no active control named " + arg );
					else { control.Tap(); Engine.Step( Frame ); }
					break;
				}
				case "touch":
				{
					// The object needs a Camera on itself or on a parent to map its world position
					// to a screen point.
					GameObject target = Find( arg );
					Camera camera = target == null ? null : target.transform.GetComponentInParent<Camera>();
					if( camera == null ) { output.WriteLine( "no active object on a camera named " + arg ); break; }
					Vector2 at = camera.WorldToScreenPoint( target.transform.position );
					// A touch begins and ends at the same point on two frames in a row with the
					// same finger id. The empty array afterwards clears touches for the frames
					// that follow.
					Input.touches = new[] { new Touch { fingerId = 1, position = at, phase = TouchPhase.Began } };
					Engine.Step( Frame );
					Input.touches = new[] { new Touch { fingerId = 1, position = at, phase = TouchPhase.Ended } };
					Engine.Step( Frame );
					Input.touches = new Touch[ 0 ];
					break;
				}
				case "type":
				{
					// The as cast gives null for a control that is not a text field, so this one
					// message covers both a missing name and the wrong kind of control.
					UITextField field = Control( arg ) as UITextField;
					if( field == null ) output.WriteLine( "no active text field named " + arg );
					else { field.Type( rest ); Engine.Step( Frame ); }
					break;
				}
				case "alert":
					// The answer is everything after the word alert: "alert OK" gives "OK " before
					// the Trim, then "OK".
					if( EtceteraAndroid.Shown == null ) output.WriteLine( "no alert on screen" );
					else { EtceteraAndroidManager.Answer( ( arg + " " + rest ).Trim() ); Engine.Step( Frame ); }
					break;
				// Any argument except off, including no argument at all, sends focus true to every
				// object.
				case "focus": Engine.SendToAll( "OnApplicationFocus", arg != "off" ); Engine.Step( Frame ); break;
				case "show": output.Write( Show() ); break;
				case "prefs": output.Write( PlayerPrefs.Dump() ); break;
				// Nothing is stepped here. The return below reads Engine.QuitRequested after the
				// call.
				case "quit": Application.Quit(); break;
				default: output.WriteLine( "unknown command: " + words[ 0 ] ); break;
			}
			return !Engine.QuitRequested;
		}

		static float F( string s ) { return float.Parse( s, CultureInfo.InvariantCulture ); }
		/// <summary>
		/// Enum.Parse ignores case, so "uparrow" gives KeyCode.UpArrow. An unknown name throws
		/// ArgumentException.
		/// </summary>
		static KeyCode Key( string s ) { return (KeyCode)Enum.Parse( typeof( KeyCode ), s, true ); }

		/// <summary>The active objects of that name or path ending ("Rim/Stick"), in creation order.</summary>
		static List<GameObject> Named( string name )
		{
			// The slash in the match keeps "Stick" from matching "Joystick", while "Rim/Stick"
			// still matches "Thumbstick/Rim/Stick".
			return Engine.SceneObjects().FindAll( go => go.activeInHierarchy && ( go.name == name || Path( go.transform ).EndsWith( "/" + name ) ) );
		}

		/// <summary>The first active object of that name or path ending, or null.</summary>
		public static GameObject Find( string name )
		{
			List<GameObject> named = Named( name );
			return named.Count > 0 ? named[ 0 ] : null;
		}

		/// <summary>The active, shown control of that name or path ending ("Level1/btnItem"); the
		/// last made, if several.</summary>
		public static AutoSpriteControlBase Control( string name )
		{
			// Only controls that are not hidden count, and a control made later wins over an
			// earlier one of the same name.
			List<GameObject> named = Named( name ).FindAll( go => go.GetComponent<AutoSpriteControlBase>() != null && !go.GetComponent<AutoSpriteControlBase>().IsHidden() );
			return named.Count > 0 ? named[ named.Count - 1 ].GetComponent<AutoSpriteControlBase>() : null;
		}

		/// <summary>The screen: the scene, then every active object that shows something.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder( "scene " + Application.loadedLevelName + "\n" );
			if( EtceteraAndroid.Shown != null ) sb.Append( "  alert: " + string.Join( " | ", EtceteraAndroid.Shown ) + "\n" );
			foreach( GameObject go in Engine.SceneObjects() )
			{
				// Each object is checked on its own, so an object that Describe skips still lets
				// its active children be listed.
				if( !go.activeInHierarchy ) continue;
				string what = Describe( go );
				if( what != null ) sb.Append( "  " ).Append( Path( go.transform ) ).Append( what ).Append( '\n' );
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds the path root-first by recursion: Stick under Rim under Thumbstick gives
		/// "Thumbstick/Rim/Stick".
		/// </summary>
		public static string Path( Transform t ) { return t.parent == null ? t.name : Path( t.parent ) + "/" + t.name; }

		/// <summary>
		/// Checks components in a fixed order and returns the first that matches, so an object with
		/// a TextMesh shows only its text even if it also holds a control.
		/// </summary>
		static string Describe( GameObject go )
		{
			TextMesh tm = go.GetComponent<TextMesh>();
			// Newlines are written as \n so each object stays on one output line.
			if( tm != null ) return tm.text.Length == 0 ? null : ": \"" + tm.text.Replace( "\n", "\\n" ) + "\"";
			SpriteText st = go.GetComponent<SpriteText>();
			// A SpriteText that is its parent control's own spriteText is skipped, so the label
			// does not show as a line of its own under the control.
			AutoSpriteControlBase owner = go.transform.parent != null ? go.transform.parent.GetComponent<AutoSpriteControlBase>() : null;
			if( st != null ) return st.hidden || st.Text.Length == 0 || ( owner != null && owner.spriteText == st ) ? null : ": \"" + st.Text.Replace( "\n", "\\n" ) + "\"";
			UIStateToggleBtn toggle = go.GetComponent<UIStateToggleBtn>();
			if( toggle != null ) return " [toggle state " + toggle.StateNum + "]";
			UIRadioBtn radio = go.GetComponent<UIRadioBtn>();
			if( radio != null ) return " [radio " + ( radio.Value ? "on" : "off" ) + "]";
			UISlider slider = go.GetComponent<UISlider>();
			if( slider != null ) return string.Format( CultureInfo.InvariantCulture, " [slider {0:0.00}]", slider.Value );
			UITextField field = go.GetComponent<UITextField>();
			if( field != null ) return " [text field \"" + field.Text + "\"]";
			AutoSpriteControlBase button = go.GetComponent<AutoSpriteControlBase>();
			if( button != null && button.IsHidden() ) return null;
			if( button != null ) return " [button" + ( button.controlIsEnabled ? "" : ", disabled" ) + ( button.Text.Length > 0 ? " \"" + button.Text + "\"" : "" ) + "]";
			// A CharacterController marks a boat. Its heading is the y rotation rounded to whole
			// degrees, so 89.6 shows as 90.
			if( go.GetComponent<CharacterController>() != null ) return " [at " + go.transform.position + ", heading " + Mathf.RoundToInt( go.transform.eulerAngles.y ) + "]";
			SpriteRoot sprite = go.GetComponent<SpriteRoot>();
			if( sprite != null && sprite.IsHidden() ) return null;
			// For a PackedSprite the line also gives CurrentAnim, so changes of animation show up
			// in the output.
			if( sprite != null ) return " [sprite" + ( sprite is PackedSprite ? " frame " + sprite.CurrentAnim : "" ) + "]";
			return null;
		}
	}
}
