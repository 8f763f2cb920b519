/*
 * Wraps the native plugin for one BLE toy: the internal wrapper methods forward calls keyed by the
 * toy alias, and the public one-string methods receive comma-separated callback messages, parse
 * them and hand typed values to bleToy. Outside the macOS editor every wrapper calls straight into
 * the plugin. In that editor no native call is made and 0 is returned. Parsing runs before bleToy
 * is touched, so a malformed message throws and never reaches the toy.
 */
using UnityEngine;
using System.Globalization;
using System.Runtime.InteropServices;
using Pritelix.Platform.Toy;
using Pritelix.Platform.Toy.Port;
using Pritelix.Platform.Toy.BLE;

namespace Pritelix.Platform
{
	/// <summary>
	/// Bridges the C# toy classes and the native plugin, calling out through the __Internal imports
	/// and receiving callbacks as string messages in the _PritelixBLEToyOnNative methods.
	/// </summary>
	internal class PritelixNativeController : MonoBehaviour
	{
		/// <summary>
		/// Assigned by the PritelixBLEToy constructor right after AddComponent; every callback
		/// dereferences it, so a message arriving before that assignment would throw a
		/// NullReferenceException.
		/// </summary>
		internal PritelixBLEToy bleToy;

		/// <summary>
		/// "__Internal" resolves these symbols from the app binary itself, so they exist only where
		/// the plugin is linked in statically. Each one takes the toy alias as the key that names
		/// the toy on the native side.
		/// </summary>
		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToyCreate(string alias, PritelixToy.PritelixToyConfig config);

		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToyConnect(string alias);

		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToyDisconnect(string alias);

		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToySetRecognizeGestures(string alias,
		                                                           bool recognizeGestures);

		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToySetSampleRate(string alias,
		                                                    int sampleRate);

		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToySetToyTypeId(string alias,
		                                                   int toyTypeId);

		[DllImport ("__Internal")]
		private static extern int _PritelixBLEToyAddElement(string alias,
		                                                 string elementAlias,
		                                                 int tagValue);

		internal int PritelixBLEToyCreate (string alias, PritelixToy.PritelixToyConfig config)
		{
			// The same guard is used by every wrapper below: in the macOS editor nothing native
			// runs and 0 is returned, so callers cannot tell that result from a real native 0.
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToyCreate (alias, config);
			else
				return 0;
		}

		internal int PritelixBLEToyConnect (string alias)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToyConnect (alias);
			else
				return 0;
		}

		internal int PritelixBLEToyDisconnect (string alias)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToyDisconnect (alias);
			else
				return 0;
		}

		internal int PritelixBLEToySetRecognizeGestures (string alias,
		                                              bool recognizeGestures)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToySetRecognizeGestures (alias, recognizeGestures);
			else
				return 0;
		}

		internal int PritelixBLEToySetSampleRate (string alias, int sampleRate)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToySetSampleRate (alias, sampleRate);
			else
				return 0;
		}

		internal int PritelixBLEToySetToyTypeId (string alias, int toyTypeId)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToySetToyTypeId (alias, toyTypeId);
			else
				return 0;
		}

		internal int PritelixBLEToyAddElement (string alias,
		                                    string elementAlias,
		                                    int tagValue)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
				return _PritelixBLEToyAddElement (alias, elementAlias, tagValue);
			else
				return 0;
		}

		/// <summary>
		/// Message is the integer value of PritelixBLEToyConnectionState, for example "1" for
		/// Connected; a non-numeric message makes int.Parse throw.
		/// </summary>
		public void _PritelixBLEToyOnNativeConnectionStateUpdated (string message)
		{
			bleToy.HandleNativeConnectionUpdate(int.Parse(message));
		}

		public void _PritelixBLEToyOnNativeAccelerometerUpdated (string message)
		{
			// The message is "portAlias,x,y,z,timestamp", for example "Acc,0.5,-1.0,0.02,1200".
			// Fewer than five fields throws IndexOutOfRangeException, and any extra fields are
			// ignored.
			string[] components = message.Split (new char[] { ',' });
			// The floats use the invariant culture so "0.5" parses on devices whose locale uses a
			// comma for decimals. The timestamp int is parsed with the current culture.
			bleToy.HandleNativeAccelerometerUpdate (components[0],
			                        float.Parse (components[1], CultureInfo.InvariantCulture), // x
			                        float.Parse (components[2], CultureInfo.InvariantCulture), // y
			                        float.Parse (components[3], CultureInfo.InvariantCulture), // z
			                        int.Parse (components[4]) /* timestamp */);
		}

		/// <summary>
		/// Message is "portAlias,gestureType", where gestureType is the integer value of
		/// PritelixToyGestureType.
		/// </summary>
		public void _PritelixBLEToyOnNativeGestureRecognized (string message)
		{
			string[] components = message.Split (new char[] { ',' });
			// The gesture number is cast to the enum later without a range check, so a value
			// outside 0–5 passes through as an unnamed gesture.
			bleToy.HandleNativeGestureRecognition (components[0], int.Parse (components[1]));
		}

		public void _PritelixBLEToyOnNativeHotspotUpdated (string message)
		{
			// The message is "portAlias,updateType,elementAlias", for example "Hotspot2,1,Key" for
			// an Attach of element "Key". An alias containing a comma would be split apart.
			string[] components = message.Split (new char[] { ',' });
			bleToy.HandleNativeHotspotUpdate(components[0],
			                                 int.Parse (components[1]),
			                                 components[2] /* element alias */);
		}
	}
}
