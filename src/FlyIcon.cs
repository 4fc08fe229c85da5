using UnityEngine;

/// <summary>
/// An icon that flies to m_target (its TweenPosition ends there), or with m_fromTarget from m_target
/// to where the tween ends. All its tweens run for m_flyTime, then m_finishCallback runs.
/// </summary>
public class FlyIcon : MonoBehaviour
{
    public Transform m_target;
    public float m_flyTime = 1f;
    public UITweener[] m_tweens;
    public bool m_fromTarget = false;
    public bool m_deactiveWhenFinish = false;
    public UIWindow.WindowEffectFinished m_finishCallback;

    private float m_endTime = -1f;

    void Awake()
    {
        m_tweens = GetComponents<UITweener>();
    }

    /// <summary>
    /// The end of the flight that is not the target is the tween's own value, which callers may set first.
    /// </summary>
    public void startFly()
    {
        gameObject.SetActive(true);
        foreach (UITweener tw in m_tweens)
        {
            if (m_target != null && tw is TweenPosition)
            {
                Vector3 pos = transform.parent.InverseTransformPoint(m_target.position);
                if (m_fromTarget)
                {
                    (tw as TweenPosition).from = pos;
                }
                else
                {
                    (tw as TweenPosition).to = pos;
                }
            }
            tw.duration = m_flyTime;
            tw.delay = 0f;
            tw.PlayForward();
            tw.ResetToBeginning();
        }
        m_endTime = Time.realtimeSinceStartup + m_flyTime;
    }

    void Update()
    {
        if (m_endTime >= 0f && Time.realtimeSinceStartup >= m_endTime)
        {
            m_endTime = -1f;
            if (m_finishCallback != null)
            {
                m_finishCallback();
            }
            if (m_deactiveWhenFinish)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
