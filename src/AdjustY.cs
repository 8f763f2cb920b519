using UnityEngine;

public class AdjustY : MonoBehaviour 
{
	public float Y_for_iOS;
	public float Y_for_Android;

	// Use this for initialization
    void Start()
    {
#if UNITY_IOS || UNITY_IPHONE
        transform.localPosition = new Vector3(transform.localPosition.x, Y_for_iOS, transform.localPosition.z);

#elif UNITY_ANDROID
       	transform.localPosition = new Vector3(transform.localPosition.x, Y_for_Android, transform.localPosition.z);
#endif
    }
}
