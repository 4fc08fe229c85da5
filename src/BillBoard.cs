/*
 * Each LateUpdate, turns this object, and every transform in m_trans, toward the camera named
 * Camera3D. The turn happens only around the parent's local X axis, because the view direction's x
 * is zeroed.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour {

    private UnityEngine.Camera m_camera;

    private Transform m_tran;

    public Transform[] m_trans;

    void Awake()
    {
        // The camera is looked up once. If none matches, LateUpdate exits early every frame.
        foreach (Camera v in Camera.allCameras)
        {
            if (v.gameObject.name == "Camera3D")
            {
                m_camera = v;
                break;
            }
        }
        m_tran = transform;
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    void LateUpdate()
    {
        
        Vector3 dir = new Vector3(0,0,1);
        
        if (m_camera == null) return;
        dir = m_camera.gameObject.transform.TransformDirection(dir);
        // Converts the camera's forward direction into the parent's local space, so this object
        // needs a parent.
        dir = m_tran.parent.InverseTransformDirection(dir);
        dir.x = 0; 
       
        dir = -dir;
        Vector3 target = new Vector3(0, 0, -1); 
        // The rotation maps local -Z onto the reversed view direction, so the object's back faces
        // the viewer.
        Quaternion q = Quaternion.FromToRotation(target, dir);    
        m_tran.localRotation = q; 
        for (int i = 0; i < m_trans.Length; i++)
        {
            // Each extra transform gets the same local rotation, not a rotation worked out for its
            // own parent.
            m_trans[i].localRotation = q;
        }
    }
    
}
