using UnityEngine;

public class AudioDestroyWhenComplete : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Also destroys the object if the sound never started or was stopped.
		if(!audio.isPlaying){
			Destroy(gameObject);
		}
	}
}
