// Stand-in for the Prime31 MiniJSON extensions (global-namespace version): parsing hands on to
// System.Text.Json; objects come back as Hashtables, arrays as ArrayLists, numbers as double.
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
	/// <summary>The object in json as a Hashtable, or null when json is not a JSON object.</summary>
	public static Hashtable hashtableFromJson( this string json )
	{
		try
		{
			using( JsonDocument doc = JsonDocument.Parse( json ) ) return Convert( doc.RootElement ) as Hashtable;
		}
		catch( JsonException ) { return null; }
	}

	static object Convert( JsonElement e )
	{
		switch( e.ValueKind )
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach( JsonProperty p in e.EnumerateObject() ) h[ p.Name ] = Convert( p.Value );
				return h;
			case JsonValueKind.Array:
				ArrayList l = new ArrayList();
				foreach( JsonElement i in e.EnumerateArray() ) l.Add( Convert( i ) );
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
