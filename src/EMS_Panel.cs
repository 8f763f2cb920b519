/*
 * Base for menu panels: Start looks up the panel manager, marks start as complete and clears any
 * pending target panel. Subclasses store a panel name in nextPanel, set isNextPanelSet, and then
 * call GoToPanel to bring that panel in. The popup callbacks and lifecycle hooks are empty
 * virtuals for subclasses to override.
 */
using UnityEngine;

public class EMS_Panel : MonoBehaviour, IPopupPanel
{
    protected UIPanelManager panelManager;
    protected bool isStartEventComplete = false;
    protected bool isNextPanelSet = false;
    protected string nextPanel = string.Empty;

    public virtual void OnPopupOkEvent() { }
    public virtual void OnPopupNoEvent() { }
    public virtual void OnPopupCancelEvent() { }

    protected virtual void OnEnable() { }

    protected virtual void Start()
    {
        // Requires an active scene object named MainPanelManager that carries a UIPanelManager.
        panelManager = GameObject.Find("MainPanelManager").GetComponent<UIPanelManager>();
        isStartEventComplete = true;
        isNextPanelSet = false;
        nextPanel = string.Empty;
    }

    protected virtual void Update() { }

    protected void GoToPanel()
    {
        // The flag is cleared before the empty-name check, so even a rejected call lets a new
        // target be set.
        isNextPanelSet = false;
        
        if(string.Empty == nextPanel)
        {
			Dbug.log("Warning: {0} EMS_Panel->GoToPanel attempting to open an unspecified menu panel.", name);
            return;
        }
        
        panelManager.BringIn(nextPanel);
    }
}
