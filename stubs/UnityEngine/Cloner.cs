// Stand-in for Unity's Instantiate: a deep copy of an object with its children and components,
// where references inside the copy point at the copy, as in Unity, and a plain class object in a
// field is copied too, so that a copy never shares one with its prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly MethodInfo memberwiseClone = typeof( object ).GetMethod( "MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic );

		internal static Object Clone( Object original, Vector3? position, Quaternion? rotation )
		{
			GameObject source = original as GameObject ?? ( (Component)original ).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree( source, null, map );
			copy.name = source.name + "(Clone)";
			if( position.HasValue ) copy.transform.position = position.Value;
			if( rotation.HasValue ) copy.transform.rotation = rotation.Value;
			foreach( KeyValuePair<Object, Object> pair in map )
				if( pair.Value is Component && !( pair.Value is Transform ) ) RemapFields( pair.Value, map );
			if( !Engine.Building && copy.activeInHierarchy ) Engine.ActiveChanged( copy, true );
			return map[ original ];
		}

		static GameObject CopyTree( GameObject source, Transform parent, Dictionary<Object, Object> map )
		{
			bool building = Engine.Building;
			GameObject go = new GameObject( source.name );
			go.tag = source.tag; go.layer = source.layer;
			go.activeSelfFlag = source.activeSelfFlag;
			Transform t = go.transform, st = source.transform;
			if( parent != null ) { t.parentT = parent; parent.children.Add( t ); }
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[ source ] = go; map[ st ] = t;
			foreach( Component c in source.components )
			{
				if( c is Transform || c.destroyed ) continue;
				// MemberwiseClone copies every field of the component, private and unserialized
				// ones included, so the copy starts with the original's runtime state; Unity's
				// Instantiate copies only serialized fields and leaves the others at their
				// defaults.
				Component cc = (Component)memberwiseClone.Invoke( c, null );
				cc.owner = go;
				MonoBehaviour mb = cc as MonoBehaviour;
				if( mb != null )
				{
					mb.awoken = mb.started = false;
					mb.coroutines = new List<Coroutine>();
					mb.invokes = new List<Engine.Invocation>();
				}
				go.components.Add( cc );
				map[ c ] = cc;
				if( mb != null ) Engine.AddCopy( mb );
			}
			foreach( Transform child in st.children ) CopyTree( child.gameObject, t, map );
			return go;
		}

		static void RemapFields( object target, Dictionary<Object, Object> map )
		{
			for( Type type = target.GetType(); type != null && type != typeof( Component ) && type != typeof( object ); type = type.BaseType )
			{
				if( type == typeof( Behaviour ) || type == typeof( MonoBehaviour ) ) continue;
				foreach( FieldInfo f in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					if( !f.FieldType.IsValueType || !f.FieldType.IsPrimitive ) f.SetValue( target, Remap( f.GetValue( target ), map ) );
			}
		}

		static object Remap( object value, Dictionary<Object, Object> map )
		{
			if( value == null ) return null;
			Object o = value as Object;
			if( !ReferenceEquals( o, null ) ) { Object m; return map.TryGetValue( o, out m ) ? m : o; }
			Array array = value as Array;
			if( array != null )
			{
				Array copy = (Array)array.Clone();
				for( int i = 0; i < copy.Length; i++ ) copy.SetValue( Remap( copy.GetValue( i ), map ), i );
				return copy;
			}
			Type type = value.GetType();
			if( value is IList && type.IsGenericType )
			{
				IList copy = (IList)Activator.CreateInstance( type );
				foreach( object item in (IList)value ) copy.Add( Remap( item, map ) );
				return copy;
			}
			if( value is Delegate ) return null;
			if( type.IsClass && type.Assembly != typeof( object ).Assembly )
			{
				object copy = memberwiseClone.Invoke( value, null );
				RemapFields( copy, map );
				return copy;
			}
			return value;
		}
	}
}
