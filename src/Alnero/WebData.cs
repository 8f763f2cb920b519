using System.Collections.Generic;

namespace Alnero
{
	/// <summary>
	/// Reading and making the dictionaries the web services deal in.
	/// </summary>
	public static class WebData
	{
		/// <summary>
		/// The value under key when it is a T (a whole number also reads as an int, anything as
		/// its text); else the default.
		/// </summary>
		public static T Get<T>( IDictionary<string, object> data, string key, T defaultValue )
		{
			object value;
			if( data == null || !data.TryGetValue( key, out value ) || value == null )
			{
				return defaultValue;
			}
			if( value is T )
			{
				return (T)value;
			}
			if( typeof( T ) == typeof( string ) )
			{
				return (T)(object)value.ToString();
			}
			if( typeof( T ) == typeof( int ) && value is long )
			{
				return (T)(object)(int)(long)value;
			}
			return defaultValue;
		}

		/// <summary>
		/// A dictionary from names and values in turn: QuickDict( "a", 1, "b", "x" ).
		/// </summary>
		public static IDictionary<string, object> QuickDict( params object[] keysAndValues )
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			for( int i = 0; i + 1 < keysAndValues.Length; i += 2 )
			{
				result[ keysAndValues[ i ].ToString() ] = keysAndValues[ i + 1 ];
			}
			return result;
		}
	}
}
