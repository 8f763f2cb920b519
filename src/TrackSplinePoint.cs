/*
 * Describes one track spline sample (2D position, height, ceiling, left and right widths, and
 * cached distance to the next point) and serializes it as seven consecutive floats.
 */
using UnityEngine;

//-----------------------------------------------------------
public class TrackSplinePoint
{
	public Vector2 m_Pos = new Vector2();
	/*io*/public float m_Height = 0.0f;
	/*io*/public float m_Ceiling = 0.0f;
	public float m_LeftWidth = 0.0f;
	public float m_RightWidth = 0.0f;
	public float m_DistanceToNextPoint = 0.0f; //Used for caching the length of the spline - for use in anon-scale spline distance calcs

	public void Write( System.IO.BinaryWriter w )
	{
		w.Write( m_Pos.x );
		w.Write( m_Pos.y );
		w.Write( m_Height );
		w.Write( m_Ceiling );
		w.Write( m_LeftWidth );
		w.Write( m_RightWidth );
		w.Write( m_DistanceToNextPoint );
	}
	
	/// <summary>
	/// Read must consume the floats in exactly the order Write emits them, or every later value
	/// shifts.
	/// </summary>
	public void Read( System.IO.BinaryReader r )
	{
		m_Pos.x = r.ReadSingle();
		m_Pos.y = r.ReadSingle();
		m_Height = r.ReadSingle();
		m_Ceiling = r.ReadSingle();
		m_LeftWidth = r.ReadSingle();
		m_RightWidth = r.ReadSingle();
		m_DistanceToNextPoint = r.ReadSingle();
	}
}
//=====================================================================================
