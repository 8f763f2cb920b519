/*
 * Describes one input on a toy by alias, kind and numeric index. The accelerometer and button
 * ports are created lazily on first read. After that, the same instance is returned to every
 * caller, so all toys share them. Hotspot ports take their index from a static counter shared
 * across the process.
 */
using System;
using UnityEngine;

namespace Pritelix.Platform.Toy.Port
{
	public class PritelixToyPort
	{
		public enum PritelixToyNotificationMode
		{
			On = 0,
			Default = On,
		}

		public enum PritelixToyPortType
		{
			Accelerometer,
			Button,
			Hotspot,
		}

		public  string @alias;
		public  PritelixToyPortType type;
		internal int portIndex;
		internal PritelixToyNotificationMode notificationMode;

		private const String DefaultAliasAccelerometer = "Acc";
		private const String DefaultAliasButton = "Button";
		private const String DefaultAliasHotspot = "Hotspot";

		/// <summary>
		/// Fixed indices: accelerometer 128, button 8; hotspot numbering starts at 0.
		/// </summary>
		private const int DefaultPortIndexAccelerometer = 128;
		private const int DefaultPortIndexButton = 8;
		private const int DefaultPortIndexHotspot = 0;

		private static PritelixToyPort defaultAccelerometerPort;
		private static PritelixToyPort defaultButtonPort;
		/// <summary>
		/// -1 means no hotspot port has been made yet. The counter is static, so it keeps rising
		/// across toys.
		/// </summary>
		private static int hotspotsPortIndex = -1;

		internal PritelixToyPort (string alias, PritelixToyPortType type, int portIndex)
		{
			this.alias = alias;
			this.type = type;
			this.portIndex = portIndex;
			this.notificationMode = PritelixToyNotificationMode.Default;
		}

		internal static PritelixToyPort DefaultAccelerometerPort
		{
			get
			{
				if (defaultAccelerometerPort == null)
				{
					defaultAccelerometerPort = new PritelixToyPort (DefaultAliasAccelerometer, PritelixToyPortType.Accelerometer, DefaultPortIndexAccelerometer);
				}
				return defaultAccelerometerPort;
			}
		}

		internal static PritelixToyPort DefaultButtonPort
		{
			get
			{
				if (defaultButtonPort == null)
				{
					defaultButtonPort = new PritelixToyPort (DefaultAliasButton, PritelixToyPortType.Button, DefaultPortIndexButton);
				}
				return defaultButtonPort;
			}
		}

		/// <summary>
		/// Hotspot ports are numbered on from DefaultPortIndexHotspot, and each is aliased "Hotspot"
		/// plus its index, for example "Hotspot0".
		/// </summary>
		internal static PritelixToyPort NewHotspotPort ()
		{
			// Trace: the first call sees -1 < 0 and yields 0 ("Hotspot0"), then 1, 2, 3. A second
			// ModelBFourHotspots toy in the same process gets Hotspot4 to Hotspot7.
			hotspotsPortIndex = (hotspotsPortIndex < DefaultPortIndexHotspot) ? DefaultPortIndexHotspot : hotspotsPortIndex + 1;
			return new PritelixToyPort (DefaultAliasHotspot + hotspotsPortIndex, PritelixToyPortType.Hotspot, hotspotsPortIndex);
		}
	}
}
