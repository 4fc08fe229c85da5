// Stand-in for NGUI (UI toolkit): a small working replacement of its tweens. A tween advances in
// Update while enabled and fires onFinished when it reaches its end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// Only Once is offered here, where NGUI's tweens can also loop or ping-pong.
    /// </summary>
    public enum Style { Once }

    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float m_factor;
    float m_direction = 1f;
    float m_delayLeft;
    bool m_started;

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_started)
        {
            m_started = true;
            m_delayLeft = delay;
        }
        if (m_delayLeft > 0f)
        {
            m_delayLeft -= delta;
            if (m_delayLeft > 0f)
                return;
            delta = -m_delayLeft;
            m_delayLeft = 0f;
        }

        m_factor += (duration > 0f ? delta / duration : 1f) * m_direction;
        if (m_direction > 0f ? m_factor >= 1f : m_factor <= 0f)
        {
            m_factor = Mathf.Clamp01(m_factor);
            Sample(m_factor, true);
            enabled = false;
            m_started = false;
            // NGUI also sets the static UITweener.current to this tween while these callbacks run;
            // this stub has no such field.
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(m_factor, false);
    }

    void Sample(float factor, bool isFinished)
    {
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward = true)
    {
        m_direction = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    // Back to the end it plays from, with the delay to wait again.
    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_direction > 0f ? 0f : 1f;
        Sample(m_factor, false);
    }

    public void AddOnFinished(EventDelegate.Callback call)
    {
        EventDelegate.Add(onFinished, call);
    }
}

// Tweens the alpha of the widget on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float m_value = 1f;

    public float value
    {
        get { return m_value; }
        set
        {
            m_value = value;
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
                widget.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}

// Tweens the color of the widget on its object.
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = Color.Lerp(from, to, factor);
    }
}

// Tweens the local position.
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

// Tweens the local scale.
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
