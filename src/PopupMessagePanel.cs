/*
 * Drives a popup dialog with up to three text labels and OK, No and Cancel buttons. An
 * OnShowPanelEvent overload records the caller as targetPanel, fills or clears the labels, reflows
 * the first label to textWidthLimit, and asks popupPanelManager to bring in the panel named after
 * this object's parent. A button handler then plays the click feedback, forwards the choice to
 * targetPanel if one was given, tells PopupManager the popup closed and dismisses the panel.
 * OnEnable sets the button captions from TextManager, but only on enables after Start has run.
 */
using UnityEngine;
using System.Collections;

public class PopupMessagePanel : MonoBehaviour
{
    /// <summary>
    /// Shows and hides this popup; the panel is addressed by the parent GameObject's name in every
    /// BringIn call.
    /// </summary>
    public UIPanelManager popupPanelManager;

    public TextMesh lblMessage01;
    public TextMesh lblMessage02;
    public TextMesh lblMessage03;

    public UIButton	btnOK;
    public UIButton btnCancel;
    public UIButton btnNo;

    /// <summary>
    /// Width handed to TextManager.Reflow whenever an OnShowPanelEvent overload sets the first
    /// label.
    /// </summary>
    public int textWidthLimit = 0;

    /// <summary>
    /// Receiver of the button choice, set by every OnShowPanelEvent overload; when it is null the
    /// buttons only close the popup.
    /// </summary>
    protected IPopupPanel targetPanel;

    /// <summary>
    /// When false, OnEnable leaves the button captions as they are.
    /// </summary>
    public bool buttonsDisplayText = true;

    /// <summary>
    /// Set in Start; Unity runs OnEnable before Start when the object first activates, so the first
    /// enable skips caption setup.
    /// </summary>
    protected bool isStartEventComplete = false;

    /// <summary>
    /// Sets the first label only, without the reflow that the show overloads apply.
    /// </summary>
    public void SetMessage( string message )
    {
        if( null != lblMessage01 )
        {
            lblMessage01.text = message;
        }
    }

    public void SetMessage02( string message )
    {
        if( null != lblMessage02 )
        {
            lblMessage02.text = message;
        }
    }

    public void SetMessage03( string message )
    {
        if( null != lblMessage03 )
        {
            lblMessage03.text = message;
        }
    }

    /// <summary>
    /// Shows the popup with all three labels blank; both branches leave targetPanel equal to
    /// target.
    /// </summary>
    public virtual void OnShowPanelEvent( IPopupPanel target )
    {
        if( null != target )
        {
            targetPanel = target;
        }
        else
        {
            targetPanel = null;
        }

        if( null != lblMessage01 )
        {
            lblMessage01.text = string.Empty;
        }

        if( null != lblMessage02 )
        {
            lblMessage02.text = string.Empty;
        }

        if( null != lblMessage03 )
        {
            lblMessage03.text = string.Empty;
        }

        // Throws if the panel has no parent transform or popupPanelManager is unassigned.
        popupPanelManager.BringIn(transform.parent.name);
    }

    /// <summary>
    /// Shows one message in the first label, reflowed to textWidthLimit, and clears the other two.
    /// </summary>
    public virtual void OnShowPanelEvent( IPopupPanel target, string message )
    {       
        if( null != target )
        {
            targetPanel = target;
        }
        else
        {
            targetPanel = null;
        }

        if( null != lblMessage01 )
        {
            lblMessage01.text = message;            
            // Must follow the assignment, because the reflow reads the label's current text.
            ReflowMessageText();            
        }

        if( null != lblMessage02 )
        {
            lblMessage02.text = string.Empty;
        }

        if( null != lblMessage03 )
        {
            lblMessage03.text = string.Empty;
        }

        popupPanelManager.BringIn(transform.parent.name);
    }

    /// <summary>
    /// Same as the single-message overload, but first sets the first label's characterSize to
    /// fontSize; not virtual, so subclasses cannot override it.
    /// </summary>
    public void OnShowPanelEvent( IPopupPanel target, string message, float fontSize )
    {
        targetPanel = target;

        if( null != lblMessage01 )
        {
            lblMessage01.characterSize = fontSize;
            lblMessage01.text = message;
            ReflowMessageText();
        }

        if( null != lblMessage02 )
        {
            lblMessage02.text = string.Empty;
        }

        if( null != lblMessage03 )
        {
            lblMessage03.text = string.Empty;
        }

        popupPanelManager.BringIn(transform.parent.name);
    }

    /// <summary>
    /// Fills all three labels; only the first is reflowed.
    /// </summary>
    public virtual void OnShowPanelEvent( IPopupPanel target, string message01, string message02, string message03 )
    {
        targetPanel = target;

        if( null != lblMessage01 )
        {
            lblMessage01.text = message01;
            ReflowMessageText();
        }

        if( null != lblMessage02 )
        {
            lblMessage02.text = message02;
        }

        if( null != lblMessage03 )
        {
            lblMessage03.text = message03;
        }

        popupPanelManager.BringIn(transform.parent.name);
    }

    /// <summary>
    /// Replaces the first label's text with its reflowed form; every caller checks lblMessage01 for
    /// null first because this method does not.
    /// </summary>
    private void ReflowMessageText()
    {
        string s = TextManager.Reflow( lblMessage01.text, textWidthLimit );

        lblMessage01.text = s;
    }

    // __________Begin Event Delegates__________
    public virtual void OnOkEvent()
    {
        // targetPanel's handler runs before PopupClosed and Dismiss are called.
        MainMenuManager.instance.OnButtonClickEvent();

        if( null != targetPanel )
        {
            targetPanel.OnPopupOkEvent();
        }

        PopupManager.instance.PopupClosed();
        popupPanelManager.Dismiss();
    }

    /// <summary>
    /// Same sequence as OnOkEvent, routed to OnPopupNoEvent; not virtual.
    /// </summary>
    public void OnNoEvent()
    {
        MainMenuManager.instance.OnButtonClickEvent();

        if( null != targetPanel )
        {
            targetPanel.OnPopupNoEvent();
        }

        PopupManager.instance.PopupClosed();
        popupPanelManager.Dismiss();
    }

    /// <summary>
    /// Same sequence as OnOkEvent, routed to OnPopupCancelEvent; not virtual.
    /// </summary>
    public void OnCancelEvent()
    {
        MainMenuManager.instance.OnButtonClickEvent();

        if( null != targetPanel )
        {
            targetPanel.OnPopupCancelEvent();
        }

        PopupManager.instance.PopupClosed();
        popupPanelManager.Dismiss();
    }
    // __________End Event Delegates____________

    public virtual void Start()
    {
        // Lets later OnEnable calls set the captions.
        isStartEventComplete = true;
    }

    public virtual void OnEnable()
    {
        if( isStartEventComplete && buttonsDisplayText )
        {
            if( null != btnNo )
            {
                btnNo.Text = TextManager.GetText("POPUP_NO");
            }

            // With a No button present, OK is captioned with the POPUP_YES text to form a yes/no
            // pair; otherwise it uses POPUP_OK.
            if( null != btnOK )
            {
                if( null != btnNo )
                {
                    btnOK.Text = TextManager.GetText("POPUP_YES");
                }
                else
                {
                    btnOK.Text = TextManager.GetText("POPUP_OK");
                }
            }


            if( null != btnCancel)
            {
                btnCancel.Text = TextManager.GetText("POPUP_CANCEL");				            
            }
        }
    }

    /// <summary>
    /// As a coroutine, waits 0.2 seconds of scaled game time, then does what OnOkEvent does except
    /// the click feedback.
    /// </summary>
    IEnumerator OkAndClose()
    {
        yield return new WaitForSeconds(0.2f);

        if( null != targetPanel )
        {
            targetPanel.OnPopupOkEvent();
        }

        PopupManager.instance.PopupClosed();
        popupPanelManager.Dismiss();
    }

    /// <summary>
    /// Delayed counterpart of OnNoEvent, with the same 0.2 second wait.
    /// </summary>
    IEnumerator NoAndClose()
    {
        yield return new WaitForSeconds(0.2f);

        if( null != targetPanel )
        {
            targetPanel.OnPopupNoEvent();
        }

        PopupManager.instance.PopupClosed();
        popupPanelManager.Dismiss();
    }

    /// <summary>
    /// Delayed counterpart of OnCancelEvent, with the same 0.2 second wait.
    /// </summary>
    IEnumerator CancelAndClose()
    {
        yield return new WaitForSeconds(0.2f);
        
        if( null != targetPanel )
        {
            targetPanel.OnPopupCancelEvent();
        }

        PopupManager.instance.PopupClosed();
        popupPanelManager.Dismiss();
    }
}
