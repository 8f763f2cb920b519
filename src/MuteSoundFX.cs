/*
 * Sets this object's audio volume to 0 when SoundOn is negative, otherwise 1.
 */
using UnityEngine;

public class MuteSoundFX : MonoBehaviour
{
	void Start()
	{
		ResetVolume ();	
	}

	public void ResetVolume()
	{
		// A missing key reads as 0, which gives full volume.
		if (PlayerPrefs.GetInt ("SoundOn") < 0)
		{
			audio.volume = 0.0f;
		}
		else
		{
			audio.volume = 1.0f;
		}
	}
}
