using System.Collections.Generic;
using System;
using Pritelix.Platform.Toy.Port;

namespace Pritelix.Platform.Toy
{
	using UnityEngine;

	/// <summary>
	/// Base for toys: it holds ports and elements keyed by alias and forwards readings to the game
	/// through optional delegates.
	/// </summary>
	public abstract class PritelixToy
	{
		/// <summary>
		/// Values are passed to the native create call as integers, so their order must stay as it
		/// is.
		/// </summary>
		public enum PritelixToyConfig
		{
			ModelAOneAcc = 0,
			ModelBFourHotspots,
		}

		public delegate void AccelerometerDelegate (PritelixToy pritelixToy,
		                                            PritelixToyPort accPort,
		                                            float x,
		                                            float y,
		                                            float z,
		                                            int timestamp);
		public delegate void GestureDelegate (PritelixToy pritelixToy,
		                                      PritelixToyPort accPort,
		                                      PritelixToyGestureType type);
		public delegate void HotspotDelegate (PritelixToy pritelixToy,
		                                      PritelixToyPort hotspotPort,
		                                      PritelixToyHotspotUpdateType hotspotUpdateType,
		                                      PritelixToyElement element);
		public delegate void ButtonDelegate (PritelixToy pritelixToy,
		                                     PritelixToyPort buttonPort,
		                                     PritelixToyButtonState buttonState);

		public const int PritelixToyDefaultSampleRate = 100;
		private AccelerometerDelegate AccelerometerDelegateInvoker;
		private GestureDelegate GestureDelegateInvoker;
		private HotspotDelegate HotspotDelegateInvoker;
		private ButtonDelegate ButtonDelegateInvoker;

		public string @alias;
		private int _sampleRate;
		private bool _recognizeGestures;
		private Dictionary<String, PritelixToyPort> ports;
		private Dictionary<String, PritelixToyElement> elements;

		/// <summary>
		/// The alias must be present; an unknown alias throws KeyNotFoundException rather than
		/// returning null.
		/// </summary>
		protected PritelixToyPort PortWithAlias (string alias)
		{
			return ports[alias];
		}

		protected PritelixToyElement ElementWithAlias (string alias)
		{
			return elements[alias];
		}

		/// <summary>
		/// When no handler is set, the event is dropped without any error.
		/// </summary>
		protected void NotifyDelegateWithAccelerometerUpdate (PritelixToyPort accPort,
		                                                      float x,
		                                                      float y,
		                                                      float z,
		                                                      int timestamp)
		{
			if (AccelerometerDelegateInvoker != null)
			{
				AccelerometerDelegateInvoker.Invoke (this, accPort, x, y, z, timestamp);
			}
		}

		protected void NotifyDelegateWithGestureRecognition (PritelixToyPort accPort,
		                                                     PritelixToyGestureType type)
		{
			if (GestureDelegateInvoker != null)
			{
				GestureDelegateInvoker.Invoke (this, accPort, type);
			}
		}

		protected void NotifyDelegateWithHotspotUpdate (PritelixToyPort hotspotPort,
		                                                PritelixToyHotspotUpdateType type,
		                                                PritelixToyElement element)
		{
			if (HotspotDelegateInvoker != null)
			{
				HotspotDelegateInvoker.Invoke (this, hotspotPort, type, element);
			}
		}
	}

	public enum PritelixToyButtonState
	{
		Up = 0,
		Down,
	}

	/// <summary>
	/// The native side sends gestures as integers cast straight to this enum, so these values must
	/// keep their order.
	/// </summary>
	public enum PritelixToyGestureType
	{
		Right = 0,
		Left,
		Up,
		Down,
		Forward,
		Backward,
	} // All possible gestures in the system

	/// <summary>
	/// Native hotspot messages use 0 for Detach and 1 for Attach; these values must not change.
	/// </summary>
	public enum PritelixToyHotspotUpdateType
	{
		Detach = 0,
		Attach,
	};

	/// <summary>
	/// A tagged piece that can attach to a hotspot; the alias is the key used to look it up from
	/// hotspot events.
	/// </summary>
	public class PritelixToyElement
	{
		public string @alias;
		public int tagValue;
	}
}
