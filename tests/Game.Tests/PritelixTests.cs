/*
 * Feeds native bridge messages to a Pritelix BLE toy under a German culture and checks that each
 * delegate gets the parsed values, then that malformed messages are logged as exceptions without
 * reaching any delegate. Culture and platform are process-wide, so both are restored in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using Pritelix.Platform.Toy;
using Pritelix.Platform.Toy.BLE;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PritelixTests
	{
		[Fact]
		public void NativeMessagesReachTheToysDelegatesParsedWhateverTheLocale()
		{
			using( Play play = new Play() )
			{
				CultureInfo culture = CultureInfo.CurrentCulture;
				// German uses a comma as decimal separator, so this catches parsing of "0.5" that
				// follows the current culture.
				CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
				try
				{
					Application.platform = RuntimePlatform.OSXEditor;
					List<string> heard = new List<string>();
					PritelixBLEToy toy = new PritelixBLEToy( "test", PritelixToy.PritelixToyConfig.ModelBFourHotspots );
					toy.connectionStateDelegate = ( t, state ) => heard.Add( t.alias + " " + state );
					// Exact float comparisons hold because each string parses to the same float as
					// the matching literal.
					toy.accelerometerDelegate = ( t, port, x, y, z, time ) => heard.Add( port.alias + " " + ( x == 0.5f ) + " " + ( y == -1.25f ) + " " + ( z == 9.8f ) + " " + time );
					toy.gestureDelegate = ( t, port, type ) => heard.Add( port.alias + " " + type );
					toy.hotspotDelegate = ( t, port, update, element ) => heard.Add( port.type + " " + update + " " + element.tagValue );
					toy.AddElement( "gem", 3 );
					toy.Connect();

					GameObject bridge = GameObject.Find( PritelixBLEToy.BridgeName( "test" ) );
					bridge.SendMessage( "_PritelixBLEToyOnNativeConnectionStateUpdated", "1" );
					bridge.SendMessage( "_PritelixBLEToyOnNativeAccelerometerUpdated", "Acc,0.5,-1.25,9.8,1200" );
					bridge.SendMessage( "_PritelixBLEToyOnNativeGestureRecognized", "Acc,1" );
					string hotspot = null;
					foreach( Pritelix.Platform.Toy.Port.PritelixToyPort port in toy.Ports ) if( port.type == Pritelix.Platform.Toy.Port.PritelixToyPort.PritelixToyPortType.Hotspot ) hotspot = port.alias;
					bridge.SendMessage( "_PritelixBLEToyOnNativeHotspotUpdated", hotspot + ",1,gem" );
					// Connection state 1 is heard as Connected, gesture 1 as Left and the hotspot
					// update 1 for gem as Attach with the tag 3 given in AddElement.
					Assert.Equal( new[] { "test Connected", "Acc True True True 1200", "Acc Left", "Hotspot Attach 3" }, heard.ToArray() );
					Assert.Equal( PritelixBLEToy.PritelixBLEToyConnectionState.Connected, toy.connectionState );

					// Only two accelerometer values give an IndexOutOfRangeException, and an
					// unknown port alias a KeyNotFoundException; both end up in the log and no
					// delegate runs, so heard keeps its 4 entries.
					bridge.SendMessage( "_PritelixBLEToyOnNativeAccelerometerUpdated", "Acc,0.5,-1.25" );
					bridge.SendMessage( "_PritelixBLEToyOnNativeGestureRecognized", "Nope,1" );
					Assert.Contains( "IndexOutOfRangeException", play.Output.ToString() );
					Assert.Contains( "KeyNotFoundException", play.Output.ToString() );
					Assert.Equal( 4, heard.Count );
				}
				finally
				{
					CultureInfo.CurrentCulture = culture;
					Application.platform = RuntimePlatform.Android;
				}
			}
		}
	}
}
