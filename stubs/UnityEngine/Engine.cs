// Stand-in for the Unity player's frame loop. Unity itself is not rebuilt: this runs the game's
// scripts in Unity's order with simulated time (nothing sleeps). The host registers a builder
// for each scene, loads the first one and calls Step for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public string method; public float due, repeat;
			public Invocation( string method, float due, float repeat ) { this.method = method; this.due = due; this.repeat = repeat; }
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static float fixedAccumulator;
		internal static string pendingScene;
		internal static AsyncOperation pendingAsync;

		/// <summary>True while a scene builder runs: Awake waits until the scene is complete.</summary>
		public static bool Building { get; private set; }
		/// <summary>Log lines (Debug.Log and the stand-ins' own reports) go here.</summary>
		public static Action<string> Log = Console.WriteLine;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		public static void RegisterScene( string name, Action builder ) { scenes[ name ] = builder; }

		/// <summary>Clears every object, scene and time counter: a fresh player.</summary>
		public static void Reset()
		{
			foreach( GameObject go in objects ) { go.destroyed = true; foreach( Component c in go.components ) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); scenes.Clear();
			pendingScene = null; pendingAsync = null; fixedAccumulator = 0; QuitRequested = false;
			Time.Reset(); Input.Reset(); Application.loadedLevelName = "";
		}

		/// <summary>Marks an object and its children as a prefab: kept out of the scene, copied by Instantiate.</summary>
		public static GameObject Prefab( GameObject go )
		{
			go.prefab = true;
			objects.Remove( go );
			foreach( Transform child in go.transform ) Prefab( child.gameObject );
			return go;
		}

		/// <summary>The live scene objects, in creation order.</summary>
		public static List<GameObject> SceneObjects() { return objects.FindAll( go => !go.destroyed && !go.prefab ); }

		internal static void Register( GameObject go ) { objects.Add( go ); }
		/// <summary>A copied script joins the loop; Instantiate wakes it once the whole copy is made.</summary>
		internal static void AddCopy( MonoBehaviour mb ) { behaviours.Add( mb ); }
		internal static void Added( MonoBehaviour mb )
		{
			behaviours.Add( mb );
			if( !Building && !mb.gameObject.prefab && mb.gameObject.activeInHierarchy ) Wake( mb );
		}
		static void Wake( MonoBehaviour mb )
		{
			if( !mb.awoken ) { mb.awoken = true; Call( mb, "Awake" ); }
			if( mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy ) Call( mb, "OnEnable" );
		}
		/// <summary>Awake and OnEnable, or OnDisable, for a subtree whose active state changed.</summary>
		internal static void ActiveChanged( GameObject go, bool nowActive )
		{
			if( Building || go.prefab ) return;
			foreach( MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>( true ) )
			{
				if( mb.gameObject.activeInHierarchy != nowActive ) continue;
				if( nowActive ) Wake( mb );
				else
				{
					foreach( Coroutine c in mb.coroutines ) c.Stop();
					if( mb.awoken && mb.enabled ) Call( mb, "OnDisable" );
				}
			}
		}

		static MethodInfo Find( Type type, string name )
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if( !methods.TryGetValue( key, out m ) )
			{
				for( Type t = type; t != null && m == null; t = t.BaseType )
					foreach( MethodInfo candidate in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
						if( candidate.Name == name && candidate.GetParameters().Length <= 1 ) { m = candidate; break; }
				methods[ key ] = m;
			}
			return m;
		}
		internal static bool Has( object target, string name ) { return Find( target.GetType(), name ) != null; }

		/// <summary>Calls a message by name, as Unity does; a coroutine-shaped Start or On... message is
		/// started, unless the caller starts it itself.</summary>
		public static object Call( object target, string name, object arg = null, bool startCoroutine = true )
		{
			MethodInfo m = Find( target.GetType(), name );
			if( m == null ) return null;
			object result;
			try
			{
				result = m.Invoke( target, m.GetParameters().Length == 1 ? new object[] { arg } : null );
			}
			catch( TargetInvocationException e )
			{
				// Unity logs a script's exception and carries on with the next script.
				Debug.LogException( e.InnerException );
				return null;
			}
			MonoBehaviour mb = target as MonoBehaviour;
			// A coroutine-shaped message of any name that starts with On, OnEnable and OnDisable
			// included, is started here as a coroutine. In Unity, OnEnable and OnDisable cannot be
			// coroutines.
			if( startCoroutine && result is IEnumerator && mb != null && ( name == "Start" || name.StartsWith( "On" ) ) )
				return mb.StartCoroutine( (IEnumerator)result );
			return result;
		}

		/// <summary>A message to every active script, as Unity sends OnApplicationFocus and OnApplicationPause.</summary>
		public static void SendToAll( string message, object arg )
		{
			foreach( MonoBehaviour mb in Live() ) if( mb.awoken ) Call( mb, message, arg );
		}

		internal static void QueueDestroy( Object obj, float t ) { destroyQueue.Add( new KeyValuePair<Object, float>( obj, Time.time + t ) ); }
		internal static void DestroyNow( Object obj )
		{
			if( obj.destroyed ) return;
			GameObject go = obj as GameObject;
			if( go != null )
			{
				ActiveChanged( go, false );
				foreach( Transform child in go.transform.children.ToArray() ) DestroyNow( child.gameObject );
				foreach( Component c in go.components.ToArray() ) DestroyNow( c );
				if( go.transform.parent != null ) go.transform.parent.children.Remove( go.transform );
				go.destroyed = true;
				objects.Remove( go );
				return;
			}
			Component comp = (Component)obj;
			MonoBehaviour mb = comp as MonoBehaviour;
			if( mb != null )
			{
				if( mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy ) Call( mb, "OnDisable" );
				if( mb.awoken ) Call( mb, "OnDestroy" );
				foreach( Coroutine c in mb.coroutines ) c.Stop();
				behaviours.Remove( mb );
			}
			comp.destroyed = true;
			comp.gameObject.components.Remove( comp );
		}

		/// <summary>Loads a scene now: the old scene's objects go, DontDestroyOnLoad ones stay.</summary>
		public static void LoadScene( string name )
		{
			Action builder;
			if( !scenes.TryGetValue( name, out builder ) )
			{
				Debug.LogError( "Level '" + name + "' couldn't be loaded because it has not been added to the build settings." );
				return;
			}
			foreach( GameObject go in objects.ToArray() )
				if( go.transform.parent == null && !go.keptOnLoad ) DestroyNow( go );
			RenderSettings.Reset();
			Building = true;
			int first = objects.Count;
			try { builder(); }
			finally { Building = false; }
			Application.loadedLevelName = name;
			foreach( GameObject go in objects.GetRange( first, objects.Count - first ) )
				if( !go.prefab && go.activeInHierarchy )
					foreach( Component c in go.components.ToArray() )
						if( c is MonoBehaviour && !c.destroyed ) Wake( (MonoBehaviour)c );
			Debug.Log( "Loaded scene " + name );
		}

		/// <summary>One frame of dt seconds, in Unity's order.</summary>
		public static void Step( float dt )
		{
			Time.Advance( dt );
			foreach( MonoBehaviour mb in Live() )
				if( !mb.started ) { mb.started = true; Call( mb, "Start" ); }
			fixedAccumulator += Time.deltaTime;
			while( fixedAccumulator >= Time.fixedDeltaTime && Time.timeScale > 0 )
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach( MonoBehaviour mb in Live() ) if( mb.started ) Call( mb, "FixedUpdate" );
				Physics.Simulate();
				Time.inFixedStep = false;
			}
			foreach( MonoBehaviour mb in Live() ) if( mb.started ) Call( mb, "Update" );
			// Live() leaves out disabled scripts, so a disabled script's invokes and coroutines
			// pause here until it is enabled again. Unity keeps running a disabled script's
			// coroutines and invokes.
			foreach( MonoBehaviour mb in Live() )
			{
				foreach( Invocation inv in mb.invokes.ToArray() )
				{
					if( inv.due > Time.time || !mb.isActiveAndEnabled ) continue;
					if( inv.repeat > 0 ) inv.due += inv.repeat; else mb.invokes.Remove( inv );
					Call( mb, inv.method );
				}
				foreach( Coroutine c in mb.coroutines.ToArray() ) if( c.Ready() ) c.Advance();
				mb.coroutines.RemoveAll( c => c.done );
			}
			foreach( MonoBehaviour mb in Live() ) if( mb.started ) Call( mb, "LateUpdate" );
			EndOfFrame();
		}

		static List<MonoBehaviour> Live()
		{
			return behaviours.FindAll( mb => !mb.destroyed && mb.isActiveAndEnabled && !mb.gameObject.prefab );
		}

		static void EndOfFrame()
		{
			foreach( KeyValuePair<Object, float> d in destroyQueue.ToArray() )
				if( d.Value <= Time.time ) { destroyQueue.Remove( d ); DestroyNow( d.Key ); }
			WWW.Poll();
			if( pendingAsync != null && pendingAsync.Tick() ) pendingAsync = null;
			if( pendingScene != null ) { string s = pendingScene; pendingScene = null; LoadScene( s ); }
			Input.EndFrame();
			PlayerPrefs.Flush();
		}
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds( float seconds ) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float resumeAt;
		internal string methodName;
		internal bool done;

		internal Coroutine( MonoBehaviour owner, IEnumerator routine ) { this.owner = owner; stack.Push( routine ); }
		internal bool Runs( IEnumerator routine ) { return stack.Contains( routine ); }
		internal void Stop() { done = true; }

		internal bool Ready()
		{
			if( done ) return false;
			if( waitingOn is WaitForSeconds ) return Time.time >= resumeAt;
			if( waitingOn is Coroutine ) return ( (Coroutine)waitingOn ).done;
			if( waitingOn is WWW ) return ( (WWW)waitingOn ).isDone;
			if( waitingOn is AsyncOperation ) return ( (AsyncOperation)waitingOn ).isDone;
			// WaitForEndOfFrame, WaitForFixedUpdate and null all fall through to true here, so
			// each one resumes with the other coroutines after Update. Unity resumes
			// WaitForFixedUpdate after the fixed step and WaitForEndOfFrame after the frame is
			// rendered.
			return true;
		}

		internal void Advance()
		{
			while( !done && stack.Count > 0 )
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch( Exception e ) { Debug.LogException( e ); done = true; return; }
				if( !more ) { stack.Pop(); continue; }
				object y = top.Current;
				if( y is IEnumerator ) { stack.Push( (IEnumerator)y ); continue; }
				waitingOn = y;
				if( y is WaitForSeconds ) resumeAt = Time.time + ( (WaitForSeconds)y ).seconds;
				return;
			}
			done = true;
		}
	}
}
