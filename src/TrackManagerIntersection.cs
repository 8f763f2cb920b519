using UnityEngine;

public partial class TrackManager
{
	/// <summary>
	/// True when the segment (x1,y1)-(x2,y2) crosses the segment (x3,y3)-(x4,y4), ends included;
	/// the crossing point goes into Intersection. Parallel segments never cross.
	/// </summary>
	static bool SegmentIntersection( float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4, ref Vector2 Intersection )
	{
		float Denominator = ( x2 - x1 ) * ( y4 - y3 ) - ( y2 - y1 ) * ( x4 - x3 );
		if( Mathf.Abs( Denominator ) < 1e-6f )
		{
			return false;
		}
		float s = ( ( x3 - x1 ) * ( y4 - y3 ) - ( y3 - y1 ) * ( x4 - x3 ) ) / Denominator;
		float t = ( ( x3 - x1 ) * ( y2 - y1 ) - ( y3 - y1 ) * ( x2 - x1 ) ) / Denominator;
		if( s < 0.0f || s > 1.0f || t < 0.0f || t > 1.0f )
		{
			return false;
		}
		Intersection = new Vector2( x1 + s * ( x2 - x1 ), y1 + s * ( y2 - y1 ) );
		return true;
	}
}
