/*
 * At startup, finds the object named pfbGUICamera and, if it exists, adds an FPSCounter to it and
 * passes it m_txtFPS.
 */
using UnityEngine;

public class FPSCounterSetup : MonoBehaviour
{
    public SpriteText m_txtFPS;

    void Start()
    {
        // attach our FPS script to pfbGUICamera
        GameObject pfbGUICamera = GameObject.Find("pfbGUICamera");
        if( pfbGUICamera != null )
        {
            FPSCounter fpsCounter = pfbGUICamera.AddComponent< FPSCounter >();
            fpsCounter.SetText( m_txtFPS );
        }
    }
}
