// Stand-in for Unity's runtime services: Time, Application (scenes, platform, URLs, quit),
// Input (set by the host), Screen, PlayerPrefs (kept in a file), Resources (read from
// the project's Resources folder), Debug and SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledDelta, unscaledDelta;
		internal static bool inFixedStep;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance( float dt )
		{
			unscaledDelta = dt;
			scaledDelta = Math.Min( dt, maximumDeltaTime ) * timeScale;
			time += scaledDelta;
			realtimeSinceStartup += dt;
			frameCount++;
		}
		internal static void Reset() { time = realtimeSinceStartup = scaledDelta = unscaledDelta = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown }

	public static class Application
	{
		/// <summary>Settings the host sets: the platform (Android by default) and the system language.</summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isEditor;
		public static int targetFrameRate = -1;
		public static string loadedLevelName = "";
		/// <summary>
		/// The system temp folder, unlike Unity, which gives a folder of the application's own.
		/// </summary>
		public static string persistentDataPath = Path.GetTempPath();
		/// <summary>Every URL the game asked to open, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void LoadLevel( string name ) { Engine.pendingScene = name; }
		public static AsyncOperation LoadLevelAsync( string name )
		{
			AsyncOperation op = new AsyncOperation( name );
			Engine.pendingAsync = op;
			return op;
		}
		/// <summary>
		/// The URL is only recorded and logged, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL( string url ) { OpenedURLs.Add( url ); Engine.Log( "[OpenURL] " + url ); }
		public static void Quit() { Engine.QuitRequested = true; PlayerPrefs.Save(); Engine.Log( "[Quit]" ); }
	}

	/// <summary>A scene that loads over simulated time: progress reaches 0.9 after LoadSeconds and
	/// stops there until allowSceneActivation, as in Unity.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public static float LoadSeconds = 1f;
		readonly string scene;
		float elapsed;
		public bool allowSceneActivation = true;
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : Math.Min( 0.9f, 0.9f * elapsed / LoadSeconds ); } }
		internal AsyncOperation( string scene ) { this.scene = scene; }
		internal bool Tick()
		{
			elapsed += Time.unscaledDeltaTime;
			if( elapsed < LoadSeconds || !allowSceneActivation ) return false;
			Engine.LoadScene( scene );
			isDone = true;
			return true;
		}
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Input as the host sets it: keys pressed this frame or held, mouse clicks, touches and tilt.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		static readonly HashSet<int> mouseDown = new HashSet<int>();
		public static Vector3 acceleration = new Vector3( 0, 0, -1 );
		public static Touch[] touches = new Touch[ 0 ];
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;

		public static bool GetKeyDown( KeyCode k ) { return down.Contains( k ); }
		public static bool GetKey( KeyCode k ) { return held.Contains( k ); }
		public static bool GetMouseButtonDown( int b ) { return mouseDown.Contains( b ); }

		/// <summary>The host's side: press a key for this frame, hold it, or release it.</summary>
		public static void PressKey( KeyCode k ) { down.Add( k ); held.Add( k ); tapped.Add( k ); }
		public static void HoldKey( KeyCode k, bool on ) { if( on ) { if( held.Add( k ) ) down.Add( k ); } else held.Remove( k ); }
		public static void Click( int button ) { mouseDown.Add( button ); }

		internal static void EndFrame()
		{
			foreach( KeyCode k in tapped ) held.Remove( k );
			tapped.Clear(); down.Clear(); mouseDown.Clear();
		}
		internal static void Reset() { tapped.Clear(); down.Clear(); held.Clear(); mouseDown.Clear(); touches = new Touch[ 0 ]; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes unless the host sets them, unlike Unity, which reports the real display.
		/// </summary>
		public static int width = 1024, height = 768;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
	}

	/// <summary>Prefs kept in a text file, a line a key: <c>name=int:3</c>, <c>name=float:1</c>,
	/// <c>name=string:text</c>. The file is read at the first use and written at the end of every
	/// frame that changed it.</summary>
	public static class PlayerPrefs
	{
		/// <summary>The prefs file; the host sets it before the first use.</summary>
		public static string FilePath = "prefs.txt";
		static Dictionary<string, object> values;
		static bool dirty;

		static Dictionary<string, object> Values
		{
			get
			{
				if( values == null ) Load();
				return values;
			}
		}
		/// <summary>Forgets what is in memory, so the next use reads the file again.</summary>
		public static void Load()
		{
			values = new Dictionary<string, object>();
			dirty = false;
			if( !File.Exists( FilePath ) ) return;
			foreach( string line in File.ReadAllLines( FilePath ) )
			{
				int eq = line.IndexOf( '=' ), colon = eq < 0 ? -1 : line.IndexOf( ':', eq );
				if( colon < 0 ) continue;
				string key = line.Substring( 0, eq ).Trim(), kind = line.Substring( eq + 1, colon - eq - 1 ).Trim(), text = line.Substring( colon + 1 );
				if( kind == "int" ) values[ key ] = int.Parse( text.Trim(), CultureInfo.InvariantCulture );
				else if( kind == "float" ) values[ key ] = float.Parse( text.Trim(), CultureInfo.InvariantCulture );
				else values[ key ] = text;
			}
		}
		/// <summary>The prefs as the file shows them.</summary>
		public static string Dump()
		{
			StringBuilder sb = new StringBuilder();
			List<string> keys = new List<string>( Values.Keys );
			keys.Sort( StringComparer.Ordinal );
			foreach( string k in keys )
			{
				object v = values[ k ];
				string kind = v is int ? "int" : v is float ? "float" : "string";
				sb.Append( k ).Append( '=' ).Append( kind ).Append( ':' ).Append( Convert.ToString( v, CultureInfo.InvariantCulture ) ).Append( '\n' );
			}
			return sb.ToString();
		}
		public static void Save()
		{
			string dir = Path.GetDirectoryName( Path.GetFullPath( FilePath ) );
			Directory.CreateDirectory( dir );
			File.WriteAllText( FilePath, Dump() );
			dirty = false;
		}
		internal static void Flush() { if( dirty ) Save(); }

		public static bool HasKey( string key ) { return Values.ContainsKey( key ); }
		public static void DeleteAll() { Values.Clear(); dirty = true; }
		public static void SetInt( string key, int v ) { Values[ key ] = v; dirty = true; }
		public static void SetFloat( string key, float v ) { Values[ key ] = v; dirty = true; }
		public static void SetString( string key, string v ) { Values[ key ] = v ?? ""; dirty = true; }
		public static int GetInt( string key ) { return GetInt( key, 0 ); }
		public static int GetInt( string key, int def ) { object v; return Values.TryGetValue( key, out v ) && v is int ? (int)v : def; }
		public static float GetFloat( string key ) { return GetFloat( key, 0f ); }
		public static float GetFloat( string key, float def ) { object v; return Values.TryGetValue( key, out v ) && v is float ? (float)v : def; }
		public static string GetString( string key ) { return GetString( key, "" ); }
		public static string GetString( string key, string def ) { object v; return Values.TryGetValue( key, out v ) && v is string ? (string)v : def; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }
		public string text { get { return Encoding.UTF8.GetString( bytes ); } }
		public TextAsset( byte[] bytes ) { this.bytes = bytes; }
	}

	/// <summary>Reads assets from the game's Resources folder: a .bytes or .txt file is a TextAsset.</summary>
	public static class Resources
	{
		/// <summary>The game's Resources folder: found upward from the working folder or the program's.</summary>
		public static string Folder = FindFolder( Directory.GetCurrentDirectory() ) ?? FindFolder( AppContext.BaseDirectory );
		static string FindFolder( string from )
		{
			for( DirectoryInfo d = new DirectoryInfo( from ); d != null; d = d.Parent )
				if( Directory.Exists( Path.Combine( d.FullName, "Resources" ) ) ) return Path.Combine( d.FullName, "Resources" );
			return null;
		}
		/// <summary>
		/// Any file found is returned as a TextAsset whatever it holds, unlike Unity, which returns
		/// the asset's own type, such as a texture or prefab.
		/// </summary>
		public static Object Load( string path )
		{
			foreach( string ext in new[] { ".bytes", ".txt", "" } )
			{
				string file = Path.Combine( Folder, path + ext );
				if( File.Exists( file ) ) return new TextAsset( File.ReadAllBytes( file ) ) { name = Path.GetFileName( path ) };
			}
			return null;
		}
		public static T Load<T>( string path ) where T : Object { return Load( path ) as T; }
		public static Object Load( string path, Type type ) { Object o = Load( path ); return type.IsInstanceOfType( o ) ? o : null; }
	}

	public static class Debug
	{
		public static void Log( object message ) { Engine.Log( message == null ? "Null" : message.ToString() ); }
		public static void Log( object message, Object context ) { Log( message ); }
		public static void LogWarning( object message ) { Engine.Log( "Warning: " + message ); }
		public static void LogWarning( object message, Object context ) { LogWarning( message ); }
		public static void LogError( object message ) { Engine.Log( "Error: " + message ); }
		public static void LogError( object message, Object context ) { LogError( message ); }
		/// <summary>The exception and the script line it came from.</summary>
		public static void LogException( Exception e )
		{
			// Only the top stack frame is kept, unlike Unity, which logs the whole stack trace.
			string[] frames = e.StackTrace == null ? new string[ 0 ] : e.StackTrace.Split( '\n' );
			Engine.Log( "Exception: " + e.GetType().Name + ": " + e.Message + ( frames.Length > 0 ? " " + frames[ 0 ].Trim() : "" ) );
		}
		/// <summary>
		/// These draw nothing, unlike Unity, which draws the lines in the editor's Scene view.
		/// </summary>
		public static void DrawLine( Vector3 a, Vector3 b ) { }
		public static void DrawLine( Vector3 a, Vector3 b, Color c ) { }
		public static void DrawRay( Vector3 a, Vector3 d ) { }
		public static void DrawRay( Vector3 a, Vector3 d, Color c ) { }
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// Fixed values here, unlike Unity, which reports the device's own processor type, shader
		/// level, fill rate and identifier.
		/// </summary>
		public static string processorType = "x86_64";
		public static int graphicsShaderLevel = 30;
		public static int graphicsPixelFillrate = -1;
		public static string deviceUniqueIdentifier = "stand-in-device";
	}
}
