// Stand-in for Unity's object model: Object, Component, Behaviour, MonoBehaviour, GameObject and
// Transform, with the hierarchy, messages, coroutines and Invoke that the game calls. The frame
// loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the scene's objects in memory: each GameObject gets its own Transform, registers with
	/// Engine and gains components through AddComponent, which first adds any types named by
	/// RequireComponent. Lookups, messages and the Find calls walk each object's components list
	/// and the Transform children. An object counts as null once its destroyed flag is set, so ==,
	/// Equals and the bool conversion treat destroyed objects as missing. MonoBehaviour holds its
	/// coroutines and pending Invoke calls in lists.
	/// </summary>
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull( Object o ) { return ReferenceEquals( o, null ) || o.destroyed; }
		public static bool operator ==( Object a, Object b ) { return IsNull( a ) ? IsNull( b ) : !IsNull( b ) && ReferenceEquals( a, b ); }
		public static bool operator !=( Object a, Object b ) { return !( a == b ); }
		public static implicit operator bool( Object o ) { return !IsNull( o ); }
		public override bool Equals( object o ) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		public static Object Instantiate( Object original ) { return Cloner.Clone( original, null, null ); }
		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) { return Cloner.Clone( original, position, rotation ); }
		public static T Instantiate<T>( T original ) where T : Object { return (T)Cloner.Clone( original, null, null ); }
		public static void Destroy( Object obj ) { Destroy( obj, 0f ); }
		public static void Destroy( Object obj, float t ) { if( obj ) Engine.QueueDestroy( obj, t ); }
		public static void DontDestroyOnLoad( Object target )
		{
			GameObject go = target as GameObject ?? ( target as Component )?.gameObject;
			if( go ) go.transform.root.gameObject.keptOnLoad = true;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType( typeof( T ) ); }
		public static Object FindObjectOfType( Type type ) { Object[] all = FindObjectsOfType( type ); return all.Length > 0 ? all[ 0 ] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll( FindObjectsOfType( typeof( T ) ), o => (T)o ); }
		public static Object[] FindObjectsOfType( Type type )
		{
			List<Object> found = new List<Object>();
			foreach( GameObject go in Engine.SceneObjects() )
			{
				if( !go.activeInHierarchy ) continue;
				if( type.IsInstanceOfType( go ) ) found.Add( go );
				foreach( Component c in go.components )
					if( type.IsInstanceOfType( c ) ) found.Add( c );
			}
			Array typed = Array.CreateInstance( type, found.Count );
			for( int i = 0; i < found.Count; i++ ) typed.SetValue( found[ i ], i );
			return (Object[])typed;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag( string t ) { return owner.tag == t; }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent( Type t ) { return owner.GetComponent( t ); }
		public Component GetComponent( string t ) { return owner.GetComponent( t ); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component[] GetComponents( Type t ) { return Array.FindAll( owner.GetComponents<Component>(), c => t.IsInstanceOfType( c ) ); }
		/// <summary>Unity 4's obsolete flag: the object's active state.</summary>
		public bool active { get { return owner.activeInHierarchy; } set { owner.SetActive( value ); } }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		/// <summary>
		/// Inactive parents are searched here too, unlike Unity, which returns only components on
		/// active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() { for( Transform t = transform; t != null; t = t.parent ) { T c = t.gameObject.GetComponent<T>(); if( c != null ) return c; } return default( T ); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>( false ); }
		public T[] GetComponentsInChildren<T>( bool includeInactive ) { return owner.GetComponentsInChildren<T>( includeInactive ); }
		public void SendMessage( string method ) { owner.SendMessage( method ); }
		public void SendMessage( string method, object value ) { owner.SendMessage( method, value ); }
		public void SendMessage( string method, object value, SendMessageOptions options ) { owner.SendMessage( method, value, options ); }
		public void BroadcastMessage( string method ) { owner.BroadcastMessage( method ); }
		// The Unity 4 shortcuts to sibling components.
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Camera camera { get { return owner.camera; } }
		public Animation animation { get { return owner.animation; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
		public Light light { get { return owner.light; } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if( isEnabled == value ) return;
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if( mb != null && mb.awoken && owner.activeInHierarchy )
					Engine.Call( mb, value ? "OnEnable" : "OnDisable" );
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<Engine.Invocation> invokes = new List<Engine.Invocation>();

		public static void print( object message ) { Debug.Log( message ); }

		public Coroutine StartCoroutine( IEnumerator routine )
		{
			Coroutine c = new Coroutine( this, routine );
			coroutines.Add( c );
			c.Advance();
			return c;
		}
		public Coroutine StartCoroutine( string methodName ) { return StartCoroutine( methodName, null ); }
		public Coroutine StartCoroutine( string methodName, object value )
		{
			IEnumerator routine = Engine.Call( this, methodName, value, false ) as IEnumerator;
			if( routine == null ) return null;
			Coroutine c = StartCoroutine( routine );
			c.methodName = methodName;
			return c;
		}
		public void StopCoroutine( string methodName ) { foreach( Coroutine c in coroutines ) if( c.methodName == methodName ) c.Stop(); }
		public void StopCoroutine( IEnumerator routine ) { foreach( Coroutine c in coroutines ) if( c.Runs( routine ) ) c.Stop(); }
		public void StopCoroutine( Coroutine routine ) { if( routine != null ) routine.Stop(); }

		public void Invoke( string methodName, float time ) { invokes.Add( new Engine.Invocation( methodName, Time.time + time, -1f ) ); }
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke( string methodName ) { invokes.RemoveAll( i => i.method == methodName ); }
		public bool IsInvoking( string methodName ) { return invokes.Exists( i => i.method == methodName ); }
		public bool IsInvoking() { return invokes.Count > 0; }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, keptOnLoad, prefab;
		readonly Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this( "New Game Object" ) { }
		public GameObject( string name, params Type[] types )
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add( ownTransform );
			Engine.Register( this );
			foreach( Type t in types ) AddComponent( t );
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for( Transform t = ownTransform; t != null; t = t.parent )
					if( !t.gameObject.activeSelfFlag ) return false;
				return !destroyed;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive( value ); } }

		public void SetActive( bool value )
		{
			if( activeSelfFlag == value ) return;
			bool wasActive = activeInHierarchy;
			activeSelfFlag = value;
			if( wasActive != activeInHierarchy ) Engine.ActiveChanged( this, !wasActive );
		}
		/// <summary>
		/// Only this object's own flag changes, unlike Unity 4, which sets the active state of
		/// every child as well.
		/// </summary>
		public void SetActiveRecursively( bool value ) { SetActive( value ); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent( typeof( T ) ); }
		public Component AddComponent( Type type )
		{
			foreach( RequireComponent req in type.GetCustomAttributes( typeof( RequireComponent ), true ) )
				if( GetComponent( req.m_Type0 ) == null ) AddComponent( req.m_Type0 );
			Component c = (Component)Activator.CreateInstance( type, true );
			c.owner = this;
			components.Add( c );
			MonoBehaviour mb = c as MonoBehaviour;
			if( mb != null ) Engine.Added( mb );
			return c;
		}

		public T GetComponent<T>() { foreach( Component c in components ) if( c is T && !c.destroyed ) return (T)(object)c; return default( T ); }
		public Component GetComponent( Type type ) { foreach( Component c in components ) if( type.IsInstanceOfType( c ) && !c.destroyed ) return c; return null; }
		public Component GetComponent( string type ) { foreach( Component c in components ) if( c.GetType().Name == type && !c.destroyed ) return c; return null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach( Component c in components ) if( c is T && !c.destroyed ) l.Add( (T)(object)c ); return l.ToArray(); }
		public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>( false ); return all.Length > 0 ? all[ 0 ] : default( T ); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>( false ); }
		public T[] GetComponentsInChildren<T>( bool includeInactive )
		{
			List<T> l = new List<T>();
			Collect( this, includeInactive, l );
			return l.ToArray();
		}
		static void Collect<T>( GameObject go, bool includeInactive, List<T> l )
		{
			if( !includeInactive && !go.activeInHierarchy && !go.prefab ) return;
			l.AddRange( go.GetComponents<T>() );
			foreach( Transform child in go.transform ) Collect( child.gameObject, includeInactive, l );
		}

		// The Unity 4 shortcuts to components.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public bool CompareTag( string t ) { return tag == t; }
		public void SendMessage( string method ) { SendMessage( method, null, SendMessageOptions.RequireReceiver ); }
		public void SendMessage( string method, object value ) { SendMessage( method, value, SendMessageOptions.RequireReceiver ); }
		public void SendMessage( string method, SendMessageOptions options ) { SendMessage( method, null, options ); }
		public void SendMessage( string method, object value, SendMessageOptions options )
		{
			bool received = false;
			foreach( Component c in components.ToArray() )
				if( c is MonoBehaviour && ( (MonoBehaviour)c ).isActiveAndEnabled && Engine.Has( c, method ) ) { Engine.Call( c, method, value ); received = true; }
			if( !received && options == SendMessageOptions.RequireReceiver )
				Debug.LogError( "SendMessage " + method + " has no receiver on " + name );
		}
		public void BroadcastMessage( string method ) { BroadcastMessage( method, null ); }
		public void BroadcastMessage( string method, object value )
		{
			SendMessage( method, value, SendMessageOptions.DontRequireReceiver );
			foreach( Transform child in transform ) child.gameObject.BroadcastMessage( method, value );
		}

		/// <summary>Active objects by name, or by a path of names from a root ("A/B").</summary>
		public static GameObject Find( string name )
		{
			if( name.Contains( "/" ) )
			{
				string path = name.TrimStart( '/' );
				string rootName = path.Split( '/' )[ 0 ];
				foreach( GameObject go in Engine.SceneObjects() )
				{
					if( go.transform.parent != null || go.name != rootName || !go.activeInHierarchy ) continue;
					Transform t = path == rootName ? go.transform : go.transform.Find( path.Substring( rootName.Length + 1 ) );
					if( t != null && t.gameObject.activeInHierarchy ) return t.gameObject;
				}
				return null;
			}
			foreach( GameObject go in Engine.SceneObjects() )
				if( go.name == name && go.activeInHierarchy ) return go;
			return null;
		}
		public static GameObject FindWithTag( string tag ) { GameObject[] all = FindGameObjectsWithTag( tag ); return all.Length > 0 ? all[ 0 ] : null; }
		/// <summary>
		/// Any tag string is accepted and an unknown one gives an empty array, unlike Unity, which
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag( string tag )
		{
			List<GameObject> l = new List<GameObject>();
			foreach( GameObject go in Engine.SceneObjects() ) if( go.tag == tag && go.activeInHierarchy ) l.Add( go );
			return l.ToArray();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Transform parent { get { return parentT; } set { SetParent( value, true ); } }
		public void SetParent( Transform p ) { SetParent( p, true ); }
		public void SetParent( Transform p, bool worldPositionStays )
		{
			Vector3 pos = position; Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if( parentT != null ) parentT.children.Remove( this );
			parentT = p;
			if( p != null ) p.children.Add( this );
			// Only position and rotation are kept, unlike Unity, which also changes localScale to
			// keep the world scale when worldPositionStays is true.
			if( worldPositionStays ) { position = pos; rotation = rot; }
			if( wasActive != gameObject.activeInHierarchy ) Engine.ActiveChanged( gameObject, !wasActive );
		}
		public Transform root { get { Transform t = this; while( t.parentT != null ) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild( int index ) { return children[ index ]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>A child by name, or a path of names ("Rim/Stick"); inactive children included.</summary>
		public Transform Find( string path )
		{
			Transform t = this;
			foreach( string part in path.Split( '/' ) )
			{
				Transform next = null;
				foreach( Transform c in t.children ) if( c.name == part && !c.destroyed ) { next = c; break; }
				if( next == null ) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild( string path ) { return Find( path ); }

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse( parentT.rotation ) * value; }
		}
		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint( localPos ); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint( value ); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler( value ); } }
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale( parentT.lossyScale, localScl ); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation( value ); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// Scale is applied as the product of the parents' local scales before the rotation, so a
		/// non-uniform scale under a rotated parent gives other points than Unity's full matrix.
		/// </summary>
		public Vector3 TransformPoint( Vector3 p ) { return position + rotation * Vector3.Scale( lossyScale, p ); }
		public Vector3 TransformPoint( float x, float y, float z ) { return TransformPoint( new Vector3( x, y, z ) ); }
		public Vector3 InverseTransformPoint( Vector3 p )
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse( rotation ) * ( p - position );
			return new Vector3( s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z );
		}
		public Vector3 TransformDirection( Vector3 d ) { return rotation * d; }
		public Vector3 InverseTransformDirection( Vector3 d ) { return Quaternion.Inverse( rotation ) * d; }

		public void Translate( Vector3 v ) { Translate( v, Space.Self ); }
		public void Translate( float x, float y, float z ) { Translate( new Vector3( x, y, z ), Space.Self ); }
		public void Translate( Vector3 v, Space space ) { position += space == Space.Self ? TransformDirection( v ) : v; }
		public void Rotate( Vector3 euler ) { Rotate( euler, Space.Self ); }
		public void Rotate( float x, float y, float z ) { Rotate( new Vector3( x, y, z ), Space.Self ); }
		public void Rotate( Vector3 euler, Space space )
		{
			Quaternion q = Quaternion.Euler( euler );
			if( space == Space.Self ) localRot = localRot * q; else rotation = q * rotation;
		}
		public void Rotate( Vector3 axis, float angle ) { Rotate( axis, angle, Space.Self ); }
		public void Rotate( Vector3 axis, float angle, Space space )
		{
			if( space == Space.Self ) localRot = localRot * Quaternion.AngleAxis( angle, axis );
			else rotation = Quaternion.AngleAxis( angle, axis ) * rotation;
		}
		public void LookAt( Transform target ) { LookAt( target.position ); }
		public void LookAt( Vector3 worldPosition ) { forward = worldPosition - position; }
		public void LookAt( Vector3 worldPosition, Vector3 up ) { rotation = Quaternion.LookRotation( worldPosition - position, up ); }
	}

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Takes a single type, unlike Unity's attribute, which also has constructors for two and
		/// three types.
		/// </summary>
		public RequireComponent( Type type ) { m_Type0 = type; }
	}
	[AttributeUsage( AttributeTargets.Field )] public class SerializeField : Attribute { }
	[AttributeUsage( AttributeTargets.Field )] public class HideInInspector : Attribute { }
	/// <summary>
	/// The min and max are dropped, unlike Unity's attribute, which keeps them as fields.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field )] public class RangeAttribute : Attribute { public RangeAttribute( float min, float max ) { } }
	[AttributeUsage( AttributeTargets.Field )] public class TooltipAttribute : Attribute { public TooltipAttribute( string tooltip ) { } }
	[AttributeUsage( AttributeTargets.Class )] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage( AttributeTargets.Class )] public class AddComponentMenu : Attribute { public AddComponentMenu( string menu ) { } }
}
