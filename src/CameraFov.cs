/*
 * Sets the highlight camera's field of view from the width/height ratio (52 above 0.59, else 55;
 * 1080x1920 gives 0.5625, so 55) and copies it to this camera.
 */
using UnityEngine;

public class CameraFov : MonoBehaviour {

    public Camera m_highLight;
    void Awake()
    {
        float ratio = (float)Screen.width / (float)Screen.height;
        if (ratio > 0.590f)
        {
            m_highLight.fieldOfView = 52f;            
        }
        else
        {
            m_highLight.fieldOfView = 55f;
        }

        camera.fieldOfView = m_highLight.fieldOfView;
    }
}
