/*
 * Steers a set of level objects with cohesion, separation and alignment, using a spatial grid so
 * each object only checks neighbours in nearby cells. The grid covers the XZ plane as square bins,
 * each a linked list held in m_Bins. Init empties every bin, assigns each object a bin and must
 * run before Update, which relies on m_BinIndex being set. Update then, per unpaused object,
 * gathers neighbours, combines the three steering vectors into a new velocity, clamps its speed,
 * turns toward it, moves, rebins the object if it changed cell, and clamps it to the level bounds.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////////////
// 
// Flocking Manager.
//
/////////////////////////////////////////////////////////////////////////////////////////

public class Flock
{
	/// <summary>
	/// Creates one empty list per bin up front so later code can index m_Bins directly; Init only
	/// clears these lists.
	/// </summary>
	public Flock()
	{
		for (int i = 0; i < sNumBins; ++i)
		{
			m_Bins.Add(new LinkedList<LevelObject>());    
		}
	}

	static float			sCohesionProximity	= 9.0f;
	static float			sProximity			= 2.0f;
	static float			sCohesion_Weight	= 0.01f;
	static float			sSeparation_Weight	= 0.1f;
	static float			sMaxSpeed			= 0.03f;
	static Vector3			sMinBound			= new Vector3(-25, -3, -25);
	static Vector3			sMaxBound			= new Vector3(25, 13, 25);
	/// <summary>
	/// Shared scratch list used by CalcNewVel; it is static, so every Flock instance writes to the
	/// same list.
	/// </summary>
	static List<Vector3>	sVelocityChanges	= new List<Vector3>();
	static int				sBinSize			= 4;					// Dimensions of each bin in meters.
	static int				sBinRange			= 100;					// Dimensions of the whole level in meters.
	static int				sHalfBinRange		= sBinRange / 2;
	static int				sNumBinsPerRow		= sBinRange / sBinSize;	// The number of bins in a row or column.
	/// <summary>
	/// With the values above there are 100 / 4 = 25 bins per row and 625 bins in all.
	/// </summary>
	static int				sNumBins			= sNumBinsPerRow * sNumBinsPerRow;

	/// <summary>
	/// Shifts the position by half the range so -50..50 maps to 0..100, then divides by the bin
	/// size and clamps to the grid. Example: x = 3.5, z = -10 gives X = 53 / 4 = 13 and Z = 40 / 4
	/// = 10, so the index is 13 + 10 * 25 = 263.
	/// </summary>
	public int GetBinIndex(Vector3 Position)
	{
		int X = (int)(Position.x + sHalfBinRange);
		int Z = (int)(Position.z + sHalfBinRange);
		X /= sBinSize;
		Z /= sBinSize;

		if (X < 0)
		{
			X = 0;
		}
		if (Z < 0)
		{
			Z = 0;
		}
		if (X >= sNumBinsPerRow)
		{
			X = sNumBinsPerRow - 1;
		}
		if (Z >= sNumBinsPerRow)
		{
			Z = sNumBinsPerRow - 1;
		}
		return X + Z * sNumBinsPerRow;
	}

	/// <summary>
	/// Collects every object in the 5 by 5 block of bins centred on the object's stored bin,
	/// including the object itself, which the steering functions skip.
	/// </summary>
	public void GetNearbyObjects(LevelObject CurObject, ref List<LevelObject> NearbyObjects)
	{
		NearbyObjects.Clear();

		int RowIndex = CurObject.m_BinIndex / sNumBinsPerRow;
		int ColIndex = CurObject.m_BinIndex % sNumBinsPerRow;
		for (int iRow = RowIndex - 2; iRow < RowIndex + 3; ++iRow)
		{
			for (int iCol = ColIndex - 2; iCol < ColIndex + 3; ++iCol)
			{
				int BinIndex = iCol + iRow * sNumBinsPerRow;

				foreach (LevelObject Obj in m_Bins[BinIndex])
				{
					NearbyObjects.Add(Obj);
				}
			}
		}
	}

	public  void	Init(List<LevelObject> Objects)
	{
		// Initializes all the bins.
		for (int i = 0; i < sNumBins; ++i)
		{
			m_Bins[i].Clear();
		}

		// Bins the given objects.
		int NumObjs = Objects.Count;
		for (int i = 0; i < NumObjs; ++i)
		{
			LevelObject Obj = Objects[i];
			Obj.m_BinIndex = GetBinIndex(Obj.m_Position);
			m_Bins[Obj.m_BinIndex].AddLast(Obj);
		}
	}

	/// <summary>
	/// Velocity and rotation are updated in place, so objects later in the list see the new values
	/// of those already processed this call.
	/// </summary>
	public  void	Update(List<LevelObject> Objects)
	{
		int NumObjs = Objects.Count;

		List<LevelObject> NearbyObjects = new List<LevelObject>();

		for (int i = 0; i < NumObjs; ++i)
		{
			LevelObject Obj = Objects[i];

			if (Obj.m_bPaused)
			{
				// Do nothing, and continue to next in list.
				continue;
			}

			GetNearbyObjects(Obj, ref NearbyObjects);

			// Cohesion, Separation, Alignment
			Obj.m_LinearVelocity = CalcNewVel(Obj, NearbyObjects);
			if (Obj.m_LinearVelocity.magnitude > sMaxSpeed)
			{
				Obj.m_LinearVelocity *= sMaxSpeed / Obj.m_LinearVelocity.magnitude;
			}
			// A zero velocity would have no direction to normalise, so it is replaced with a small
			// step along x.
			if (Obj.m_LinearVelocity.magnitude <= 0)
			{
				Obj.m_LinearVelocity = new Vector3(0.01f, 0, 0);
			}


			// Calculates the new rotation based on velocity.
			Vector3 Dir = Obj.m_LinearVelocity.normalized;
			Quaternion GoalRotation = Quaternion.LookRotation(Dir);
			// Turns only about 1.2% of the way toward the heading each call (0.7 / 60), so the
			// heading lags behind the velocity.
			Obj.m_Rotation = Quaternion.Slerp(Obj.m_Rotation, GoalRotation, (0.7f) / 60.0f);


			// Position
			Vector3 NewPosition = Obj.m_Rotation * Vector3.forward;
			// Movement follows the current rotation rather than the velocity direction, at the
			// clamped speed.
			NewPosition *= Obj.m_LinearVelocity.magnitude;
			Obj.m_Position += NewPosition;

			// Calculates the new bin index.
			int NewBinIndex = GetBinIndex(Obj.m_Position);
			// Rebinning happens before the bounds clamp, so the bin index reflects the unclamped
			// position.
			if (NewBinIndex != Obj.m_BinIndex)
			{
				// Object moved to a new bin, so move it.
				m_Bins[Obj.m_BinIndex].Remove(Obj);
				Obj.m_BinIndex = NewBinIndex;
				m_Bins[NewBinIndex].AddLast(Obj);
			}

			KeepWithinBounds(Obj);
		}
	}

	private	Vector3	CalcNewVel(LevelObject CurObject, List<LevelObject> Objects)
	{
		sVelocityChanges.Clear();
		// While the spooked timer is positive, cohesion is negated and pushes away from the group.
		if (CurObject.m_SpookedTimer <= 0)
		{
			sVelocityChanges.Add(GetCohesion(CurObject, Objects));
		}
		else
		{
			sVelocityChanges.Add(-GetCohesion(CurObject, Objects));
		}
		sVelocityChanges.Add(GetSeparation(CurObject, Objects));
		sVelocityChanges.Add(GetAlignment(CurObject, Objects));

		Vector3 NewVelocity = new Vector3(0, 0, 0);
		NewVelocity += CurObject.m_LinearVelocity;
		for (int i = 0; i < sVelocityChanges.Count; ++i)
		{
			NewVelocity += sVelocityChanges[i];
		}
		return NewVelocity;
	}

	/// <summary>
	/// Averages the positions of up to six same-type neighbours within 9 units and steers 1% of the
	/// way from the object toward that centre.
	/// </summary>
	private	Vector3	GetCohesion(LevelObject CurObject, List<LevelObject> Objects)
	{
		Vector3 Res = new Vector3(0, 0, 0);
		int Count = 0;

		int NumObjs = Objects.Count;
		for (int i = 0; i < NumObjs; ++i)
		{
			LevelObject Obj = Objects[i];

			if (Count > 5)
			{
				break;
			}

			if (Obj == CurObject)
			{
				continue;
			}
			if (Obj.m_Type != CurObject.m_Type)
			{
				continue;
			}

			Vector3 Diff = CurObject.m_Position - Obj.m_Position;
			// Skips neighbours lying well behind the current heading (angle past about 102
			// degrees).
			float Dot = Vector3.Dot(-Diff.normalized, CurObject.m_LinearVelocity.normalized);
			if (Dot < -0.2f)
			{
				continue;
			}

			if (Diff.magnitude < sCohesionProximity)
			{
				Res += Obj.m_Position;
				++Count;
			}
		}
		if (Count > 0)
		{
			Res /= Count;
			Res -= CurObject.m_Position;
			Res *= sCohesion_Weight;
		}
		return Res;
	}

	/// <summary>
	/// Pushes away from every nearby object of any type by how far it intrudes. Example: with
	/// radius 1 at distance 1, the overlap is 2 + 1 - 1 = 2, so the object is pushed 2 units away,
	/// then averaged and scaled by 0.1.
	/// </summary>
	private	Vector3	GetSeparation(LevelObject CurObject, List<LevelObject> Objects)
	{
		Vector3 Res = new Vector3(0, 0, 0);
		int Count = 0;

		int NumObjs = Objects.Count;
		for (int i = 0; i < NumObjs; ++i)
		{
			LevelObject Obj = Objects[i];

			if (Obj == CurObject)
			{
				continue;
			}

			Vector3 Diff = Obj.m_Position - CurObject.m_Position;
			float DistSQ = Diff.magnitude;
			if (DistSQ < sProximity + Obj.m_Radius)
			{
				Diff.Normalize();
				Diff *= (sProximity + Obj.m_Radius - DistSQ);
				Res -= Diff;
				++Count;
			}
		}
		if (Count > 0)
		{
			Res /= Count;
			Res *= sSeparation_Weight;
		}
		return Res;
	}

	/// <summary>
	/// Averages the velocities of same-type neighbours within 20 units; that average, divided by 8,
	/// is added on top of the object's own velocity.
	/// </summary>
	private	Vector3	GetAlignment(LevelObject CurObject, List<LevelObject> Objects)
	{
		Vector3 Res = new Vector3(0, 0, 0);
		int Count = 0;

		int NumObjs = Objects.Count;
		for (int i = 0; i < NumObjs; ++i)
		{
			LevelObject Obj = Objects[i];

			if (Obj == CurObject)
			{
				continue;
			}
			if (Obj.m_Type != CurObject.m_Type)
			{
				continue;
			}

			Vector3 Diff = CurObject.m_Position - Obj.m_Position;
			if (Diff.magnitude < 20.0f)
			{
				Res += Obj.m_LinearVelocity;
				++Count;
			}
		}
		if (Count > 0)
		{
			Res /= Count;
			Res /= 8;
		}
		return Res;
	}

	/// <summary>
	/// Clamps each axis to the bounds and points that velocity component back inward, leaving the
	/// other components unchanged.
	/// </summary>
	private void	KeepWithinBounds(LevelObject CurObject)
	{
		if (CurObject.m_Position.x > sMaxBound.x)
		{
			CurObject.m_Position.x = sMaxBound.x;
			CurObject.m_LinearVelocity.x = -Mathf.Abs(CurObject.m_LinearVelocity.x);
		}
		else if (CurObject.m_Position.x < sMinBound.x)
		{
			CurObject.m_Position.x = sMinBound.x;
			CurObject.m_LinearVelocity.x = Mathf.Abs(CurObject.m_LinearVelocity.x);
		}

		if (CurObject.m_Position.y > sMaxBound.y)
		{
			CurObject.m_Position.y = sMaxBound.y;
			CurObject.m_LinearVelocity.y = -Mathf.Abs(CurObject.m_LinearVelocity.y);
		}
		else if (CurObject.m_Position.y < sMinBound.y)
		{
			CurObject.m_Position.y = sMinBound.y;
			CurObject.m_LinearVelocity.y = Mathf.Abs(CurObject.m_LinearVelocity.y);
		}

		if (CurObject.m_Position.z > sMaxBound.z)
		{
			CurObject.m_Position.z = sMaxBound.z;
			CurObject.m_LinearVelocity.z = -Mathf.Abs(CurObject.m_LinearVelocity.z);
		}
		else if (CurObject.m_Position.z < sMinBound.z)
		{
			CurObject.m_Position.z = sMinBound.z;
			CurObject.m_LinearVelocity.z = Mathf.Abs(CurObject.m_LinearVelocity.z);
		}
	}


	private	List<LinkedList<LevelObject>>	m_Bins = new List<LinkedList<LevelObject>>();
};
