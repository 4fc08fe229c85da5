// Stand-in for the iTween tweening library: MoveTo moves an object's world position to a point over
// the given seconds, a little each frame, then the tween removes itself. A new MoveTo on the same
// object replaces the running one.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 m_from;
    Vector3 m_to;
    float m_time;
    float m_elapsed;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        iTween tween = target.GetComponent<iTween>();
        if (tween == null)
        {
            tween = target.AddComponent<iTween>();
        }
        tween.m_from = target.transform.position;
        tween.m_to = position;
        tween.m_time = time;
        tween.m_elapsed = 0f;
    }

    void Update()
    {
        m_elapsed += Time.deltaTime;
        if (m_elapsed >= m_time)
        {
            transform.position = m_to;
            Destroy(this);
            return;
        }
        transform.position = Vector3.Lerp(m_from, m_to, m_elapsed / m_time);
    }
}
