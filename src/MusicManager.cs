/*
 * Plays one looping track from m_Tracks through a single AudioSource, applying the saved VolMusic
 * preference when it exists; Awake publishes the most recently awakened instance as the static
 * instance.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public AudioClip[] m_Tracks;
	public AudioSource m_AudioPlayback;

	public static MusicManager instance;

	void Awake()
	{
		instance = this;
		m_AudioPlayback.loop = true;
	}

	public void UpdateVolume()
	{
		if(PlayerPrefs.HasKey ("VolMusic"))
		{
			float vol = PlayerPrefs.GetFloat("VolMusic");
			m_AudioPlayback.audio.volume = vol;
		}
	}
	
	public void PlayMusic(int Track)
	{
		Debug.Log(m_Tracks);
		// Out-of-range track numbers are clamped; 7 with three tracks plays index 2.
		if(Track < 0)
		{
			Track = 0;
		}
		
		if(Track >= m_Tracks.Length)
		{
			Track = m_Tracks.Length - 1;
		}

		AudioClip NewClip = m_Tracks[Track];

		if(PlayerPrefs.HasKey ("VolMusic"))
		{
			float vol = PlayerPrefs.GetFloat("VolMusic");
			m_AudioPlayback.audio.volume = vol;
		}

		m_AudioPlayback.audio.clip = NewClip;
		m_AudioPlayback.audio.Play();
	}
	
	public void StopMusic()
	{
		m_AudioPlayback.Stop();
	}
}
