// Stand-in for Unity's built-in components. Rendering, audio and animation only keep the state
// that callers set and read; physics is plain: CharacterController.Move moves the object, trigger
// colliders send OnTriggerEnter/Stay/Exit while their bounds overlap another collider, and
// Physics.Raycast tests the colliders' bounds on the layers asked for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public byte[] data;
		public Texture2D( int width, int height ) { this.width = width; this.height = height; }
		/// <summary>
		/// Only stores the bytes and reports whether any were given; unlike Unity, which decodes
		/// PNG or JPG data and resizes the texture, width and height stay as constructed.
		/// </summary>
		public bool LoadImage( byte[] bytes ) { data = bytes; return bytes != null && bytes.Length > 0; }
	}
	/// <summary>
	/// Always returns a new Shader with the given name; Unity returns null when no shader of that
	/// name exists.
	/// </summary>
	public class Shader : Object { public static Shader Find( string name ) { return new Shader { name = name }; } }
	public class Material : Object
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		public Shader shader;
		/// <summary>
		/// Copies only color, mainTexture and shader, so texture offsets and scale are not carried
		/// over as they are in Unity.
		/// </summary>
		public Material( Material source ) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; }
		public Material( Shader shader ) { this.shader = shader; }
		public Material() { }
		public void SetTextureOffset( string property, Vector2 offset ) { offsets[ property ] = offset; if( property == "_MainTex" ) mainTextureOffset = offset; }
		/// <summary>
		/// The property name is ignored and the main color is always set; Unity sets only the named
		/// shader property.
		/// </summary>
		public void SetColor( string property, Color c ) { color = c; }
	}
	public class Mesh : Object { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class Renderer : Component
	{
		Material shared;
		Material[] all;
		public bool enabled = true;
		public Material sharedMaterial { get { return shared ?? ( shared = new Material() ); } set { shared = value; } }
		/// <summary>
		/// Reading material returns the shared material itself, whereas Unity gives this renderer
		/// its own copy on first access, so a change here reaches every renderer that shares it.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { shared = value; } }
		public Material[] materials { get { return all ?? ( all = new[] { sharedMaterial } ); } set { all = value; } }
		/// <summary>
		/// Built from the transform's position and scale alone; Unity's renderer bounds enclose the
		/// world-space mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds( transform.position, transform.lossyScale ); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[ 2 ];
		public void SetVertexCount( int n ) { Array.Resize( ref positions, n ); }
		public void SetPosition( int i, Vector3 p ) { positions[ i ] = p; }
	}
	public class TrailRenderer : Renderer { public float time; }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class Font : Object { }
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1f;
		public int fontSize;
		public FontStyle fontStyle;
		public Font font;
	}

	public class AudioClip : Object { public float length = 1f; }
	public class AudioSource : Behaviour
	{
		float playUntil = -1f;
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get { return playUntil >= 0 && ( loop || Time.time < playUntil ); } }
		public void Play() { playUntil = Time.time + ( clip != null ? clip.length : 0f ); }
		/// <summary>
		/// The delay is ignored and playback starts at once; Unity waits the given number of
		/// samples.
		/// </summary>
		public void Play( ulong delay ) { Play(); }
		public void Stop() { playUntil = -1f; }
		public void Pause() { playUntil = -1f; }
		public void PlayOneShot( AudioClip c ) { PlayOneShot( c, 1f ); }
		public void PlayOneShot( AudioClip c, float scale ) { LastOneShot = c; }
		/// <summary>The last clip played with PlayOneShot.</summary>
		public AudioClip LastOneShot;
	}
	public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

	public class Camera : Behaviour
	{
		public static Camera main { get { GameObject go = GameObject.FindWithTag( "MainCamera" ); return go != null ? go.GetComponent<Camera>() : null; } }
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[ 32 ];
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth, aspect = 4f / 3f;
		/// <summary>
		/// No perspective or orthographic projection is applied: the point's camera-local x and y
		/// are simply offset by the screen centre, unlike Unity, which projects through the
		/// camera's field of view.
		/// </summary>
		public Vector3 WorldToScreenPoint( Vector3 p ) { Vector3 l = transform.InverseTransformPoint( p ); return new Vector3( Screen.width / 2 + l.x, Screen.height / 2 + l.y, l.z ); }
		public Vector3 ScreenToWorldPoint( Vector3 p ) { return transform.TransformPoint( new Vector3( p.x - Screen.width / 2, p.y - Screen.height / 2, p.z ) ); }
	}
	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour { public Color color = Color.white; public float range = 10f; public LightType type; }
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	/// <summary>A scene's render settings: each scene load starts from these defaults.</summary>
	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode;
		public static Color fogColor, ambientLight;
		public static float fogDensity, fogStartDistance, fogEndDistance;
		public static Material skybox;
		static RenderSettings() { Reset(); }
		internal static void Reset()
		{
			fog = false; fogMode = FogMode.ExponentialSquared; fogColor = ambientLight = Color.grey;
			fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f; skybox = null;
		}
	}
	public static class Gizmos
	{
		public static Color color;
		public static void DrawIcon( Vector3 center, string name ) { }
		public static void DrawIcon( Vector3 center, string name, bool allowScaling ) { }
		public static void DrawLine( Vector3 a, Vector3 b ) { }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer, StopAll }
	public class AnimationState { public float speed = 1f, time, length = 1f, weight = 1f, normalizedTime; public bool enabled; public WrapMode wrapMode; public string name; }
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;
		public WrapMode wrapMode;
		/// <summary>
		/// A name with no state gets a new one here; Unity's indexer returns null for an unknown
		/// name.
		/// </summary>
		public AnimationState this[ string name ] { get { AnimationState s; if( !states.TryGetValue( name, out s ) ) states[ name ] = s = new AnimationState { name = name }; return s; } }
		public bool Play() { return true; }
		public bool Play( string name ) { playing = name; this[ name ].normalizedTime = 0; return true; }
		public bool Play( string name, PlayMode mode ) { return Play( name ); }
		public void CrossFade( string name ) { playing = name; }
		public void CrossFade( string name, float fade ) { playing = name; }
		public void Stop() { playing = null; }
		public bool isPlaying { get { return playing != null; } }
		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}

	/// <summary>A particle effect that is alive for its duration after it starts.</summary>
	public class ParticleSystem : Component
	{
		float startedAt;
		bool playing = true;
		public float duration = 1f, emissionRate = 10f, startSpeed = 1f, startSize = 1f, startLifetime = 1f;
		public bool loop, enableEmission = true, playOnAwake = true;
		public bool isPlaying { get { return playing && ( loop || Time.time - startedAt < duration ); } }
		public bool IsAlive() { return IsAlive( true ); }
		/// <summary>
		/// Only reports isPlaying; Unity's IsAlive stays true after Stop while emitted particles
		/// are still alive.
		/// </summary>
		public bool IsAlive( bool withChildren ) { return isPlaying; }
		public void Play() { Play( true ); }
		public void Play( bool withChildren ) { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
		public void Clear() { }
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center;
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		public virtual Vector3 Extents { get { return Vector3.one * 0.5f; } }
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, e = Extents;
				// The box is never rotated: local extents are only scaled. Unity's bounds enclose
				// the rotated collider.
				return new Bounds( transform.TransformPoint( center ), 2f * new Vector3( Math.Abs( s.x * e.x ), Math.Abs( s.y * e.y ), Math.Abs( s.z * e.z ) ) );
			}
		}
	}
	public class BoxCollider : Collider { public Vector3 size = Vector3.one; public override Vector3 Extents { get { return size * 0.5f; } } }
	/// <summary>
	/// Each axis is scaled separately, so a non-uniform scale stretches the sphere into a box;
	/// Unity scales the radius by the largest axis.
	/// </summary>
	public class SphereCollider : Collider { public float radius = 0.5f; public override Vector3 Extents { get { return Vector3.one * radius; } } }
	public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; public override Vector3 Extents { get { return new Vector3( radius, height / 2, radius ); } } }
	/// <summary>
	/// Uses the base unit-cube extents whatever the mesh is; Unity fits the mesh.
	/// </summary>
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		public override Vector3 Extents { get { return new Vector3( radius, height / 2, radius ); } }
		/// <summary>Moves by motion; there is no solid geometry to stop it.</summary>
		public CollisionFlags Move( Vector3 motion )
		{
			transform.position += motion;
			velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
			// Always false, because nothing beneath is ever touched; in Unity it is true after a
			// move that ends touching ground.
			isGrounded = false;
			collisionFlags = CollisionFlags.None;
			return collisionFlags;
		}
	}
	/// <summary>
	/// Treated as a 3D box one unit deep that takes part in Physics.Simulate and Raycast; in Unity
	/// a 2D collider belongs to Physics2D.
	/// </summary>
	public class BoxCollider2D : Collider { public Vector2 size = Vector2.one; public override Vector3 Extents { get { return new Vector3( size.x / 2, size.y / 2, 0.5f ); } } }

	/// <summary>A body that moves with its velocity each fixed step; gravity pulls it when asked.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		public void AddForce( Vector3 force ) { AddForce( force, ForceMode.Force ); }
		public void AddForce( Vector3 force, ForceMode mode )
		{
			velocity += mode == ForceMode.Impulse ? force / mass : mode == ForceMode.VelocityChange ? force : mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force / mass * Time.fixedDeltaTime;
		}
		public void AddTorque( Vector3 torque ) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
		internal void Integrate()
		{
			if( isKinematic ) return;
			if( useGravity ) velocity += Physics.gravity * Time.fixedDeltaTime;
			velocity *= Math.Max( 0f, 1f - drag * Time.fixedDeltaTime );
			transform.position += velocity * Time.fixedDeltaTime;
			transform.Rotate( angularVelocity * Mathf.Rad2Deg * Time.fixedDeltaTime, Space.World );
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3( 0, -9.81f, 0 );
		public const int DefaultRaycastLayers = ~4;
		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();

		static List<Collider> Colliders()
		{
			List<Collider> l = new List<Collider>();
			foreach( GameObject go in Engine.SceneObjects() )
				if( go.activeInHierarchy ) foreach( Collider c in go.GetComponents<Collider>() ) if( c.enabled ) l.Add( c );
			return l;
		}

		public static void IgnoreCollision( Collider a, Collider b ) { IgnoreCollision( a, b, true ); }
		public static void IgnoreCollision( Collider a, Collider b, bool ignore )
		{
			if( ignore ) ignored.Add( new KeyValuePair<Collider, Collider>( a, b ) ); else ignored.Remove( new KeyValuePair<Collider, Collider>( a, b ) );
		}

		/// <summary>One fixed step: bodies move, then trigger messages for overlaps that began, go on or ended.</summary>
		internal static void Simulate()
		{
			foreach( GameObject go in Engine.SceneObjects() )
				if( go.activeInHierarchy ) foreach( Rigidbody rb in go.GetComponents<Rigidbody>() ) rb.Integrate();
			List<Collider> all = Colliders();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for( int i = 0; i < all.Count; i++ )
				for( int j = 0; j < all.Count; j++ )
				{
					Collider trigger = all[ i ], other = all[ j ];
					// No Rigidbody is needed on either side for a trigger message, unlike Unity;
					// colliders on the same GameObject never pair, and a pair of triggers is
					// counted only once.
					if( i == j || !trigger.isTrigger || ( other.isTrigger && j < i ) || trigger.gameObject == other.gameObject ) continue;
					if( ignored.Contains( new KeyValuePair<Collider, Collider>( trigger, other ) ) || ignored.Contains( new KeyValuePair<Collider, Collider>( other, trigger ) ) ) continue;
					if( trigger.bounds.Intersects( other.bounds ) ) now.Add( new KeyValuePair<Collider, Collider>( trigger, other ) );
				}
			foreach( KeyValuePair<Collider, Collider> p in now )
				Send( p, touching.Contains( p ) ? "OnTriggerStay" : "OnTriggerEnter" );
			foreach( KeyValuePair<Collider, Collider> p in touching )
				if( !now.Contains( p ) && p.Key && p.Value ) Send( p, "OnTriggerExit" );
			touching.Clear();
			touching.UnionWith( now );
		}
		static void Send( KeyValuePair<Collider, Collider> p, string message )
		{
			if( p.Key && p.Value ) p.Key.gameObject.SendMessage( message, p.Value, SendMessageOptions.DontRequireReceiver );
			if( p.Key && p.Value ) p.Value.gameObject.SendMessage( message, p.Key, SendMessageOptions.DontRequireReceiver );
		}

		public static bool Raycast( Vector3 origin, Vector3 direction ) { RaycastHit h; return Raycast( origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers ); }
		public static bool Raycast( Vector3 origin, Vector3 direction, float distance ) { RaycastHit h; return Raycast( origin, direction, out h, distance, DefaultRaycastLayers ); }
		public static bool Raycast( Vector3 origin, Vector3 direction, float distance, int layerMask ) { RaycastHit h; return Raycast( origin, direction, out h, distance, layerMask ); }
		public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hit ) { return Raycast( origin, direction, out hit, Mathf.Infinity, DefaultRaycastLayers ); }
		public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hit, float distance ) { return Raycast( origin, direction, out hit, distance, DefaultRaycastLayers ); }
		public static bool Raycast( Ray ray, out RaycastHit hit, float distance ) { return Raycast( ray.origin, ray.direction, out hit, distance, DefaultRaycastLayers ); }
		public static bool Raycast( Ray ray, out RaycastHit hit, float distance, int layerMask ) { return Raycast( ray.origin, ray.direction, out hit, distance, layerMask ); }
		/// <summary>The nearest non-trigger collider on the masked layers whose bounds the ray enters.</summary>
		public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask )
		{
			hit = new RaycastHit();
			direction = direction.normalized;
			float best = distance;
			foreach( Collider c in Colliders() )
			{
				if( c.isTrigger || ( layerMask & ( 1 << c.gameObject.layer ) ) == 0 ) continue;
				float t;
				Vector3 normal;
				// tmin starts at 0, so a ray whose origin lies inside a box hits it at distance 0
				// with normal -direction; Unity does not report colliders the ray starts inside.
				if( Enter( c.bounds, origin, direction, out t, out normal ) && t <= best )
				{
					best = t;
					hit = new RaycastHit { collider = c, distance = t, point = origin + direction * t, normal = normal };
				}
			}
			return hit.collider != null;
		}
		static bool Enter( Bounds b, Vector3 o, Vector3 d, out float t, out Vector3 normal )
		{
			float tmin = 0f, tmax = float.MaxValue;
			normal = -d;
			for( int i = 0; i < 3; i++ )
			{
				if( Math.Abs( d[ i ] ) < 1e-8f ) { if( o[ i ] < b.min[ i ] || o[ i ] > b.max[ i ] ) { t = 0; return false; } continue; }
				float t1 = ( b.min[ i ] - o[ i ] ) / d[ i ], t2 = ( b.max[ i ] - o[ i ] ) / d[ i ];
				if( t1 > t2 ) { float s = t1; t1 = t2; t2 = s; }
				if( t1 > tmin ) { tmin = t1; normal = Vector3.zero; normal[ i ] = -Math.Sign( d[ i ] ); }
				tmax = Math.Min( tmax, t2 );
				if( tmin > tmax ) { t = 0; return false; }
			}
			t = tmin;
			return true;
		}
	}
}
