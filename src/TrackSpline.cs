/*
 * Holds a track's spline points in order, with a stored total length that nothing here computes or
 * updates.
 */
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------
public class TrackSpline
{
	public float m_Length = 0.0f; //total length of the spline

	public List<TrackSplinePoint> m_Points = new List< TrackSplinePoint >();
}
//=====================================================================================
