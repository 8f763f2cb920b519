using UnityEngine;

/// <summary>
/// Per-car track state read and written by TrackManager.UpdateCarSplinePos; X and Y are in the same
/// plane as the track points.
/// </summary>
public class TrackObject {
	// Track status for this car
	public int 		SplineIdx;
	public int 		NearestSplinePointIdx;
	public float 	NearestSplinePointT;
	public int 		BoundCheckSize;
	public float 	PerpDistanceFromSpline;		// +ve if on right hand side, -ve for left
	public float 	DestPerpDistanceFromSpline;	// +ve if on right hand side, -ve for left (should be different if control power is used)
	public bool 	bLapTimeStarted;
	public float 	CurrentHeight;
	public float 	CurrentCeiling;
	
	public int 		CurrentLap;
	public int 		CurrentPos;
	public float 	CurrentLap_Float;
	public float 	OldCurrentLap_Float;
	public float	CurrentLapTime;
	public float 	FastestLapTime;
	
	public int 		SurfaceType;
	
	// World state
	public float X;
	public float Y;
	
	//==================================================================================================//
	
	public TrackObject() {
		CurrentLapTime = 0.0f;
		FastestLapTime = 1000000.0f;
		bLapTimeStarted = false;
		
		SplineIdx = 0;
		// -1 makes the next UpdateCarSplinePos scan the whole spline.
		NearestSplinePointIdx = -1;
		// Half-size of the search window; UpdateCarSplinePos grows it up to 25 and resets it to 3.
		BoundCheckSize = 3;
		
		PerpDistanceFromSpline = 0.0f;
		DestPerpDistanceFromSpline = 0.0f;
		
		CurrentLap = -1;
		CurrentPos = 0;
		
		CurrentHeight = 0.0f;
		CurrentCeiling = 0.0f;
		
		CurrentLap_Float = -1.0f;
		OldCurrentLap_Float = -1.0f;
		
		SurfaceType = 0;
	}
}
