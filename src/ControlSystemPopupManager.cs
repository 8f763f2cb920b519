/*
 * Runs the game-controls popup and stores the player's choice between tilt and thumbstick control.
 * SetPanelActive shows or dismisses the panel and sets the radio buttons from the saved
 * "ControlMode". Update then calls UpdatePanelHighlight every frame so the side panels follow the
 * selected button. SetCancelButtonPressed saves the current choice and raises the pressed flag,
 * which callers read through WasButtonPressed and GetButtonPressed and clear with Reset.
 */
using UnityEngine;

public class ControlSystemPopupManager : MonoBehaviour {

	public static ControlSystemPopupManager instance;

	public GameObject mainPanelObject;
	public UIPanelManager panelManager;
	public UIRadioBtn radioBtnTilt;
	public UIRadioBtn radioBtnThumbstick;
	public PackedSprite panelTilt;
	public PackedSprite panelThumbstick;
	public PackedSprite panelRightTilt;
	public PackedSprite panelRightThumbstick;

	private bool bButtonPressed = false;
	private int ButtonIndex = 0;

	//
	// Unity Functions
	//

	void Awake () 
	{
		instance = this; //initialise singleton
	}

	public void Reset()
	{
		bButtonPressed = false;
		ButtonIndex = 0;
	}

	// get button selection 
	public int GetButtonPressed()
	{
		return ButtonIndex;
	} 

	public bool WasButtonPressed()
	{
		return bButtonPressed;
	}

	/// <summary>
	/// Saves 3 when tilt is selected and 0 otherwise; SetPanelActive reads any value but 3 as
	/// thumbstick.
	/// </summary>
	public void SetCancelButtonPressed()
	{
		bButtonPressed = true;
		ButtonIndex = 0;	// cancel/cross

		if(radioBtnTilt.Value)
		{
			PlayerPrefs.SetInt("ControlMode", 3);		// tilt
		}
		else 
		{
			PlayerPrefs.SetInt("ControlMode", 0);		// thumbsticks
		}
	}




	//
	// OTHER FUNCTIONS
	// 

	public void SetPanelActive(bool bActive)
	{
		if (bActive)
		{
			bButtonPressed = false;

			mainPanelObject.SetActive (true);

			panelManager.BringIn("PanelGameControls");
		}
		else
		{
			panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Auto);
		}

		// PlayerPrefs.GetInt returns 0 for a missing key, so on a first run the thumbstick button
		// starts selected.
		int curMode = PlayerPrefs.GetInt("ControlMode");
		if(curMode == 3)
		{
			radioBtnTilt.Value = true;
			radioBtnThumbstick.Value = false;
		}
		else
		{
			radioBtnTilt.Value = false;
			radioBtnThumbstick.Value = true;
		}

		UpdatePanelHighlight();
	}


	// Use this for initialization
	void Start () 
	{
	}
	
	void Update () 
	{
		UpdatePanelHighlight();	
	}

	// Update panel highlight
	void UpdatePanelHighlight()
	{
		// The selected mode's left and right panels play animation 1 and the other pair plays
		// animation 0.
		if(radioBtnTilt.Value)
		{
			panelTilt.PlayAnim(1);
			panelRightTilt.PlayAnim(1);

			panelThumbstick.PlayAnim(0);
			panelRightThumbstick.PlayAnim(0);
		}
		else
		{
			panelTilt.PlayAnim(0);
			panelRightTilt.PlayAnim(0);

			panelThumbstick.PlayAnim(1);
			panelRightThumbstick.PlayAnim(1);
		}
	}

	void OnPostRender()
	{
	}
}
