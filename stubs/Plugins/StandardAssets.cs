// Stand-ins for the standard-asset and asset-store scripts the game uses: SmoothFollow (with the
// game's additions rotationOffset and UpdateCamPos), CameraPathBezier (a path through its
// control points) and AnimatedTextureUV (with bPaused). Each does its plain job.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A camera that follows its target from behind at a distance and height.</summary>
public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	public float distance = 10f, height = 5f, heightDamping = 2f, rotationDamping = 3f;
	/// <summary>Degrees added to the target's heading to view it from another side.</summary>
	public float rotationOffset;

	void LateUpdate() { UpdateCamPos( false ); }

	/// <summary>Moves the camera behind the target; immediate skips the damping.</summary>
	public void UpdateCamPos( bool immediate )
	{
		if( !target ) return;
		float wantedAngle = target.eulerAngles.y + rotationOffset, wantedHeight = target.position.y + height;
		float angle = transform.eulerAngles.y, y = transform.position.y;
		if( immediate ) { angle = wantedAngle; y = wantedHeight; }
		else
		{
			angle = Mathf.LerpAngle( angle, wantedAngle, rotationDamping * Time.deltaTime );
			y = Mathf.Lerp( y, wantedHeight, heightDamping * Time.deltaTime );
		}
		Vector3 pos = target.position - Quaternion.Euler( 0, angle, 0 ) * Vector3.forward * distance;
		pos.y = y;
		transform.position = pos;
		transform.LookAt( target );
	}
}

/// <summary>A closed path through its control points (a Catmull-Rom curve), by normalised position.</summary>
public class CameraPathBezier : MonoBehaviour
{
	public List<Transform> controlPoints = new List<Transform>();

	/// <summary>The curve parameter for a normalised distance along the path (equal steps).</summary>
	public float GetNormalisedT( float t ) { return Mathf.Clamp01( t ); }

	public Vector3 GetPathPosition( float t )
	{
		int n = controlPoints.Count;
		if( n == 0 ) return transform.position;
		float f = Mathf.Repeat( t, 1f ) * n;
		int i = Mathf.FloorToInt( f ) % n;
		float u = f - Mathf.Floor( f );
		Vector3 p0 = controlPoints[ ( i + n - 1 ) % n ].position, p1 = controlPoints[ i ].position;
		Vector3 p2 = controlPoints[ ( i + 1 ) % n ].position, p3 = controlPoints[ ( i + 2 ) % n ].position;
		return 0.5f * ( 2f * p1 + ( p2 - p0 ) * u + ( 2f * p0 - 5f * p1 + 4f * p2 - p3 ) * u * u + ( 3f * p1 - p0 - 3f * p2 + p3 ) * u * u * u );
	}
}

/// <summary>Steps a sprite-sheet texture through its frames unless paused.</summary>
public class AnimatedTextureUV : MonoBehaviour
{
	public int uvAnimationTileX = 1, uvAnimationTileY = 1;
	public float framesPerSecond = 10f;
	public bool bPaused;
	public int Frame;
	float time;

	void Update()
	{
		if( bPaused ) return;
		time += Time.deltaTime;
		Frame = (int)( time * framesPerSecond ) % Mathf.Max( 1, uvAnimationTileX * uvAnimationTileY );
		if( renderer != null ) renderer.material.SetTextureOffset( "_MainTex", new Vector2( (float)( Frame % uvAnimationTileX ) / uvAnimationTileX, (float)( Frame / uvAnimationTileX ) / uvAnimationTileY ) );
	}
}
