// Creates a Pritelix toy, sets its delegates and connects it, then plays the native plug-in's
// side: its messages go to the toy's bridge object by name, as the plug-in's UnitySendMessage
// would send them, and each delegate prints what it receives.
using System;
using Pritelix.Platform.Toy;
using Pritelix.Platform.Toy.BLE;
using Pritelix.Platform.Toy.Port;
using UnityEngine;

static class Program
{
	static void Main()
	{
		// The native library is iOS-only; the macOS editor path of the wrappers runs here.
		Application.platform = RuntimePlatform.OSXEditor;
		Engine.Log = Console.WriteLine;

		PritelixBLEToy toy = new PritelixBLEToy( "wand", PritelixToy.PritelixToyConfig.ModelBFourHotspots );
		toy.connectionStateDelegate = ( t, state ) => Console.WriteLine( "connection: " + state );
		toy.accelerometerDelegate = ( t, port, x, y, z, timestamp ) => Console.WriteLine( "accelerometer " + port.alias + ": " + x + " " + y + " " + z + " at " + timestamp );
		toy.gestureDelegate = ( t, port, type ) => Console.WriteLine( "gesture on " + port.alias + ": " + type );
		toy.hotspotDelegate = ( t, port, update, element ) => Console.WriteLine( "hotspot " + port.alias + ": " + update + " " + element.alias + " (tag " + element.tagValue + ")" );
		toy.sampleRate = 50;
		toy.recognizeGestures = true;
		toy.AddElement( "crystal", 7 );
		toy.Connect();

		GameObject bridge = GameObject.Find( PritelixBLEToy.BridgeName( "wand" ) );
		bridge.SendMessage( "_PritelixBLEToyOnNativeConnectionStateUpdated", "1" );
		bridge.SendMessage( "_PritelixBLEToyOnNativeAccelerometerUpdated", "Acc,0.5,-1.25,9.8,1200" );
		bridge.SendMessage( "_PritelixBLEToyOnNativeGestureRecognized", "Acc,4" );
		bridge.SendMessage( "_PritelixBLEToyOnNativeHotspotUpdated", "Hotspot2,1,crystal" );
		bridge.SendMessage( "_PritelixBLEToyOnNativeHotspotUpdated", "Hotspot2,0,crystal" );
		// Too few fields: the handler fails with the index error its comment describes.
		bridge.SendMessage( "_PritelixBLEToyOnNativeAccelerometerUpdated", "Acc,0.5,-1.25" );
	}
}
