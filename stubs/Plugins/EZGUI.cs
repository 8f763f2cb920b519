// Stand-in for the EZGUI / SpriteManager 2 UI plug-in: sprites and texts keep their state;
// controls take the host's taps (PRESS, RELEASE, TAP to the input delegate, then methodToInvoke
// on scriptWithMethodToInvoke); toggles, radio buttons, sliders and text fields keep and report
// their values; scroll lists make their items from prefabs; the panel manager brings in a panel
// by name; UIManager locks input.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG, RELEASE_OFF, MOVE_OFF }
	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate( ref POINTER_INFO ptr );
public delegate void EZValueChangedDelegate( IUIObject obj );

public interface IUIObject
{
	GameObject gameObject { get; }
	bool controlIsEnabled { get; set; }
}
public interface IUIListObject : IUIObject
{
	int Index { get; set; }
	string Text { get; set; }
}

/// <summary>A sprite: colour, hidden flag, texture and the animation (frame) last played.</summary>
public class SpriteRoot : MonoBehaviour
{
	Color color = Color.white;
	bool hidden;
	public int CurrentAnim;
	public Texture2D Texture;
	public Color Color { get { return color; } set { color = value; } }
	public virtual void SetColor( Color c ) { color = c; }
	public void Hide( bool tf ) { hidden = tf; }
	public bool IsHidden() { return hidden; }
	public void PlayAnim( int index ) { CurrentAnim = index; }
	public void SetTexture( Texture2D tex ) { Texture = tex; }
}
public class PackedSprite : SpriteRoot { }
public class SimpleSprite : SpriteRoot { }

public class SpriteText : MonoBehaviour
{
	string text = "";
	Color color = Color.white;
	public float characterSize = 1f;
	public bool hidden;
	public string Text { get { return text; } set { text = value ?? ""; } }
	public string DisplayString { get { return text; } }
	public Color Color { get { return color; } }
	public void SetColor( Color c ) { color = c; }
	public void SetCharacterSize( float size ) { characterSize = size; }
	public void Hide( bool tf ) { hidden = tf; }
}

/// <summary>A control that the host's tap reaches.</summary>
public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	EZInputDelegate inputDelegate;
	EZValueChangedDelegate changeDelegate;
	bool isEnabled = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public SpriteText spriteText;
	string text = "";
	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : text; }
		set { if( spriteText != null ) spriteText.Text = value; else text = value ?? ""; }
	}
	public bool controlIsEnabled { get { return isEnabled; } set { isEnabled = value; } }
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }
	/// <summary>DISABLED makes the control inert; any other state enables it.</summary>
	public void SetControlState( CONTROL_STATE s ) { isEnabled = s != CONTROL_STATE.DISABLED; }
	public void SetInputDelegate( EZInputDelegate del ) { inputDelegate = del; }
	public void AddValueChangedDelegate( EZValueChangedDelegate del ) { changeDelegate += del; }

	/// <summary>A finger down and up on the control, as the host's tap command gives it.</summary>
	public void Tap()
	{
		if( !isEnabled || IsHidden() || !gameObject.activeInHierarchy || UIManager.IsLocked ) return;
		Send( POINTER_INFO.INPUT_EVENT.PRESS );
		Send( POINTER_INFO.INPUT_EVENT.RELEASE );
		OnTapped();
		Send( POINTER_INFO.INPUT_EVENT.TAP );
		Invoked();
	}
	void Send( POINTER_INFO.INPUT_EVENT evt )
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this };
		if( inputDelegate != null ) inputDelegate( ref ptr );
	}
	/// <summary>Where a control changes its value when tapped.</summary>
	protected virtual void OnTapped() { }
	protected void Changed() { if( changeDelegate != null ) changeDelegate( this ); }
	protected void Invoked()
	{
		if( scriptWithMethodToInvoke != null && !string.IsNullOrEmpty( methodToInvoke ) )
			Engine.Call( scriptWithMethodToInvoke, methodToInvoke );
	}
}

public class UIButton : AutoSpriteControlBase { }

public class UIStateToggleBtn : AutoSpriteControlBase
{
	int state;
	public int StateCount = 2;
	public int StateNum { get { return state; } }
	public void SetToggleState( int s ) { state = s; }
	public void ToggleState() { state = ( state + 1 ) % StateCount; }
	protected override void OnTapped() { ToggleState(); Changed(); }
}

/// <summary>A radio button: turning one on turns off the others of its group under the same parent.</summary>
public class UIRadioBtn : AutoSpriteControlBase
{
	bool value;
	public int radioGroup;
	public bool Value
	{
		get { return value; }
		set
		{
			bool was = this.value;
			this.value = value;
			if( value && transform.parent != null )
				foreach( UIRadioBtn other in transform.parent.GetComponentsInChildren<UIRadioBtn>( true ) )
					if( other != this && other.radioGroup == radioGroup && other.value ) { other.value = false; other.Changed(); }
			if( was != value ) Changed();
		}
	}
	protected override void OnTapped() { Value = true; }
}

public class UISlider : AutoSpriteControlBase
{
	float value;
	public float Value { get { return value; } set { float v = Mathf.Clamp01( value ); if( v != this.value ) { this.value = v; Changed(); } } }
}

public class UITextField : AutoSpriteControlBase
{
	public delegate void FocusDelegate( UITextField field );
	FocusDelegate focusDelegate;
	string text = "";
	public int maxLength;
	public override string Text { get { return text; } set { text = value ?? ""; } }
	public void SetFocusDelegate( FocusDelegate del ) { focusDelegate = del; }
	/// <summary>The host's typing: focus, the text, then the commit that calls methodToInvoke.</summary>
	public void Type( string typed )
	{
		if( !controlIsEnabled || UIManager.IsLocked ) return;
		if( focusDelegate != null ) focusDelegate( this );
		Text = maxLength > 0 && typed.Length > maxLength ? typed.Substring( 0, maxLength ) : typed;
		Changed();
		Invoked();
	}
}

public class UIListItem : UIButton, IUIListObject
{
	public int Index { get; set; }
}
public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }
	public string Text { get; set; }
	public bool controlIsEnabled { get; set; }
}

/// <summary>A list whose items are copies of prefabs, made under the list's object.</summary>
public class UIScrollList : MonoBehaviour
{
	readonly List<IUIListObject> items = new List<IUIListObject>();
	public int ScrolledTo = -1;
	public int Count { get { return items.Count; } }
	public IUIListObject GetItem( int index ) { return index >= 0 && index < items.Count ? items[ index ] : null; }
	public IUIListObject CreateItem( GameObject prefab ) { return CreateItem( prefab, null ); }
	public IUIListObject CreateItem( GameObject prefab, string text )
	{
		GameObject copy = (GameObject)Instantiate( prefab );
		copy.name = prefab.name + items.Count;
		copy.transform.SetParent( transform, false );
		IUIListObject item = copy.GetComponent<IUIListObject>();
		item.Index = items.Count;
		if( text != null ) item.Text = text;
		items.Add( item );
		return item;
	}
	public void ClearList( bool destroy )
	{
		foreach( IUIListObject item in items ) if( destroy ) Destroy( item.gameObject ); else item.gameObject.SetActive( false );
		items.Clear();
	}
	public void ScrollToItem( int index, float scrollTime ) { ScrolledTo = index; }
}

/// <summary>A panel of a panel manager.</summary>
public class UIPanel : MonoBehaviour { }

/// <summary>Brings in one of its child panels by name, dismissing the current one. At Start every
/// panel but the initial one is hidden.</summary>
public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Forwards, Backwards, Auto, NONE, LEFT }
	public GameObject CurrentPanel, initialPanel;
	void Start()
	{
		foreach( Transform panel in transform ) panel.gameObject.SetActive( panel.gameObject == initialPanel );
		CurrentPanel = initialPanel;
	}
	public void BringIn( string panelName ) { BringIn( panelName, MENU_DIRECTION.Auto ); }
	public void BringIn( string panelName, MENU_DIRECTION direction )
	{
		Transform panel = transform.Find( panelName );
		if( panel == null ) { Debug.LogWarning( "No panel " + panelName + " under " + name ); return; }
		if( CurrentPanel != null && CurrentPanel != panel.gameObject ) CurrentPanel.SetActive( false );
		CurrentPanel = panel.gameObject;
		CurrentPanel.SetActive( true );
	}
	public void Dismiss() { Dismiss( MENU_DIRECTION.Auto ); }
	public void Dismiss( MENU_DIRECTION direction )
	{
		if( CurrentPanel != null ) CurrentPanel.SetActive( false );
		CurrentPanel = null;
	}
}

/// <summary>EZGUI's manager: input lock, counted as in EZGUI.</summary>
public class UIManager : MonoBehaviour
{
	static UIManager current;
	int locks;
	public static UIManager instance { get { if( current == null ) current = new GameObject( "UIManager" ).AddComponent<UIManager>(); return current; } }
	public static bool IsLocked { get { return current != null && current.locks > 0; } }
	void Awake() { current = this; }
	public void LockInput() { locks++; }
	public void UnlockInput() { if( locks > 0 ) locks--; }
}
