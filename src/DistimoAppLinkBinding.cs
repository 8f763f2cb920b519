/*
 * Passes the current Unity activity and the given key to the SDK class's static onCreate, only on
 * Android.
 */
using UnityEngine;

public static class DistimoAppLinkBinding
{
	private static AndroidJavaClass _sdk;
	public static void Init(string SDK_key)
	{
		// Elsewhere Init returns at once, leaving _sdk null.
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		_sdk = new AndroidJavaClass("com.distimo.sdk.DistimoSDK");
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		// onCreate runs on the activity's UI thread, not Unity's.
		activity.Call("runOnUiThread", new object[] { new AndroidJavaRunnable(delegate
		{
			_sdk.CallStatic("onCreate", new object[] { activity, SDK_key });
		}) });
	}
}
