// Helpers for the scene builders: objects, children, components and wired buttons, and blank
// placeholders for art (sprites, meshes, textures, sounds) that the code only holds.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Build
	{
		public static GameObject Obj( string name, GameObject parent = null )
		{
			GameObject go = new GameObject( name );
			if( parent != null ) go.transform.SetParent( parent.transform, false );
			return go;
		}

		public static T Add<T>( string name, GameObject parent = null ) where T : Component
		{
			return Obj( name, parent ).AddComponent<T>();
		}

		/// <summary>A button that calls method on target when tapped, as EZGUI's inspector wires it.</summary>
		public static T Button<T>( string name, GameObject parent, MonoBehaviour target, string method ) where T : AutoSpriteControlBase
		{
			T button = Add<T>( name, parent );
			button.scriptWithMethodToInvoke = target;
			button.methodToInvoke = method;
			return button;
		}

		public static UIButton Button( string name, GameObject parent, MonoBehaviour target, string method )
		{
			return Button<UIButton>( name, parent, target, method );
		}

		/// <summary>Fills every still-empty inspector reference of the component with a blank
		/// placeholder of the field's type, made as a child named after the field.</summary>
		public static T Blanks<T>( T component, params string[] leaveEmpty ) where T : Component
		{
			foreach( FieldInfo f in component.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public ) )
			{
				if( f.GetValue( component ) as UnityEngine.Object != null || f.IsInitOnly || Array.IndexOf( leaveEmpty, f.Name ) >= 0 ) continue;
				object blank = f.FieldType == typeof( GameObject ) && f.Name.Replace( "m_", "" ).StartsWith( "pfb" ) ? Effect( f.Name ) : Blank( f.FieldType, f.Name, component.gameObject );
				if( blank != null ) f.SetValue( component, blank );
			}
			return component;
		}

		static object Blank( Type type, string name, GameObject parent )
		{
			if( type == typeof( GameObject ) ) return Obj( name, parent );
			if( typeof( Component ).IsAssignableFrom( type ) && !type.IsAbstract ) return Obj( name, parent ).AddComponent( type );
			if( typeof( UnityEngine.Object ).IsAssignableFrom( type ) && type.GetConstructor( Type.EmptyTypes ) != null )
			{
				UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance( type );
				o.name = name;
				return o;
			}
			if( type == typeof( Texture2D ) ) return new Texture2D( 2, 2 ) { name = name };
			return null;
		}

		/// <summary>Count children named name1, name2, ... each with a T.</summary>
		public static T[] Many<T>( string name, int count, GameObject parent ) where T : Component
		{
			T[] all = new T[ count ];
			for( int i = 0; i < count; i++ ) all[ i ] = Add<T>( name + ( i + 1 ), parent );
			return all;
		}

		/// <summary>A list-row prefab: a UIListItemContainer with the row's script, its fields blank-filled.</summary>
		public static T Row<T>( string name ) where T : Component
		{
			GameObject go = new GameObject( name );
			go.AddComponent<UIListItemContainer>();
			T row = Blanks( go.AddComponent<T>() );
			Engine.Prefab( go );
			return row;
		}

		/// <summary>A blank effect prefab: a particle system that removes itself when it ends.</summary>
		public static GameObject Effect( string name )
		{
			GameObject go = new GameObject( name );
			go.AddComponent<customCFX_AutoDestructShuriken>();
			return Engine.Prefab( go );
		}

		public static AudioClip Clip( string name ) { return new AudioClip { name = name }; }
	}
}
