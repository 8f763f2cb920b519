/*
 * Holds a static instance set in Awake that shows or dismisses the tutorials panel and records
 * whether a button was pressed and which one. SetPanelActive(true) clears the pressed flag,
 * SetResumeButtonPressed records index 0, and callers poll WasButtonPressed and GetButtonPressed.
 */
using UnityEngine;

public class TutorialPopupManager : MonoBehaviour 
{
	public static TutorialPopupManager instance;
	
	public GameObject mainPanelObject;
	public UIPanelManager panelManager;
	bool bButtonPressed;
	int ButtonIndex;
	
	void Awake() {
		instance = this;
	}
	
	//==========================================================================================================//
	
	public void Reset() {
		bButtonPressed = false;
		ButtonIndex = 0;
	}
	
	public int GetButtonPressed() {
		return ButtonIndex;
	}
	
	public bool WasButtonPressed() {
		return bButtonPressed;
	}
	
	public void SetResumeButtonPressed() {
		bButtonPressed = true;
		ButtonIndex = 0;
	}
	
	public void SetPanelActive(bool bActive) {
		if(bActive) {
			bButtonPressed = false;
			mainPanelObject.SetActive(true);
			panelManager.BringIn("PanelTutorials");
		}
		else {
			panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.LEFT);
		}
	}

	void Start () {
	}
	
	void Update () {
		
	}
    void OnPostRender()
    {

    }
}
