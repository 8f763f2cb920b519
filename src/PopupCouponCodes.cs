/*
 * Lets the player type a coupon code and checks it against codes already recorded as used. Codes
 * not used before are sent to a web service as a coroutine request. Update polls that request each
 * frame, colours the message bars green or red, grants any hearts, fairy or track reward, and
 * clears the request. A focus delegate and a delayed unblock stop OK from closing the panel while
 * the field is being edited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Alnero;

//
// For when the player wants to redeem a coupon code
//
public class PopupCouponCodes : PopupMessagePanel
{
	public UITextField txtfieldEnterCode;
	public TextMesh txtRedeemedMsgSuccess;
	public PackedSprite sprMsgBarSuccessLeft;
	public PackedSprite sprMsgBarSuccessRight;
	public TextMesh btnRedeemLabel;
	public TextMesh promptLabel;
	
	private string currentCodeInput = string.Empty;
	private bool isEnteringCode = false;
	/// <summary>
	/// This is non-null while a redemption is pending or its result is unprocessed. It blocks new
	/// submissions and drives Update.
	/// </summary>
	private IRequest CouponRequest = null;
	
	/// <summary>
	/// OK is ignored while the text field has focus, so committing input does not also close the
	/// popup.
	/// </summary>
	public override void OnOkEvent()
	{
		if (isEnteringCode)
			return;
		base.OnOkEvent();
	}
	
	public override void OnEnable()
	{
		txtfieldEnterCode.Text = string.Empty;
		txtRedeemedMsgSuccess.text = string.Empty;
		sprMsgBarSuccessLeft.SetColor(Color.cyan);
		sprMsgBarSuccessRight.SetColor(Color.cyan);
		
		// Russian and Turkish get a 6.5 label size; every other language uses 9.
		switch (TextManager.GetLanguageCode())
		{
			default:
				btnRedeemLabel.characterSize = 9f;
				break;
			case "ru":
			case "tr":
				btnRedeemLabel.characterSize = 6.5f;
				break;
		}
		
		promptLabel.gameObject.SetActive(true);
		
		isEnteringCode = false;
		
		CouponRequest = null;
	}
	
	 public override void Start()
    {
		txtfieldEnterCode.SetFocusDelegate(FocusDelegate);
	}
	
    void Update()
    {
		// Check for responses
		if (CouponRequest == null) return;

		switch(CouponRequest.Status)
		{
		case RequestStatus.PENDING:
			return;

		case RequestStatus.STATUS_OK:
			 
			sprMsgBarSuccessLeft.SetColor(Color.green);
			sprMsgBarSuccessRight.SetColor(Color.green);
			txtRedeemedMsgSuccess.color = Color.black;

			// Save this code so that they can't use it again
			WebServiceHandler.instance.SetCouponUsed(currentCodeInput);

			// Check for Hearts
			long hearts = WebData.Get<long>(CouponRequest.Result, "hearts", 0);
			// Hearts and unlocked items write to the same message, so an unlocked item's text
			// replaces the hearts text.
			if (hearts > 0)
			{
				txtRedeemedMsgSuccess.text = TextManager.GetText("MSG_COUPON_THANK_YOU") + " " + TextManager.GetText("MSG_COUPON_YOU_RECEIVED") + " " + hearts.ToString() + " " + TextManager.GetText("MSG_COUPON_HEARTS");
				MainMenuPanel.instance.OnAwardHeartsEvent((int)hearts);
			}

			string strItemUnlocked = string.Empty;

			// Check if the player unlocked an item
			string fairy = WebData.Get<string>(CouponRequest.Result, "fairy", string.Empty).ToUpper();
			if (fairy != string.Empty)
			{
				InventoryManager.Instance.Store(fairy, 1);
				InventoryManager.Instance.Save();
				strItemUnlocked = TextManager.GetText("FAIRY_"+fairy);
			}

			string track = WebData.Get<string>(CouponRequest.Result, "track", string.Empty).ToUpper();
			// If both fairy and track are set, both are stored, but only the track name is shown.
			if (track != string.Empty)
			{
				InventoryManager.Instance.Store(track, 1);
				InventoryManager.Instance.Save();
				strItemUnlocked = TextManager.GetText("LEVEL_"+track);
			}

			if (strItemUnlocked != string.Empty)
			{
				switch (TextManager.GetLanguageCode())
				{
					case "tr":
						txtRedeemedMsgSuccess.text = TextManager.GetText("MSG_COUPON_THANK_YOU") + "\n" + strItemUnlocked + " "+ TextManager.GetText("MSG_COUPON_YOU_UNLOCKED");
						break;
					default:
						txtRedeemedMsgSuccess.text = TextManager.GetText("MSG_COUPON_THANK_YOU") + " "+ TextManager.GetText("MSG_COUPON_YOU_UNLOCKED") + "\n" + strItemUnlocked;
					break;
				}
			}
			
			break;
		default:

			// Only FAIL_NOT_FOUND is reported as an invalid code. Every other non-OK status shows
			// the generic failure message.
			string strFailReason = CouponRequest.Status == RequestStatus.FAIL_NOT_FOUND ? "MSG_COUPON_INVALID_CODE" : "MSG_COUPON_FAILED";
			
			Debug.Log("CouponRequest Status: "+CouponRequest.Status.ToString());
		
			// Determine if this was an error the player can understand or just failed to connect...
			txtRedeemedMsgSuccess.text = TextManager.GetText(strFailReason);
			sprMsgBarSuccessLeft.SetColor(Color.red);
			sprMsgBarSuccessRight.SetColor(Color.red);
			txtRedeemedMsgSuccess.color = Color.white;
			break;			
		}

		// Clearing the request here means each finished response is handled once. PENDING returns
		// earlier and keeps polling.
		CouponRequest = null;
    }
	
	void OnSubmitCodeEvent()
	{
		if (CouponRequest != null)
			return; // still awaiting response from server...
		
		// Check the length of the code
		currentCodeInput = txtfieldEnterCode.Text.ToUpper();
		
		// Only codes of 1 to 8 characters are sent. An empty field or a 9-character code returns
		// with no message.
		if ((currentCodeInput.Length <= 0) || (currentCodeInput.Length > 8))
			return; // do not send this to the server...
		
		// Check code usage locally
		if (WebServiceHandler.instance.CouponUsedBefore(currentCodeInput))
		{
			Debug.Log("Coupon Code USED: "+currentCodeInput);
			txtRedeemedMsgSuccess.text = TextManager.GetText("MSG_COUPON_OOPS") + " "+ TextManager.GetText("MSG_COUPON_ALREADY_ENTERED");
			sprMsgBarSuccessLeft.SetColor(Color.red);
			sprMsgBarSuccessRight.SetColor(Color.red);
		}
		else
		{		
			// Send to Server for Verification
			Debug.Log("Coupon code submitted ... "+currentCodeInput);
			txtRedeemedMsgSuccess.text = string.Empty;
		
			// Wait for response from Server...
			sprMsgBarSuccessLeft.SetColor(Color.white);
			sprMsgBarSuccessRight.SetColor(Color.white);	

			// create and send the web query
			CouponRequest = WebServiceHandler.instance.RedeemCoupon(currentCodeInput);	
			// The request object itself is run as a coroutine, so the cast throws if it is not an
			// IEnumerator.
			StartCoroutine((IEnumerator)CouponRequest);
		}
	}
	
	void DelayUnblockBtnInput ()
	{
		isEnteringCode = false;
	}
	
	void OnTextfieldCommitEvent()
	{
		// Unblocking after 0.1 seconds rather than at once keeps OnOkEvent ignoring OK for that
		// window after the commit.
		Invoke("DelayUnblockBtnInput", 0.1f);
		Debug.Log("OnTextfieldCommitEvent" );
	}	
	
	private void FocusDelegate(UITextField field)
	{
		// Focus resets the field, prompt, message and colours, and drops any outstanding request
		// so its result is never shown.
		isEnteringCode = true;
		field.Text = string.Empty;
		promptLabel.gameObject.SetActive(false);
		
		txtRedeemedMsgSuccess.text = string.Empty;
		sprMsgBarSuccessLeft.SetColor(Color.cyan);
		sprMsgBarSuccessRight.SetColor(Color.cyan);	
		
		CouponRequest = null;
	}
}
