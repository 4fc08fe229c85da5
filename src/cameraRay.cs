/*
 * Turns left-mouse input into map drag and tap calls. A press starts a drag unless a ray from any
 * of m_rayTestCamera hits a collider; holding continues the drag, and release reports a tap.
 */
using UnityEngine;

public class CameraRay : MonoBehaviour {

    public CameraAttach m_attach;
    public Camera[] m_rayTestCamera;
    private GameObject m_touchObj;
    private Camera m_camera;

    private bool m_isPress = false;
    void Awake()
    {
        m_camera = camera;
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {

            RaycastHit hit;
            // Null cameras are skipped, and the first hit on any camera ignores the press
            // entirely.
            for (int v = 0; v < m_rayTestCamera.Length;v++ )
            {
                if (m_rayTestCamera[v] == null) continue;
                Ray ray = m_rayTestCamera[v].ScreenPointToRay(Input.mousePosition);
                // With no hit, the RaycastHit keeps its default value, whose collider is null.
                Physics.Raycast(ray, out hit);
                if (hit.collider != null)
                { 
                    return;
                }
            }
            m_isPress = true;
            MapController.Instance.Map.OnDragStart();
        }
        else if (Input.GetKey(KeyCode.Mouse0) &&  m_isPress)
        {
            MapController.Instance.Map.OnDrag();
        }
        else if (Input.GetKeyUp(KeyCode.Mouse0) && m_isPress)
        {
            m_isPress = false;
            // Every release after a drag start calls OnTap, however far the pointer moved.
            MapController.Instance.Map.OnTap();
        }
	}
}
