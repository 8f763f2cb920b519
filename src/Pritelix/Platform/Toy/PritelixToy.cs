/*
 * Base model of a toy: an alias, a sample rate and gesture flag, ports and elements kept in
 * dictionaries keyed by alias, and one delegate per event kind. The constructor registers the
 * ports implied by the config. Subclasses resolve incoming aliases with PortWithAlias and
 * ElementWithAlias, then call the NotifyDelegateWith methods. Each notify method invokes its
 * delegate only if one is set. The enums at the end fix the integer codes that incoming values are
 * cast to.
 */
using System.Collections.Generic;
using System;
using Pritelix.Platform.Toy.Port;

namespace Pritelix.Platform.Toy
{
	using UnityEngine;

	public abstract class PritelixToy
	{
		/// <summary>
		/// ModelAOneAcc is 0. Any value other than ModelBFourHotspots gets only the accelerometer
		/// and button ports.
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
		private AccelerometerDelegate _accelerometerDelegate;
		private GestureDelegate _gestureDelegate;
		private HotspotDelegate _hotspotDelegate;
		private ButtonDelegate _buttonDelegate;

		public string @alias;
		private int _sampleRate;
		private bool _recognizeGestures;
		/// <summary>
		/// Keyed by port alias; adding a port whose alias is already present replaces the earlier
		/// entry.
		/// </summary>
		private Dictionary<String, PritelixToyPort> ports;
		private Dictionary<String, PritelixToyElement> elements;

		/// <summary>
		/// Registers the ports of the config: the accelerometer and the button port, and for
		/// ModelBFourHotspots four hotspot ports.
		/// </summary>
		protected PritelixToy (string alias, PritelixToyConfig config)
		{
			this.alias = alias;
			_sampleRate = PritelixToyDefaultSampleRate;
			ports = new Dictionary<String, PritelixToyPort> ();
			elements = new Dictionary<String, PritelixToyElement> ();
			// These are the shared default instances, so per-port state such as notificationMode
			// is the same object for every toy.
			AddPort (PritelixToyPort.DefaultAccelerometerPort);
			AddPort (PritelixToyPort.DefaultButtonPort);
			if (config == PritelixToyConfig.ModelBFourHotspots)
			{
				// Each call advances the static hotspot counter, so the aliases registered here
				// depend on how many hotspot ports were made earlier.
				for (int i = 0; i < 4; i++)
				{
					AddPort (PritelixToyPort.NewHotspotPort ());
				}
			}
		}

		/// <summary>
		/// Assigning replaces any earlier handler, while += on the property combines handlers
		/// through the getter and setter.
		/// </summary>
		public AccelerometerDelegate accelerometerDelegate
		{
			get { return _accelerometerDelegate; }
			set { _accelerometerDelegate = value; }
		}

		public GestureDelegate gestureDelegate
		{
			get { return _gestureDelegate; }
			set { _gestureDelegate = value; }
		}

		public HotspotDelegate hotspotDelegate
		{
			get { return _hotspotDelegate; }
			set { _hotspotDelegate = value; }
		}

		public ButtonDelegate buttonDelegate
		{
			get { return _buttonDelegate; }
			set { _buttonDelegate = value; }
		}

		/// <summary>
		/// Virtual so a subclass can forward the value to a device; here it is only stored,
		/// starting at 100.
		/// </summary>
		public virtual int sampleRate
		{
			get { return _sampleRate; }
			set { _sampleRate = value; }
		}

		public virtual bool recognizeGestures
		{
			get { return _recognizeGestures; }
			set { _recognizeGestures = value; }
		}

		/// <summary>
		/// The toy's ports by alias.
		/// </summary>
		public IEnumerable<PritelixToyPort> Ports
		{
			// Returns the dictionary's live value collection, not a copy; ports added later appear
			// in it.
			get { return ports.Values; }
		}

		protected void AddPort (PritelixToyPort port)
		{
			ports[port.alias] = port;
		}

		/// <summary>
		/// A tagged element that can attach to this toy's hotspots, found by its alias in hotspot
		/// events.
		/// </summary>
		public virtual PritelixToyElement AddElement (string elementAlias, int tagValue)
		{
			PritelixToyElement element = new PritelixToyElement ();
			element.alias = elementAlias;
			element.tagValue = tagValue;
			// An existing element with the same alias is replaced. Later hotspot events resolve to
			// this new instance.
			elements[elementAlias] = element;
			return element;
		}

		protected PritelixToyPort PortWithAlias (string alias)
		{
			// The indexer throws KeyNotFoundException for an unknown alias; there is no fallback.
			return ports[alias];
		}

		protected PritelixToyElement ElementWithAlias (string alias)
		{
			return elements[alias];
		}

		protected void NotifyDelegateWithAccelerometerUpdate (PritelixToyPort accPort,
		                                                      float x,
		                                                      float y,
		                                                      float z,
		                                                      int timestamp)
		{
			// With no handler set the event is dropped. An exception from the handler propagates
			// back to the caller of the notify method.
			if (_accelerometerDelegate != null)
			{
				_accelerometerDelegate.Invoke (this, accPort, x, y, z, timestamp);
			}
		}

		protected void NotifyDelegateWithGestureRecognition (PritelixToyPort accPort,
		                                                     PritelixToyGestureType type)
		{
			if (_gestureDelegate != null)
			{
				_gestureDelegate.Invoke (this, accPort, type);
			}
		}

		protected void NotifyDelegateWithHotspotUpdate (PritelixToyPort hotspotPort,
		                                                PritelixToyHotspotUpdateType type,
		                                                PritelixToyElement element)
		{
			if (_hotspotDelegate != null)
			{
				_hotspotDelegate.Invoke (this, hotspotPort, type, element);
			}
		}
	}

	/// <summary>
	/// Up is 0 and Down is 1.
	/// </summary>
	public enum PritelixToyButtonState
	{
		Up = 0,
		Down,
	}

	/// <summary>
	/// Codes run from 0 to 5 in declaration order, so 4 maps to Forward.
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
	/// Detach is 0 and Attach is 1.
	/// </summary>
	public enum PritelixToyHotspotUpdateType
	{
		Detach = 0,
		Attach,
	};

	/// <summary>
	/// The alias is the key in the toy's element dictionary; tagValue is the number passed along
	/// when the element is added.
	/// </summary>
	public class PritelixToyElement
	{
		public string @alias;
		public int tagValue;
	}
}
