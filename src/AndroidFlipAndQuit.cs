/*
 * Opens a localized quit confirmation alert when the Escape key is pressed, and quits the
 * application if the alert's yes button is chosen. The handler is attached while the component is
 * enabled and detached when it is disabled.
 */
using UnityEngine;

public class AndroidFlipAndQuit : MonoBehaviour
{
	void OnEnable()
	{
		// listen to all the events so we can log them
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}

	
	void OnDisable()
	{
		// remove all the event handlers
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}


	#region Event listeners

	void alertButtonClickedEvent( string positiveButton )
	{
		Debug.Log( "alertButtonClickedEvent: " + positiveButton );
		// Compares the clicked button's text with the localized yes label, so only that label
		// quits.
		if ( positiveButton == TextManager.GetText( "POPUP_YES" ) )
		{
			Application.Quit();
		}
	}
	#endregion

	void Update()
	{
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			EtceteraAndroid.showAlert( TextManager.GetText( "MSG_QUITGAME" )
				, TextManager.GetText( "MSG_QUITGAME_CONFIRMATION" )
				, TextManager.GetText( "POPUP_YES" )
				, TextManager.GetText( "POPUP_NO" ) );
		}
	}	

}
