using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Alnero
{
	/// <summary>
	/// A JSON object as the web services give it: its values are strings, whole numbers (long),
	/// other numbers (double), bools, lists (List&lt;object&gt;), objects (JSON) or null.
	/// </summary>
	public class JSON : Dictionary<string, object>
	{
		public IDictionary<string, object> ToIDictionaryStringObject()
		{
			return this;
		}

		/// <summary>
		/// The object a reply holds, or null when it is not a JSON object.
		/// </summary>
		public static JSON Parse( string text )
		{
			try
			{
				using( JsonDocument document = JsonDocument.Parse( text ) )
				{
					return Convert( document.RootElement ) as JSON;
				}
			}
			catch( JsonException )
			{
				return null;
			}
		}

		private static object Convert( JsonElement e )
		{
			switch( e.ValueKind )
			{
				case JsonValueKind.Object:
					JSON o = new JSON();
					foreach( JsonProperty p in e.EnumerateObject() )
					{
						o[ p.Name ] = Convert( p.Value );
					}
					return o;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach( JsonElement item in e.EnumerateArray() )
					{
						list.Add( Convert( item ) );
					}
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long whole;
					return e.TryGetInt64( out whole ) ? (object)whole : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>
		/// JSON text for a value: a dictionary, a list, a string, a number, a bool or null.
		/// </summary>
		public static string Serialize( object value )
		{
			if( value == null ) return "null";
			if( value is string ) return JsonSerializer.Serialize( (string)value );
			if( value is bool ) return (bool)value ? "true" : "false";
			if( value is IDictionary )
			{
				StringBuilder sb = new StringBuilder( "{" );
				foreach( DictionaryEntry entry in (IDictionary)value )
				{
					if( sb.Length > 1 ) sb.Append( ',' );
					sb.Append( JsonSerializer.Serialize( entry.Key.ToString() ) ).Append( ':' ).Append( Serialize( entry.Value ) );
				}
				return sb.Append( '}' ).ToString();
			}
			if( value is IEnumerable )
			{
				List<string> items = new List<string>();
				foreach( object item in (IEnumerable)value )
				{
					items.Add( Serialize( item ) );
				}
				return "[" + string.Join( ",", items ) + "]";
			}
			return System.Convert.ToString( value, CultureInfo.InvariantCulture );
		}
	}
}
