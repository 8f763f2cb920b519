// Stand-in for the app store's billing service (Google Play / App Store) under the game's
// IAPManager. It answers unpaid: a purchase ends cancelled and a restore finds nothing. Only a
// test's own call (PayForTest) makes it pay; no start, option or setting does.
using System.Collections.Generic;
using UnityEngine;

public static class StoreBilling
{
	/// <summary>An answer from the store, ready after a short simulated wait.</summary>
	public class Request
	{
		internal float readyAt;
		public bool Paid, Cancelled, NoConnection;
		public List<string> Products = new List<string>();
		public bool IsDone { get { return Time.time >= readyAt; } }
	}

	static bool paying;
	static readonly List<string> owned = new List<string>();
	/// <summary>Whether the store can be reached; a test may take it away.</summary>
	public static bool Reachable = true;
	public static float AnswerSeconds = 0.5f;

	/// <summary>For tests only: the store pays every purchase from now on, and restores what was paid.</summary>
	public static void PayForTest( bool pay ) { paying = pay; if( !pay ) owned.Clear(); }

	public static bool IsBillingSupported() { return Reachable; }

	public static Request Purchase( string productId )
	{
		Request r = Answer();
		r.Paid = Reachable && paying;
		r.Cancelled = Reachable && !paying;
		if( r.Paid ) owned.Add( productId );
		Engine.Log( "[Store] purchase " + productId + ": " + ( r.Paid ? "paid" : r.Cancelled ? "cancelled" : "no connection" ) );
		return r;
	}

	public static Request Restore()
	{
		Request r = Answer();
		r.Paid = Reachable;
		if( paying ) r.Products.AddRange( owned );
		Engine.Log( "[Store] restore: " + ( Reachable ? r.Products.Count + " purchases found" : "no connection" ) );
		return r;
	}

	static Request Answer()
	{
		Request r = new Request { readyAt = Time.time + AnswerSeconds };
		r.NoConnection = !Reachable;
		return r;
	}
}
