using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Alnero
{
	/// <summary>
	/// The studio's web services for one app: settings, player search, coupons and signed-off
	/// posts, each a request to run as a coroutine.
	/// </summary>
	public class WebServices
	{
		private string baseUrl;
		private string appId;

		public WebServices( string baseUrl, string appId )
		{
			this.baseUrl = baseUrl.TrimEnd( '/' );
			this.appId = appId;
		}

		/// <summary>
		/// The app's remote settings for a language: {"strings":{name: value}}.
		/// </summary>
		public IRequest GetSettings( string lang )
		{
			return new Request( baseUrl + "/app/" + appId + "/settings?lang=" + WWW.EscapeURL( lang ), null, null );
		}

		/// <summary>
		/// The names this device played under before: {"niks":[...]}.
		/// </summary>
		public IRequest SearchPreviousPlayers()
		{
			return new Request( baseUrl + "/app/" + appId + "/players?device=" + WWW.EscapeURL( SystemInfo.deviceUniqueIdentifier ), null, null );
		}

		/// <summary>
		/// What a coupon code grants: {"hearts":n} and/or {"fairy":name} or {"track":name}; an
		/// unknown code is FAIL_NOT_FOUND.
		/// </summary>
		public IRequest RedeemCoupon( string code )
		{
			return new Request( baseUrl + "/app/" + appId + "/coupon?code=" + WWW.EscapeURL( code ), null, null );
		}

		/// <summary>
		/// Posts body as JSON to the path, with the app key in the X-Alnero-App header.
		/// </summary>
		public IRequest UnsignedRequest( string path, object body, string appKey )
		{
			Hashtable headers = new Hashtable();
			headers.Add( "Content-Type", "application/json" );
			headers.Add( "X-Alnero-App", appKey );
			return new Request( baseUrl + path, Encoding.UTF8.GetBytes( JSON.Serialize( body ) ), headers );
		}
	}

	public enum RequestStatus
	{
		PENDING,
		STATUS_OK,
		FAIL_NOT_FOUND,
		FAIL_SERVER,
		FAIL_NO_CONNECTION,
		FAIL_BAD_REPLY
	}

	/// <summary>
	/// A web request, run with StartCoroutine; Status stays PENDING until it ends.
	/// </summary>
	public interface IRequest : IEnumerator
	{
		RequestStatus Status { get; }
		IDictionary<string, object> Result { get; }
	}

	internal class Request : IRequest
	{
		private string url;
		private byte[] body;
		private Hashtable headers;
		private WWW www;

		public RequestStatus Status { get; private set; }
		public IDictionary<string, object> Result { get; private set; }
		public object Current { get { return www; } }

		public Request( string url, byte[] body, Hashtable headers )
		{
			this.url = url;
			this.body = body;
			this.headers = headers;
			Status = RequestStatus.PENDING;
		}

		public bool MoveNext()
		{
			if( www == null )
			{
				www = new WWW( url, body, headers );
				return true;
			}
			if( !www.isDone )
			{
				return true;
			}
			if( Status == RequestStatus.PENDING )
			{
				Finish();
			}
			return false;
		}

		private void Finish()
		{
			if( www.error != null )
			{
				Debug.Log( "Request " + url + " failed: " + www.error );
				Status = www.error.StartsWith( "404" ) ? RequestStatus.FAIL_NOT_FOUND
					: char.IsDigit( www.error[ 0 ] ) ? RequestStatus.FAIL_SERVER : RequestStatus.FAIL_NO_CONNECTION;
				return;
			}
			Result = JSON.Parse( www.text );
			Status = Result != null ? RequestStatus.STATUS_OK : RequestStatus.FAIL_BAD_REPLY;
		}

		public void Reset()
		{
		}
	}
}
