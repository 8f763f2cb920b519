// Stand-in for Unity's WWW: a real HTTP request (GET, or POST with headers) that completes
// asynchronously. The frame loop waits for requests in flight at the end of a frame, so a request
// made in one frame is done by the next however fast simulated time runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds( 10 ) };
		static readonly List<WWW> inFlight = new List<WWW>();
		readonly Task task;
		byte[] body = new byte[ 0 ];
		volatile bool finished;

		public string url { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public bool isDone { get { return finished; } }
		/// <summary>
		/// Jumps straight from 0 to 1 in this stub, while Unity reports how far a download has got
		/// in between.
		/// </summary>
		public float progress { get { return finished ? 1f : 0f; } }
		public byte[] bytes { get { return body; } }
		public string text { get { return Encoding.UTF8.GetString( body ); } }
		public Texture2D texture { get { Texture2D t = new Texture2D( 2, 2 ); t.LoadImage( body ); return t; } }
		/// <summary>
		/// Returns the same readable texture as texture here, whereas Unity gives a texture whose
		/// pixels cannot be read back from script.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public WWW( string url ) : this( url, null, null ) { }
		public WWW( string url, WWWForm form ) : this( url, form.data, form.headers ) { }
		public WWW( string url, byte[] postData ) : this( url, postData, null ) { }
		public WWW( string url, byte[] postData, Hashtable headers )
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage( postData == null ? HttpMethod.Get : HttpMethod.Post, url );
			}
			catch( Exception e )
			{
				error = e.Message; finished = true;
				return;
			}
			if( postData != null ) request.Content = new ByteArrayContent( postData );
			if( headers != null )
				foreach( DictionaryEntry h in headers )
				{
					string name = h.Key.ToString(), value = h.Value.ToString();
					if( name.Equals( "Content-Type", StringComparison.OrdinalIgnoreCase ) && request.Content != null )
						request.Content.Headers.TryAddWithoutValidation( name, value );
					else request.Headers.TryAddWithoutValidation( name, value );
				}
			task = Send( request );
			lock( inFlight ) inFlight.Add( this );
		}

		async Task Send( HttpRequestMessage request )
		{
			try
			{
				using( HttpResponseMessage response = await client.SendAsync( request ).ConfigureAwait( false ) )
				{
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait( false );
					foreach( var h in response.Headers ) responseHeaders[ h.Key.ToUpperInvariant() ] = string.Join( ",", h.Value );
					if( !response.IsSuccessStatusCode ) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch( Exception e )
			{
				error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
			}
			finished = true;
		}

		/// <summary>Waits for the requests in flight (each at most its timeout).</summary>
		internal static void Poll()
		{
			WWW[] pending;
			lock( inFlight ) { pending = inFlight.ToArray(); inFlight.Clear(); }
			foreach( WWW w in pending ) w.task.Wait();
		}

		/// <summary>
		/// Does nothing in this stub, whereas Unity's Dispose aborts a download still in progress.
		/// </summary>
		public void Dispose() { }
		public static string EscapeURL( string s ) { return Uri.EscapeDataString( s ); }
	}

	public class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes( fields.ToString() ); } }
		public void AddField( string name, string value )
		{
			if( fields.Length > 0 ) fields.Append( '&' );
			fields.Append( Uri.EscapeDataString( name ) ).Append( '=' ).Append( Uri.EscapeDataString( value ) );
		}
		public void AddField( string name, int value ) { AddField( name, value.ToString() ); }
	}
}
