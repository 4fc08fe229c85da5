using UnityEngine;

/// <summary>
/// Keeps this object at its target's position.
/// </summary>
public class SyncPos : MonoBehaviour
{
    public Transform m_target;

    void LateUpdate()
    {
        if (m_target != null)
        {
            transform.position = m_target.position;
        }
    }
}
