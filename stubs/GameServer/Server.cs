// Stand-in for the game's web server, on 127.0.0.1 only. It reads its settings (per language)
// and coupon table from the JSON files in data/, serves the house-ad images in data/ads, and
// keeps what the game sends: heart totals (hearts and blue, by country) in a state file.
//   GET  /app/{app}/settings?lang=xx   {"strings":{...}}; "{base}" in a value is this server's address
//   GET  /app/{app}/players?device=id  {"niks":[...]} from players.json
//   GET  /app/{app}/coupon?code=X      what the code grants, or 404
//   POST /app/{app}/hearts             {"hearts":n,"blue":n,"country":c} added to the totals
//   GET  /app/{app}/hearts             {"hearts":total,"blue":total}
//   GET  /ads/{file}                   an image
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string dataFolder, stateFile;
		readonly object gate = new object();
		JsonObject totals;
		public string BaseUrl { get; private set; }

		public Server( int port, string dataFolder, string stateFile )
		{
			this.dataFolder = dataFolder;
			this.stateFile = stateFile;
			BaseUrl = "http://127.0.0.1:" + port;
			totals = File.Exists( stateFile ) ? JsonNode.Parse( File.ReadAllText( stateFile ) ).AsObject() : new JsonObject();
			listener.Prefixes.Add( BaseUrl + "/" );
			listener.Start();
			new Thread( Serve ) { IsBackground = true }.Start();
		}

		/// <summary>A port no one listens on now.</summary>
		public static int FreePort()
		{
			var probe = new System.Net.Sockets.TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			while( listener.IsListening )
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch( Exception ) { return; }
				try { Handle( context ); }
				catch( Exception e ) { Reply( context, 500, "{\"error\":" + JsonSerializer.Serialize( e.Message ) + "}" ); }
			}
		}

		void Handle( HttpListenerContext context )
		{
			HttpListenerRequest request = context.Request;
			string[] path = request.Url.AbsolutePath.Trim( '/' ).Split( '/' );
			Console.WriteLine( request.HttpMethod + " " + request.Url.PathAndQuery );
			if( path.Length == 2 && path[ 0 ] == "ads" && File.Exists( Path.Combine( dataFolder, "ads", Path.GetFileName( path[ 1 ] ) ) ) )
			{
				byte[] image = File.ReadAllBytes( Path.Combine( dataFolder, "ads", Path.GetFileName( path[ 1 ] ) ) );
				context.Response.ContentType = "image/png";
				context.Response.OutputStream.Write( image, 0, image.Length );
				context.Response.Close();
				return;
			}
			if( path.Length != 3 || path[ 0 ] != "app" ) { Reply( context, 404, "{}" ); return; }
			switch( request.HttpMethod + " " + path[ 2 ] )
			{
				case "GET settings":
				{
					JsonObject all = Data( "settings.json" );
					JsonNode strings = all[ request.QueryString[ "lang" ] ?? "" ] ?? all[ "default" ];
					Reply( context, 200, "{\"strings\":" + strings.ToJsonString().Replace( "{base}", BaseUrl ) + "}" );
					break;
				}
				case "GET players":
				{
					JsonNode niks = Data( "players.json" )[ request.QueryString[ "device" ] ?? "" ] ?? new JsonArray();
					Reply( context, 200, "{\"niks\":" + niks.ToJsonString() + "}" );
					break;
				}
				case "GET coupon":
				{
					string code = ( request.QueryString[ "code" ] ?? "" ).ToUpperInvariant();
					JsonNode grant = Data( "coupons.json" )[ code ];
					if( grant == null ) Reply( context, 404, "{\"error\":\"unknown code\"}" );
					else Reply( context, 200, grant.ToJsonString() );
					break;
				}
				case "POST hearts":
				{
					JsonObject sent = JsonNode.Parse( new StreamReader( request.InputStream ).ReadToEnd() ).AsObject();
					lock( gate )
					{
						string country = sent[ "country" ]?.GetValue<string>() ?? "";
						JsonObject byCountry = ( totals[ country ] ?? ( totals[ country ] = new JsonObject() ) ).AsObject();
						foreach( string key in new[] { "hearts", "blue" } )
							byCountry[ key ] = ( byCountry[ key ]?.GetValue<long>() ?? 0 ) + ( sent[ key ]?.GetValue<long>() ?? 0 );
						if( stateFile != null ) File.WriteAllText( stateFile, totals.ToJsonString() );
					}
					Reply( context, 200, Totals() );
					break;
				}
				case "GET hearts": Reply( context, 200, Totals() ); break;
				default: Reply( context, 404, "{}" ); break;
			}
		}

		/// <summary>The totals over every country.</summary>
		string Totals()
		{
			long hearts = 0, blue = 0;
			lock( gate )
				foreach( KeyValuePair<string, JsonNode> c in totals )
				{
					hearts += c.Value[ "hearts" ]?.GetValue<long>() ?? 0;
					blue += c.Value[ "blue" ]?.GetValue<long>() ?? 0;
				}
			return "{\"hearts\":" + hearts + ",\"blue\":" + blue + "}";
		}

		JsonObject Data( string file ) { return JsonNode.Parse( File.ReadAllText( Path.Combine( dataFolder, file ) ) ).AsObject(); }

		static void Reply( HttpListenerContext context, int status, string json )
		{
			byte[] body = Encoding.UTF8.GetBytes( json );
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write( body, 0, body.Length );
			context.Response.Close();
		}

		public void Dispose() { if( listener.IsListening ) listener.Close(); }

		/// <summary>Options: --port N (default 8421), --data FOLDER (default data/ beside the program's
		/// project), --state FILE (default gameserver-state.json here).</summary>
		static void Main( string[] args )
		{
			int port = 8421;
			string data = Path.Combine( AppContext.BaseDirectory, "data" ), state = "gameserver-state.json";
			for( int i = 0; i + 1 < args.Length; i += 2 )
			{
				if( args[ i ] == "--port" ) port = int.Parse( args[ i + 1 ] );
				else if( args[ i ] == "--data" ) data = args[ i + 1 ];
				else if( args[ i ] == "--state" ) state = args[ i + 1 ];
			}
			using( Server server = new Server( port, data, state ) )
			{
				Console.WriteLine( "Game server stand-in on " + server.BaseUrl );
				Thread.Sleep( Timeout.Infinite );
			}
		}
	}
}
