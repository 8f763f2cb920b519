using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Localised text. The strings are read once from the text asset "Strings" in Resources, a line a
/// key: KEY=text. A "#" in a text splits it where the caller says (loading tips); "(0)" stands for
/// a number the caller puts in. A key with no text comes back as itself.
/// </summary>
public static class TextManager
{
	private static Dictionary<string, string> texts;

	public static string GetText( string key )
	{
		if( texts == null )
		{
			texts = new Dictionary<string, string>();
			TextAsset asset = Resources.Load( "Strings" ) as TextAsset;
			if( asset != null )
			{
				foreach( string line in asset.text.Split( '\n' ) )
				{
					int eq = line.IndexOf( '=' );
					if( eq > 0 )
						texts[ line.Substring( 0, eq ).Trim() ] = line.Substring( eq + 1 ).TrimEnd( '\r' ).Replace( "\\n", "\n" );
				}
			}
		}
		string text;
		return texts.TryGetValue( key, out text ) ? text : key;
	}

	/// <summary>
	/// The two-letter code of the system language, e.g. "en", "ru", "tr", "zh".
	/// </summary>
	public static string GetLanguageCode()
	{
		switch( Application.systemLanguage )
		{
			case SystemLanguage.Russian: return "ru";
			case SystemLanguage.Turkish: return "tr";
			case SystemLanguage.Chinese: return "zh";
			case SystemLanguage.Italian: return "it";
			case SystemLanguage.French: return "fr";
			case SystemLanguage.German: return "de";
			case SystemLanguage.Spanish: return "es";
			case SystemLanguage.Portuguese: return "pt";
			default: return "en";
		}
	}

	/// <summary>
	/// The country of this machine's culture in lower case, sent with the heart statistics; "uk"
	/// where the culture names none.
	/// </summary>
	public static string GetLocaleCode()
	{
		if( CultureInfo.CurrentCulture.Name.Length == 0 )
		{
			return "uk";
		}
		return new RegionInfo( CultureInfo.CurrentCulture.Name ).TwoLetterISORegionName.ToLowerInvariant();
	}

	/// <summary>
	/// Breaks text into lines of at most width characters at the spaces; a longer word keeps a line
	/// of its own. Line breaks already in the text stay; a width of 0 or less leaves it whole.
	/// </summary>
	public static string Reflow( string text, int width )
	{
		if( width <= 0 )
		{
			return text;
		}
		StringBuilder result = new StringBuilder();
		foreach( string paragraph in text.Split( '\n' ) )
		{
			if( result.Length > 0 )
			{
				result.Append( '\n' );
			}
			int lineLength = 0;
			foreach( string word in paragraph.Split( ' ' ) )
			{
				if( lineLength > 0 && lineLength + 1 + word.Length > width )
				{
					result.Append( '\n' );
					lineLength = 0;
				}
				else if( lineLength > 0 )
				{
					result.Append( ' ' );
					lineLength++;
				}
				result.Append( word );
				lineLength += word.Length;
			}
		}
		return result.ToString();
	}
}
