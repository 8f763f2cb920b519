using UnityEngine;

// this script scrolls the offset of a named texture
// on one of the renderer's materials

public class ScrollingUVs : MonoBehaviour {
  public int materialIndex = 0;
  public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
  public string textureName = "_MainTex";

  Vector2 uvOffset = Vector2.zero;

  void LateUpdate() 
  {
    // Offset accumulates unbounded; it advances even while the renderer is hidden so the scroll
    // does not stall.
    uvOffset += ( uvAnimationRate * Time.deltaTime );
    if( renderer.enabled )
    {
      // Accessing materials gives per-renderer material instances; materialIndex must be in range.
      renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
	}
  }
}
