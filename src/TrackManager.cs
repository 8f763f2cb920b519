/*
 * Loads per-track spline data from a binary resource into m_GameSplines and, if the saved
 * direction preference asks for it, reverses that data. It then answers queries against those
 * splines: where a TrackObject sits on its spline (nearest segment, height, ceiling, side and
 * surface), which point lies a given distance ahead or behind, and how wide the track is ahead. A
 * second path builds the same data from bezier input splines by sampling them and raycasting
 * against layer 10, and can derive widths from two boundary splines. Each spline is treated as a
 * closed loop, so segment indices wrap to 0. Each TrackObject keeps its own search cursor
 * (NearestSplinePointIdx, NearestSplinePointT, BoundCheckSize) between calls to
 * UpdateCarSplinePos.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public partial class TrackManager : MonoBehaviour {	
    
	/// <summary>
	/// Set in Awake, so if several TrackManagers exist, the one that woke last is kept.
	/// </summary>
	public static TrackManager instance;
		
	// The set of bezier curves to convert into our own track data (this is just used at design time, we store a converted version at runtime for better perf)
	public CameraPathBezier[] 	m_InputSplines;		// set of input splines to be processed into a simple array of points
	/// <summary>
	/// ReadGameSplines appends this to the resource name, so index 3 loads "LevelsGameSplines3".
	/// </summary>
	public int 					m_TrackIndex;
	public int 					PracticeHeartMaximum;	
	
	// Track stats (in red hearts) to calculate player's star rating	
	public float m_StatPracticeRedHearts3Star = 70;			// To get 3 star on a track you should get at least this amount of red hearts
	public float m_StatPracticeRedHearts2Star = 55;			// To get 2 star on a track you should get at least this amount of red hearts
	public float m_StatPracticeRedHearts1Star = 30;			// To get 1 star on a track you should get at least this amount of red hearts
	
	public float m_StatRaceRedHearts3Star = 70;				// To get 3 star on a track you should get at least this amount of red hearts
	public float m_StatRaceRedHearts2Star = 50;				// To get 2 star on a track you should get at least this amount of red hearts
	public float m_StatRaceRedHearts1Star = 40;				// To get 1 star on a track you should get at least this amount of red hearts
								
	// The runtime version of the input spline
	List < TrackSpline > m_GameSplines = new List< TrackSpline >();		// set of game splines to be used to actually calculate track position

	//==================================================================================================//

    private void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Returns the stored length of spline 1 only when at least three splines are loaded; with
	/// fewer it returns 0.
	/// </summary>
	public float GetCentreSplineLength() {
		if(m_GameSplines.Count>=3) {
			return m_GameSplines[1].m_Length;
		}
		
		return 0.0f;
	}
	
		//==========================================================================================================//
	
	private void ReadGameSplines() {
        Debug.Log("Reading game splines");
		
		String Filename = "LevelsGameSplines"+m_TrackIndex;
		
        Debug.Log("Opening file: "+Filename);
		
		// read splines

        TextAsset t = Resources.Load(Filename, typeof(TextAsset)) as TextAsset;

        // A missing resource returns before m_GameSplines is cleared, so any splines loaded
        // earlier stay in place.
        if(t == null)
        {
            Debug.Log("Error reading spline.");
            return;
        }

        Stream fs = new MemoryStream(t.bytes);
        
        BinaryReader br = new BinaryReader(fs);
        
        if(fs==null){Debug.Log("Reading game splines: FileStream null"); return;}
        if(br==null){fs.Close(); Debug.Log("Reading game splines: BinaryReader null"); return;}
		
		// The data is read in this order: an Int32 spline count, then for each spline a Single
		// length, an Int32 point count and that many points parsed by TrackSplinePoint.Read. The
		// read order must match the layout of the resource bytes.
		int NumSplines = br.ReadInt32();	
		// The list is cleared only once the count has been read, so each successful load replaces
		// the old splines rather than adding to them.
		m_GameSplines.Clear();
		for(int i=0;i<NumSplines;i++) {
			
			TrackSpline GameSpline = new TrackSpline();
			
			GameSpline.m_Length = br.ReadSingle();
			
			int NumPoints = br.ReadInt32();
			for(int j=0;j<NumPoints;j++) {
				TrackSplinePoint newPoint = new TrackSplinePoint();
				newPoint.Read(br);
				GameSpline.m_Points.Add(newPoint);
			}
			
			m_GameSplines.Add(GameSpline);
		}
		    
        br.Close();
        fs.Close();
	}
	
	void WriteGameSplines() {
	}
	
    //==========================================================================================================//
	
    private void Start() {		
		// Until this runs, m_GameSplines is empty and the query methods return their out-of-range
		// results: 0 points, a zero vector or the default widths.
		PrepareSplines();
	}
	
	/// <summary>
	/// The data is re-read before the flip, so the flip always applies to freshly loaded points,
	/// and calling this again never flips an already flipped list back.
	/// </summary>
	public void PrepareSplines() {
		ReadGameSplines();
		
		// A stored value of 1 selects the reversed direction; the default 0 or any other value
		// keeps the file order.
		if(PlayerPrefs.GetInt("GameInfo_TrackDirection", 0)==1) {
			FlipSplines();
		}
	}
	
	/// <summary>
	/// Reverses each spline that has more than one point while keeping its first point first.
	/// Example: [A,B,C,D] reversed is [D,C,B,A]; moving the last element to the front gives
	/// [A,D,C,B].
	/// </summary>
	void FlipSplines() {
		foreach(TrackSpline s in m_GameSplines) {				
			if(s.m_Points.Count>1) {
				s.m_Points.Reverse();
				
				TrackSplinePoint p = s.m_Points[s.m_Points.Count-1];
				s.m_Points.Insert(0,p);
				s.m_Points.RemoveAt(s.m_Points.Count-1);
				
				// Left and right swap because the direction of travel is now reversed.
				foreach(TrackSplinePoint p2 in s.m_Points) {
					float width = p2.m_LeftWidth;
					p2.m_LeftWidth = p2.m_RightWidth;
					p2.m_RightWidth = width;
				}
			}
		}
	}
		
	/// <summary>
	/// Tests the probe segment against every segment of InputSpline, including the closing one from
	/// the last point back to the first, through SegmentIntersection. Among the hits it keeps the
	/// intersection whose position vector has the smallest magnitude; with no hit it returns
	/// (100000, 100000).
	/// </summary>
	Vector2 FindLineIntersection(Vector2 Line0_Start, Vector2 Line0_End, TrackSpline InputSpline) {
		Vector2 FoundIntersection = new Vector2(100000.0f,100000.0f);
		float Dist = 100000.0f;
		
		Vector2 LineIntersection = new Vector2();
		
		for(int i=0; i<InputSpline.m_Points.Count; ++i) {
			TrackSplinePoint FirstPoint = InputSpline.m_Points[i];
			TrackSplinePoint SecondPoint =InputSpline.m_Points[(i + 1) % InputSpline.m_Points.Count];
			
			if(SegmentIntersection(Line0_Start.x,Line0_Start.y,Line0_End.x,Line0_End.y, FirstPoint.m_Pos.x, FirstPoint.m_Pos.y,  SecondPoint.m_Pos.x, SecondPoint.m_Pos.y, ref LineIntersection)) {
				if(LineIntersection.magnitude<Dist) {
					Dist = LineIntersection.magnitude;
					FoundIntersection = LineIntersection;
				}
			}
		}
		
		return FoundIntersection;
	}
	
	/// <summary>
	/// Runs only with exactly three splines: spline 0 is the source, 1 the left bound and 2 the
	/// right bound. At each source point it casts a 15-unit probe along each normal of the segment
	/// to the next point (wrapping at the end). The distances to the hits become the widths.
	/// Example: direction (1,0) gives normal (0,1), so the left probe ends 15 units along +y. A
	/// probe that meets nothing measures to the (100000, 100000) fallback instead.
	/// </summary>
	void FindTrackWidths() {
		// convert splines one to three into track width stuff
		if(m_GameSplines.Count==3) {
			TrackSpline SourceSpline = m_GameSplines[0];
			
			TrackSpline LeftBound = m_GameSplines[1];
			
			TrackSpline RightBound = m_GameSplines[2];
			
			for(int i=0;i<SourceSpline.m_Points.Count;i++) {
				TrackSplinePoint FirstPoint = SourceSpline.m_Points[i];
				TrackSplinePoint SecondPoint =SourceSpline.m_Points[(i + 1) % SourceSpline.m_Points.Count];
				
				Vector2 Segment1 = SecondPoint.m_Pos - FirstPoint.m_Pos;
				Vector2 Normal1 = new Vector2(-Segment1.y, Segment1.x);
				Normal1.Normalize();
			
				
				Vector2 OutFirstLeft = FirstPoint.m_Pos + Normal1*15.0f;
				Vector2 OutFirstRight = FirstPoint.m_Pos - Normal1*15.0f;
			
				Vector2 LeftBoundIntersect = FindLineIntersection(FirstPoint.m_Pos, OutFirstLeft, LeftBound);
				Vector2 RightBoundIntersect = FindLineIntersection(FirstPoint.m_Pos, OutFirstRight, RightBound);
			
			
				FirstPoint.m_LeftWidth = (LeftBoundIntersect - FirstPoint.m_Pos).magnitude;
				FirstPoint.m_RightWidth = (RightBoundIntersect - FirstPoint.m_Pos).magnitude;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds m_GameSplines from m_InputSplines. Each curve is resampled into evenly spaced
	/// parameter steps, and each sample is snapped to the ground and ceiling with raycasts.
	/// </summary>
	void ConvertInputSplines() {
		m_GameSplines.Clear();
		
		foreach(CameraPathBezier SourceSpline in m_InputSplines) {
			TrackSpline NewGameSpline = new TrackSpline();
			NewGameSpline.m_Points.Clear();
			
			// work out total length
			float TotalLength = 0.0f;
			// A step of 0.004 gives about 250 chords; their summed lengths approximate the arc
			// length at GetNormalisedT-mapped parameters.
			float Interval = 0.004f;
			for(float fCurrentPos = 0.0f; fCurrentPos<1.0f; fCurrentPos+=Interval) {
				float normalisedT = SourceSpline.GetNormalisedT(fCurrentPos);
				float normalisedTnext = SourceSpline.GetNormalisedT(Mathf.Clamp(fCurrentPos+Interval,0.0f,1.0f));
				TotalLength+= (SourceSpline.GetPathPosition(normalisedTnext) - SourceSpline.GetPathPosition(normalisedT)).magnitude;		
			}
			NewGameSpline.m_Length = TotalLength;
			
			// work out number of required points to pathify our track
			int NumTrackPoints = (int)(TotalLength / 7.0f);
			if(NumTrackPoints<4) {
				NumTrackPoints = 4;
			}
			
			if(NumTrackPoints>1000) {
				NumTrackPoints = 1000;
			}
			
			
			float NormalisedStepSize = 1.0f/NumTrackPoints;
			float CurrentNormalisedT = 0.0f;
			// Each pass adds one point at CurrentNormalisedT. The next sample is clamped to 1, so
			// the last point's distance reaches the end of the curve.
			while(CurrentNormalisedT<1.0f) {
			
				// Work out next point along track	
				float normalisedT = SourceSpline.GetNormalisedT(CurrentNormalisedT);
				
				float NextNormalisedT = CurrentNormalisedT+NormalisedStepSize;
				if(NextNormalisedT>1.0f) {
					NextNormalisedT = 1.0f;
				}
				
				float normalisedTnext = SourceSpline.GetNormalisedT(NextNormalisedT);
				
				
				Vector3 SplinePointPos = SourceSpline.GetPathPosition(normalisedT);
				Vector3 SplinePointNextPos = SourceSpline.GetPathPosition(normalisedTnext);
				
				// add point as part of game spline
				TrackSplinePoint pt = new TrackSplinePoint();
				
				
				RaycastHit hit;
				// The mask 1 << 10 limits the ray to layer 10; a hit within 100 units moves the
				// point's height onto the surface below.
				bool hasHit = Physics.Raycast(SplinePointPos, Vector3.down, out hit, 100.0f, 1 << 10);
				if(hasHit)
				{
					SplinePointPos.y = hit.point.y;
				}
				else
				{
					// With no ground below, the point is lowered 50 units and a ray with no layer
					// mask is cast upward, using the first surface above.
					SplinePointPos.y -= 50;
					// try again..
					if(Physics.Raycast(SplinePointPos, Vector3.up, out hit))
					{
						// We may be inside a collider.  Lets use the surface above us which will trick the car magnetism
						SplinePointPos.y = hit.point.y;
					}
					else
					{
						Debug.Log ("No ground point found twice at "+SplinePointPos);
					}
				}
				
				
				
				// World x/z become the 2D track position and world y becomes m_Height; both widths
				// start at a default of 20.
				pt.m_Pos = new Vector2(SplinePointPos.x, SplinePointPos.z);
				pt.m_Height = SplinePointPos.y;
				pt.m_LeftWidth = 20.0f;
				pt.m_RightWidth = 20.0f;
				
				float MaxHeight = 10.5f;
					
				// A layer-10 surface within 11.5 units above the ground point puts the ceiling 1
				// unit below it; with none, the ceiling is ground plus 10.5. After this step
				// SplinePointPos.y holds the ceiling.
				if(Physics.Raycast(SplinePointPos, Vector3.up, out hit,MaxHeight+1.0f, 1 << 10))
				{	
					SplinePointPos.y = hit.point.y-1.0f;
				}
				else
				{
					SplinePointPos.y+=MaxHeight;
				}
				pt.m_Ceiling = SplinePointPos.y;
				
				// Giving the next sample the same y makes the stored distance purely horizontal,
				// matching the 2D positions used at runtime.
				SplinePointNextPos.y = SplinePointPos.y;
				
				
				
				pt.m_DistanceToNextPoint = (SplinePointNextPos - SplinePointPos).magnitude;
				NewGameSpline.m_Points.Add(pt);
				
				CurrentNormalisedT+=NormalisedStepSize;
			}
			
			m_GameSplines.Add(NewGameSpline);
			
			Debug.Log (string.Format("Converting input spline '{0}' with length of {1} metres into {2} equidistant points.", SourceSpline.name, TotalLength, NumTrackPoints));
		}
		
		// for testing, add the track to the line renderer
		LineRenderer Lines = GetComponent(typeof(LineRenderer)) as LineRenderer;
		if(Lines!=null) {
			if(m_GameSplines.Count>0) {
				TrackSpline Spline = m_GameSplines[0];
				Lines.SetVertexCount(Spline.m_Points.Count);
				int j=0;
				foreach(TrackSplinePoint Point in Spline.m_Points) {
					Vector3 Pos = new Vector3();
					Pos.x = Point.m_Pos.x;
					Pos.y = Point.m_Ceiling;
					Pos.z = Point.m_Pos.y;
					Lines.SetPosition(j, Pos);
					j+=1;
				}
			}
		}
	}

    private void Update() {
    }

    // A = line start, B = line end, P = query position
    float GetClosestPointOnLine(Vector2 A, Vector2 B, Vector2 P, bool segmentClamp, ref float ClosestDist, ref bool bWasClamped) {		
        // http://stackoverflow.com/questions/1459368/snap-point-to-a-line-java
        Vector2 AP = P - A;       //Vector from A to P   
        Vector2 AB = B - A;       //Vector from A to B  

        // t is the squared length of the line
        float t = (AB.x*AB.x + AB.y*AB.y);
        float AP_dot_AB = AP.x*AB.x + AP.y*AB.y;
        float r = AP_dot_AB / t;
        bWasClamped = false;

        // if we use segment clamp, then r MUST be in the range 0-1.
        if(segmentClamp) {
            if(r<0.0f) {
                bWasClamped = true;
                r = 0.0f;
            }
            else if(r>1.0f) {
                bWasClamped = true;
                r = 1.0f;
            }
        }
        
        Vector2 result = A + AB*r;
        ClosestDist = (result-P).magnitude;
        return r;
    }

    public int GetNumSplinePoints(TrackObject CurCar) {
        if(CurCar.SplineIdx<0 || CurCar.SplineIdx>=m_GameSplines.Count) {
            return 0;
        }
		
        TrackSpline Spline = m_GameSplines[CurCar.SplineIdx];
        return Spline.m_Points.Count;
    }

    /// <summary>
    /// Finds the segment nearest the car within a window around its last nearest segment, then
    /// stores the index and fraction on the car. It also stores the interpolated height, ceiling,
    /// signed perpendicular distance and surface type.
    /// </summary>
    public void UpdateCarSplinePos(TrackObject CurCar) {
        if(CurCar.SplineIdx<0 || CurCar.SplineIdx>=m_GameSplines.Count) {
            return;
        }
		
        TrackSpline Spline = m_GameSplines[CurCar.SplineIdx];
		
        // The window covers segments from idx-(size-1) up to idx+size, excluding idx+size,
        // wrapping at both ends. Example: with 100 points, idx 1 and size 3, the start -1 becomes
        // 99 and the end is 4, so segments 99, 0, 1, 2 and 3 are tested.
        int SplineStart = CurCar.NearestSplinePointIdx-(CurCar.BoundCheckSize-1);
        int SplineEnd = CurCar.NearestSplinePointIdx+CurCar.BoundCheckSize;
        // On the first call (index -1), every segment from 0 up to count-1 is tested; count-1
        // itself is excluded.
        if(CurCar.NearestSplinePointIdx==-1) {
            SplineStart = 0;
            SplineEnd = Spline.m_Points.Count-1;
        }
        else {
            if(SplineStart<0) {
                SplineStart+=Spline.m_Points.Count;
            }
            if(SplineEnd>=Spline.m_Points.Count) {
                SplineEnd-=Spline.m_Points.Count;
            }
        }
		
	    int BestNearestPointIdx = -1;
	    float DistToBest = 10000000.0f;
        float BestClosestDistT = 0.0f;
        
        Vector2 CarPos = new Vector2(CurCar.X, CurCar.Y);
        
        // bounds check
        bool bBoundsChecked = false;
 
        // Using != with a wrap to 0 lets the window cross the end of the list. If start equals
        // end, nothing is tested and only BoundCheckSize changes.
        for(int i=SplineStart;i!=SplineEnd;) {
            TrackSplinePoint FirstPoint = Spline.m_Points[i];
            TrackSplinePoint SecondPoint = Spline.m_Points[(i+1) % Spline.m_Points.Count];
            float CurrentDist = 0.0f;
            bool bWasClamped = false;
            float ClosestDistT = GetClosestPointOnLine(FirstPoint.m_Pos, SecondPoint.m_Pos, CarPos, true, ref CurrentDist, ref bWasClamped);
            
            // An unclamped projection means the car lies alongside that segment rather than past
            // one of its ends.
            if(bWasClamped==false) {
                bBoundsChecked = true;
            }
		
            if(CurrentDist<DistToBest) {
                DistToBest = CurrentDist;
                BestNearestPointIdx = i;
                BestClosestDistT = ClosestDistT;
            }
            
            i+=1;
            if(i>=Spline.m_Points.Count) {
                i=0;
            }
        }
        
        // If every tested segment was clamped, the window grows by one per call, up to 25; any
        // unclamped segment resets it to 3.
        if(bBoundsChecked==false) {
            if(CurCar.BoundCheckSize<25) {
                CurCar.BoundCheckSize+=1;
            }
        }
        else {
            CurCar.BoundCheckSize = 3;
        }
        
        // calculate car pos...
        if(BestNearestPointIdx!=-1) {
            CurCar.NearestSplinePointIdx = BestNearestPointIdx;
            CurCar.NearestSplinePointT = BestClosestDistT;
            
            TrackSplinePoint FirstPoint = Spline.m_Points[CurCar.NearestSplinePointIdx];
            TrackSplinePoint SecondPoint = Spline.m_Points[(CurCar.NearestSplinePointIdx+1) % Spline.m_Points.Count];
            
            // Each value is interpolated as first + (second − first)·T, for the position, both
            // widths, the height and the ceiling.
            Vector2 DiffDist = SecondPoint.m_Pos - FirstPoint.m_Pos;
            float DiffLef = SecondPoint.m_LeftWidth - FirstPoint.m_LeftWidth;
            float DiffRig = SecondPoint.m_RightWidth - FirstPoint.m_RightWidth;
            float DiffHeight = SecondPoint.m_Height - FirstPoint.m_Height;
            float DiffCeiling = SecondPoint.m_Ceiling - FirstPoint.m_Ceiling;

            Vector2 DiffDistUnpowered = DiffDist;

            DiffDist*=CurCar.NearestSplinePointT;
            DiffLef*=CurCar.NearestSplinePointT;
            DiffRig*=CurCar.NearestSplinePointT;
            DiffHeight*=CurCar.NearestSplinePointT;
            DiffCeiling*=CurCar.NearestSplinePointT;

            DiffDist+=FirstPoint.m_Pos;
            DiffLef+=FirstPoint.m_LeftWidth;
            DiffRig+=FirstPoint.m_RightWidth;
            DiffHeight+=FirstPoint.m_Height;
            DiffCeiling+=FirstPoint.m_Ceiling;
			
            CurCar.PerpDistanceFromSpline = (DiffDist - CarPos).magnitude;

            // update current height
            CurCar.CurrentHeight = DiffHeight;

            // update ceiling
            CurCar.CurrentCeiling = DiffCeiling;
			
            // Surface type = onroad unless proven otherwise.
            CurCar.SurfaceType = 0;
            
            // update distance from spline
            if(CurCar.PerpDistanceFromSpline>DiffLef) {
                CurCar.SurfaceType = 1;
            }
            
            // Both widths are compared with the unsigned distance, so the narrower side decides.
            // With left 5 and right 8, a car 6 units off on either side gets type 1.
            if(CurCar.PerpDistanceFromSpline>DiffRig) {
                CurCar.SurfaceType = 1;
            }
		
            Vector2 vectorFromSplineCenter = CarPos - DiffDist;
            vectorFromSplineCenter.Normalize();
            
            // This is the 2D cross product of the offset and the segment direction. For direction
            // (1,0), offset (0,-1) gives +1 and the distance stays positive; offset (0,1) gives -1
            // and the distance is negated.
            float dotProduct = vectorFromSplineCenter.x*DiffDistUnpowered.y - vectorFromSplineCenter.y*DiffDistUnpowered.x;
            
            if(dotProduct<0) {
                CurCar.PerpDistanceFromSpline=-CurCar.PerpDistanceFromSpline;
            }
        }
    }
    
    /// <summary>
    /// Returns the smallest left and right widths over the points from SplinePointIdx+1 onward
    /// until fDistance is used up. The do-while always checks at least one point. Example: with
    /// distance 10 and 7-unit spacing, the first point leaves 3 and the second leaves -4, so two
    /// points count. An invalid spline gives 20 on each side.
    /// </summary>
    private void GetTrackWidths(int SplineIdx, int SplinePointIdx, float SplinePointT, float fDistance, ref float fLeftWidth, ref float fRightWidth) {
        // find track width ahead of player..
        if(SplineIdx<0 || SplineIdx>=m_GameSplines.Count) {
            fLeftWidth = 20.0f;
            fRightWidth = 20.0f;
            return;
        }
		
        fLeftWidth = 100000.0f;
        fRightWidth = 100000.0f;
        TrackSpline Spline = m_GameSplines[SplineIdx];
        
        float RemDistance = fDistance;
        int PointScanIdx = SplinePointIdx+1;
        
        do {
            if(PointScanIdx>=Spline.m_Points.Count) {
                PointScanIdx = 0;
            }
                
                
            float fDistToNext = Spline.m_Points[PointScanIdx].m_DistanceToNextPoint;
            
            float fScanLeftWidth = Spline.m_Points[PointScanIdx].m_LeftWidth;
            float fScanRightWidth = Spline.m_Points[PointScanIdx].m_RightWidth;
            
            if(fScanLeftWidth<fLeftWidth) {
                fLeftWidth = fScanLeftWidth;
            }
            if(fScanRightWidth<fRightWidth) {
                fRightWidth = fScanRightWidth;
            }
            
            PointScanIdx+=1;
            RemDistance-=fDistToNext;
                    
		} while(RemDistance>0.0f);
    }
	
	/// <summary>
	/// Wraps the index onto the point count: 105 on a 100-point spline gives 5. A negative index
	/// stays negative because C# % keeps the sign of the left operand.
	/// </summary>
	public int ModulateSplinePointIdx(int SplineIdx, int SplinePointIdx) {
		if(SplineIdx<0 || SplineIdx>=m_GameSplines.Count) {
			return SplinePointIdx;
		}
		
		TrackSpline Spline = m_GameSplines[SplineIdx];
		return SplinePointIdx % Spline.m_Points.Count;		
	}
	
    /// <summary>
    /// Moves fDistance along the spline from segment SplinePointIdx at fraction SplinePointT:
    /// forward when the distance is non-negative, backward otherwise. It returns the 2D point
    /// offset by fPerpDistance along (-dy, dx) of the landing segment and writes the interpolated
    /// height to OutHeight. An invalid spline gives (0,0) and height 0.
    /// </summary>
    public Vector2 GetPointFromDistance(int SplineIdx, int SplinePointIdx, float SplinePointT, float fDistance, float fPerpDistance, ref float OutHeight) {
        OutHeight = 0.0f;
        if(SplineIdx<0 || SplineIdx>=m_GameSplines.Count) {
            return new Vector2(0, 0);
        }
		
        TrackSpline Spline = m_GameSplines[SplineIdx];
				
        if(fDistance>=0.0f) {
            float RemainingDistance = fDistance;
					
            // Forward example: segment length 10, T 0.2, distance 4. That leaves 8 in the segment,
            // CurrentTWithin = 0.8·(4/8) = 0.4, and the new fraction is 0.6.
            float DistToNextPoint = Spline.m_Points[SplinePointIdx].m_DistanceToNextPoint*(1.0f-SplinePointT);
            if(DistToNextPoint>RemainingDistance) {
							
                float CurrentTWithin = 1.0f-SplinePointT;
                CurrentTWithin *= RemainingDistance/DistToNextPoint;
							
                // next point
                Vector2 NextPointPos = Spline.m_Points[(SplinePointIdx+1) % Spline.m_Points.Count].m_Pos;
                NextPointPos -= Spline.m_Points[SplinePointIdx].m_Pos;

                OutHeight = Spline.m_Points[(SplinePointIdx+1) % Spline.m_Points.Count].m_Height;
                OutHeight = OutHeight - Spline.m_Points[SplinePointIdx].m_Height;

                Vector2 Perp = new Vector2(-NextPointPos.y, NextPointPos.x);

                NextPointPos *= (SplinePointT+CurrentTWithin);
                NextPointPos += Spline.m_Points[SplinePointIdx].m_Pos;
						
                OutHeight = OutHeight * (SplinePointT+CurrentTWithin);
                OutHeight = OutHeight + Spline.m_Points[SplinePointIdx].m_Height;

                Perp.Normalize();
                Perp*=fPerpDistance;
                NextPointPos+=Perp;
                
                return NextPointPos;
            }
            // Otherwise whole segments are consumed, wrapping to 0, until the remainder falls
            // inside one; the fraction there is remainder/length.
            RemainingDistance-=DistToNextPoint;
            int Idx = SplinePointIdx+1;
            while(true) {
                if(Idx>=Spline.m_Points.Count) {
                    Idx = 0;
                }
            
                if(RemainingDistance<Spline.m_Points[Idx].m_DistanceToNextPoint) {
                    float fInterpT = RemainingDistance/Spline.m_Points[Idx].m_DistanceToNextPoint;

                    // next point
                    Vector2 NextPointPos =  Spline.m_Points[(Idx+1) % Spline.m_Points.Count].m_Pos;
                    NextPointPos -=  Spline.m_Points[Idx].m_Pos;

                    OutHeight =  Spline.m_Points[(Idx+1) % Spline.m_Points.Count].m_Height;
                    OutHeight = OutHeight -  Spline.m_Points[Idx].m_Height;

                    Vector2 Perp = new Vector2(-NextPointPos.y, NextPointPos.x);

                    NextPointPos *= fInterpT;
                    NextPointPos +=  Spline.m_Points[Idx].m_Pos;

                    OutHeight = OutHeight * fInterpT;
                    OutHeight = OutHeight +  Spline.m_Points[Idx].m_Height;

                    Perp.Normalize();
                    Perp*=fPerpDistance;
                    NextPointPos+=Perp;

                    return NextPointPos;
                }
                RemainingDistance -=  Spline.m_Points[Idx].m_DistanceToNextPoint;
						
                Idx+=1;
            }
        }
        else {
            float RemainingDistance = -fDistance;
					
            // Backward case: the part of the segment behind the start is length·T. Example: length
            // 10, T 0.6, back 3 gives 6 behind, CurrentTWithin = 0.6·0.5 = 0.3, and the new
            // fraction is 0.3.
            float DistToNextPoint =  Spline.m_Points[SplinePointIdx].m_DistanceToNextPoint*SplinePointT;
            if(DistToNextPoint>RemainingDistance) {
                float CurrentTWithin = SplinePointT;
                CurrentTWithin *= RemainingDistance/DistToNextPoint;
							
                // next point
                Vector2 NextPointPos =  Spline.m_Points[(SplinePointIdx+1) % Spline.m_Points.Count].m_Pos;
                NextPointPos -=  Spline.m_Points[SplinePointIdx].m_Pos;

                OutHeight =  Spline.m_Points[(SplinePointIdx+1) % Spline.m_Points.Count].m_Height;
                OutHeight = OutHeight -  Spline.m_Points[SplinePointIdx].m_Height;

                Vector2 Perp = new Vector2(-NextPointPos.y, NextPointPos.x);

                NextPointPos *= (SplinePointT-CurrentTWithin);
                NextPointPos +=  Spline.m_Points[SplinePointIdx].m_Pos;

                OutHeight = OutHeight * (SplinePointT-CurrentTWithin);
                OutHeight = OutHeight +  Spline.m_Points[SplinePointIdx].m_Height;

                Perp.Normalize();
                Perp*=fPerpDistance;
                NextPointPos+=Perp;
                
                return NextPointPos;
            }
            RemainingDistance-=DistToNextPoint;
            // The walk starts at the previous segment and moves backward. The remainder is
            // measured from the segment's end, so the fraction is 1 − fInterpT. Example: length 8
            // and remainder 2 give fInterpT 0.25, placing the point at 0.75.
            int Idx = SplinePointIdx-1;
            if(Idx<0) {
                Idx =  Spline.m_Points.Count-1;
            }
            while(true) {
                if(Idx<0) {
                    Idx =  Spline.m_Points.Count-1;
                }
                    
                if(Idx>= Spline.m_Points.Count) {
                    Idx = 0;
                }
            
                int SegmentIdx = Idx;
                if(RemainingDistance<Spline.m_Points[Idx % Spline.m_Points.Count].m_DistanceToNextPoint) {
                    float fInterpT = RemainingDistance/Spline.m_Points[SegmentIdx].m_DistanceToNextPoint;

                    // next point
                    Vector2 NextPointPos = Spline.m_Points[(SegmentIdx+1) % Spline.m_Points.Count].m_Pos;
                    NextPointPos -= Spline.m_Points[SegmentIdx].m_Pos;

                    OutHeight = Spline.m_Points[(SegmentIdx+1) % Spline.m_Points.Count].m_Height;
                    OutHeight = OutHeight - Spline.m_Points[SegmentIdx].m_Height;

                    Vector2 Perp = new Vector2(-NextPointPos.y, NextPointPos.x);

                    NextPointPos *= (1.0f-fInterpT);
                    NextPointPos += Spline.m_Points[SegmentIdx].m_Pos;

                    OutHeight = OutHeight * (1.0f-fInterpT);
                    OutHeight = OutHeight + Spline.m_Points[SegmentIdx].m_Height;

                    Perp.Normalize();
                    Perp*=fPerpDistance;
                    NextPointPos+=Perp;

                    return NextPointPos;
                }
                RemainingDistance -= Spline.m_Points[Idx % Spline.m_Points.Count].m_DistanceToNextPoint;
                        
                Idx-=1;
            }
        }
    }
	
	/// <summary>
	/// Moves Current toward Target in floor(fDeltaTime·DeltaMult/0.2) full steps of 20%, then one
	/// partial step by the leftover. Example: dt 0.05 and mult 10 give 2.5, so from 0 toward 100
	/// the value goes 20, 36, then 36 + 64·0.1 = 42.4.
	/// </summary>
	public void DeltaTend(ref float Current, float Target, float DeltaMult, float fDeltaTime) {
        // different frame rates may cause cars to take different lines
        // so need to tend cars towards points using a fixed step size

        // what multiple of mul size do we have?
        float MulSize = 0.2f;
		float CurrentMul = fDeltaTime*DeltaMult;
		CurrentMul/=MulSize;
		int NumMulLoops = (int)CurrentMul;
		CurrentMul-=NumMulLoops;
		
		CurrentMul*=MulSize;
		for(int i=0;i<NumMulLoops;i++) {
			float Diff = Target - Current;
			Current += Diff*MulSize;
		}
		
		float RemDiff = Target - Current;
		Current+=RemDiff*CurrentMul;
	}
}
