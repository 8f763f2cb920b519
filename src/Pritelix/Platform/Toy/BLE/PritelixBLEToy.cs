/*
 * Connects a toy to the native BLE plugin. Each setter and action first forwards the value to the
 * plugin through a PritelixNativeController on a dedicated GameObject, then keeps a local copy.
 * Native callbacks come back through that controller into the HandleNative methods. Those methods
 * turn aliases into this toy's port and element objects and raw ints into enums, then call the
 * base class's notify methods. Connection changes are handled here, stored in connectionState and
 * passed to connectionStateDelegate.
 */
using Pritelix.Platform;
using Pritelix.Platform.Toy.Port;

namespace Pritelix.Platform.Toy.BLE
{
	using UnityEngine;

	public class PritelixBLEToy : PritelixToy
	{
		public enum PritelixBLEToyConnectionState
		{
			NotConnected,
			Connected,
		}
		public delegate void ConnectionStateDelegate (PritelixBLEToy pritelixBLEToy,
		                                              PritelixBLEToyConnectionState connectionState);

		/// <summary>
		/// Zero is the default type id. It stays local until the toyTypeId setter forwards a value
		/// to the plugin.
		/// </summary>
		public const int PritelixToyTypeIdAnyToy = 0;
		private int _toyTypeId;
		/// <summary>
		/// Connect and Disconnect leave this unchanged; only HandleNativeConnectionUpdate writes
		/// it, before the delegate runs.
		/// </summary>
		public PritelixBLEToyConnectionState connectionState;
		private ConnectionStateDelegate _connectionStateDelegate;

		// Native properties
		PritelixNativeController nativeController;

		private GameObject nativeBridge;

		/// <summary>
		/// Makes the bridge object that the native plugin sends its messages to, named
		/// "PritelixBLEToy-" plus the alias, and creates the toy on the native side.
		/// </summary>
		public PritelixBLEToy (string alias, PritelixToyConfig config) : base (alias, config)
		{
			// The base constructor has already registered the config's ports at this point, so
			// port lookups work before any native call.
			_toyTypeId = PritelixToyTypeIdAnyToy;
			connectionState = PritelixBLEToyConnectionState.NotConnected;
			nativeBridge = new GameObject (BridgeName (alias));
			nativeController = nativeBridge.AddComponent<PritelixNativeController> ();
			nativeController.bleToy = this;
			// The plugin is created last, after bleToy is set, so callbacks for this alias have a
			// receiver. Two toys with the same alias get two bridge objects with the same name.
			nativeController.PritelixBLEToyCreate (alias, config);
		}

		public static string BridgeName (string alias)
		{
			return "PritelixBLEToy-" + alias;
		}

		public ConnectionStateDelegate connectionStateDelegate
		{
			get { return _connectionStateDelegate; }
			set { _connectionStateDelegate = value; }
		}

		/// <summary>
		/// Only the setter is overridden; reads fall through to the base getter. The native return
		/// code is ignored.
		/// </summary>
		public override int sampleRate
		{
			set { nativeController.PritelixBLEToySetSampleRate (alias, value); base.sampleRate = value; }
		}

		public override bool recognizeGestures
		{
			set { nativeController.PritelixBLEToySetRecognizeGestures (alias, value); base.recognizeGestures = value; }
		}

		public int toyTypeId
		{
			get { return _toyTypeId; }
			// The native call comes before the local store and its result is not checked.
			set { nativeController.PritelixBLEToySetToyTypeId (alias, value); _toyTypeId = value; }
		}

		public void Connect ()
		{
			nativeController.PritelixBLEToyConnect (alias);
		}

		public void Disconnect ()
		{
			nativeController.PritelixBLEToyDisconnect (alias);
		}

		public override PritelixToyElement AddElement (string elementAlias, int tagValue)
		{
			nativeController.PritelixBLEToyAddElement (alias, elementAlias, tagValue);
			return base.AddElement (elementAlias, tagValue);
		}

		internal void HandleNativeAccelerometerUpdate (string accPortAlias,
		                                               float x,
		                                               float y,
		                                               float z,
		                                               int timestamp)
		{
			NotifyDelegateWithAccelerometerUpdate (PortWithAlias(accPortAlias),
			                                       x, y, z, timestamp);
		}

		internal void HandleNativeGestureRecognition (string accPortAlias,
		                                              int gestureType)
		{
			NotifyDelegateWithGestureRecognition(PortWithAlias(accPortAlias),
			                                    (PritelixToyGestureType) gestureType);
		}

		internal void HandleNativeConnectionUpdate (int connectionState)
		{
			// The cast does no range check: 1 becomes Connected, while 2 would be stored and
			// reported as an unnamed state.
			this.connectionState = (PritelixBLEToyConnectionState) connectionState;
			NotifyDelegateWithConnectionStateUpdate ((PritelixBLEToyConnectionState) connectionState);
		}

		internal void HandleNativeHotspotUpdate (string hotspotPortAlias,
		                                         int hotspotUpdateType,
		                                         string elementAlias)
		{
			// Both lookups use dictionary indexers, so an unknown port alias, or an element never
			// added with AddElement, throws KeyNotFoundException before the delegate is called.
			NotifyDelegateWithHotspotUpdate(PortWithAlias(hotspotPortAlias),
			                                (PritelixToyHotspotUpdateType) hotspotUpdateType,
			                                ElementWithAlias(elementAlias));
		}

		protected void NotifyDelegateWithConnectionStateUpdate (PritelixBLEToyConnectionState connectionState)
		{
			if (_connectionStateDelegate != null)
			{
				_connectionStateDelegate.Invoke (this, connectionState);
			}
		}
	}
}
