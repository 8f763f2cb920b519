using UnityEngine;

/// <summary>
/// Extension methods for the 'Color' class.
/// </summary>
public static class ColorExtensions
{
	/// <summary>
	/// Extension method for the 'Color' class. Returns a color set by R,G,B & A.
	/// </summary>
	/// <param name="color">Color object the extension method is called from.</param>
	/// <returns>Color on a scale of 0.0 - 1.0</returns>
	public static Color ColorFromRGB( this Color color, int r, int g, int b, int a )
	{
		float red, green, blue;
		float alpha = 0;
		// Converts 0-255 channels to 0-1, so 128 becomes about 0.502. Values outside 0-255 are not
		// clamped.
		red = r / (float)255;
		green = g / (float)255;
		blue = b / (float)255;
		alpha = a / (float)255;
		return new Color( red, green, blue, alpha );
	}

	/// <summary>
	/// Extension method for the 'Color' class. Returns a color set by HSV.
	/// </summary>
	/// <param name="color">Color object the extension method is called from.</param>
	/// <returns>Color.</returns>
	public static Color ColorFromHSV( this Color color, int h, float s, float v )
	{
		// clamp values
		if ( s < 0 )
		{
			s = 0;
		}

		if ( v < 0 )
		{
			v = 0;
		}

		if ( s > 1.0f )
		{
			s = 1.0f;
		}

		if ( v > 1.0f )
		{
			v = 1.0f;
		}

		float hh;
		float p, q, t, ff;
		int i;

		// Hue wraps at 360 degrees, and each 60-degree sector picks a case. For h=90, s=1, v=1:
		// hh=1.5, i=1, ff=0.5, giving (0.5, 1, 0). A negative h gives a negative i and lands in
		// the default case.
		hh = h % 360;
		hh /= 60.0f;

		i = (int)hh;
		ff = hh - i;
		p = v * ( 1.0f - s );
		q = v * ( 1.0f - ( s * ff ) );
		t = v * ( 1.0f - ( s * ( 1.0f - ff ) ) );

		float r, g, b;

		switch ( i )
		{
			case 0:
				r = v;
				g = t;
				b = p;
				break;
			case 1:
				r = q;
				g = v;
				b = p;
				break;
			case 2:
				r = p;
				g = v;
				b = t;
				break;

			case 3:
				r = p;
				g = q;
				b = v;
				break;
			case 4:
				r = t;
				g = p;
				b = v;
				break;
			case 5:
			default:
				r = v;
				g = p;
				b = q;
				break;
		}

		return new Color( r, g, b, 1.0f );
	}

	/// <summary>
	/// Extension method for the 'Color' clas. Returns a random color in the RGBA format.
	/// </summary>
	/// <param name="color">Color object the extension method is called from.</param>
	/// <returns>Random color.</returns>
	public static Color RandomColor( this Color color )
	{
		float r, g, b;

		float alpha = 0;

		// The integer Random.Range excludes its maximum, so each channel is 0-255 inclusive.
		r = Random.Range( 0, 256 ) / 255f;
		g = Random.Range( 0, 256 ) / 255f;
		b = Random.Range( 0, 256 ) / 255f;
		alpha = Random.Range( 0, 256 ) / 255f;

		return new Color( r, g, b, alpha );
	}
}
