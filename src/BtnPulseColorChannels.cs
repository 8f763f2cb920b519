/*
 * Each frame, while a button is assigned, tints it a gray that swings between 0.71 and 0.99 on all
 * three color channels.
 */
using UnityEngine;

public class BtnPulseColorChannels : MonoBehaviour
{
	public UIButton button;
	private float pulse;
	
	private void Update()
	{
		if(null != button)
		{
			pulse += Time.deltaTime * 6.5f;
			float channel = 0.85f + (Mathf.Sin(pulse) * 0.14f);
			button.SetColor(new Color(channel, channel, channel, 1f));
		}
	}
}
