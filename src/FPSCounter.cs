using UnityEngine;

/// <summary>
/// Counts the frames drawn and writes the rate to its text twice a second.
/// </summary>
public class FPSCounter : MonoBehaviour
{
	private const float UpdateInterval = 0.5f;
	private SpriteText txtFPS;
	private int frames;
	private float elapsed;

	public void SetText( SpriteText text )
	{
		txtFPS = text;
	}

	void Update()
	{
		frames++;
		elapsed += Time.unscaledDeltaTime;
		if( elapsed >= UpdateInterval )
		{
			if( txtFPS != null )
			{
				txtFPS.Text = Mathf.RoundToInt( frames / elapsed ).ToString() + " FPS";
			}
			frames = 0;
			elapsed = 0.0f;
		}
	}
}
