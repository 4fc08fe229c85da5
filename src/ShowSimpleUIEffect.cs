using UnityEngine;

/// <summary>
/// A show/hide effect made of tweens: it shows (after Delay) whenever it is enabled or ShowEffect is
/// called, and HideEffect plays the tweens back and then runs the callback.
/// </summary>
public class ShowSimpleUIEffect : MonoBehaviour
{
    public float Delay = 0f;
    public UITweener[] m_tweens;

    private UIWindow.WindowEffectFinished m_onHidden;
    private float m_hideEndTime;

    void Awake()
    {
        CreateEffect();
    }

    void OnEnable()
    {
        ShowEffect();
    }

    /// <summary>
    /// With no tweens set in the view, the tweens on this object are used.
    /// </summary>
    public void CreateEffect()
    {
        if (m_tweens == null || m_tweens.Length == 0)
        {
            m_tweens = GetComponents<UITweener>();
        }
    }

    public void ShowEffect()
    {
        CreateEffect();
        m_onHidden = null;
        foreach (UITweener tw in m_tweens)
        {
            tw.delay = Delay;
            tw.PlayForward();
            tw.ResetToBeginning();
        }
    }

    public void HideEffect()
    {
        HideEffect(null);
    }

    /// <summary>
    /// The callback runs when the longest tween is back at its start, or at once when the effect
    /// is disabled or inactive (its Update would not run).
    /// </summary>
    public void HideEffect(UIWindow.WindowEffectFinished onHidden)
    {
        CreateEffect();
        float longest = 0f;
        foreach (UITweener tw in m_tweens)
        {
            tw.delay = 0f;
            tw.PlayReverse();
            longest = Mathf.Max(longest, tw.duration);
        }
        m_onHidden = onHidden;
        m_hideEndTime = Time.realtimeSinceStartup + longest;
        if (longest <= 0f || !enabled || !gameObject.activeInHierarchy)
        {
            FinishHide();
        }
    }

    void Update()
    {
        if (m_onHidden != null && Time.realtimeSinceStartup >= m_hideEndTime)
        {
            FinishHide();
        }
    }

    void FinishHide()
    {
        UIWindow.WindowEffectFinished callback = m_onHidden;
        m_onHidden = null;
        if (callback != null)
        {
            callback();
        }
    }
}
