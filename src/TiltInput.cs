/*
 * Keeps the first instance as a singleton that survives scene loads, and exposes the device
 * accelerometer reading.
 */
using UnityEngine;

public class TiltInput : MonoBehaviour {
	
	public static TiltInput instance;
	
	void Awake()
	{
		if( instance == null )
		{
			instance = this;
			DontDestroyOnLoad( gameObject );
		}
	}
	
	public Vector3 acceleration
	{
		get { return Input.acceleration; }
	}
}
