using System;
using UnityEngine;

/// <summary>
/// Modal wait window with a text and an optional cancel button. It ends by EndWait, by cancel, or
/// after its seconds run out (a negative time waits without limit).
/// </summary>
public class UIWait : UIWindow
{
    public bool m_isShow
    {
        get { return Visible; }
    }

    UILabel m_label;
    GameObject m_cancelBtn;
    float m_timeLeft;
    Action m_onEnd;
    Action<KiiState> m_onEndWithParam;
    Action m_onTimeout;
    Action m_onCancel;

    public override void OnCreate()
    {
        base.OnCreate();
        m_label = GetChildComponent<UILabel>("MessageLabel");
        m_cancelBtn = GetChildComponent<Transform>("CancelBtn").gameObject;
        AddChildComponentMouseClick("CancelBtn", OnCancelClicked);
    }

    public void StartWait(int time, string text, Action onEnd, Action onTimeout)
    {
        m_onEnd = onEnd;
        m_onEndWithParam = null;
        Begin(time, text, onTimeout);
    }

    /// <summary>
    /// The handler gets the state given to EndWait(KiiState), or TimeOut when the time runs out.
    /// </summary>
    public void StartWaitWithParam(float time, string text, Action<KiiState> onEnd, Action onTimeout)
    {
        m_onEnd = null;
        m_onEndWithParam = onEnd;
        Begin(time, text, onTimeout);
    }

    void Begin(float time, string text, Action onTimeout)
    {
        m_onTimeout = onTimeout;
        m_timeLeft = time;
        m_label.text = text;
        // setCancel comes before StartWait, so the cancel callback is kept here.
        m_cancelBtn.SetActive(m_onCancel != null);
        ShowWindow();
    }

    /// <summary>
    /// The cancel callback lasts until the wait ends.
    /// </summary>
    public void setCancel(Action onCancel)
    {
        m_onCancel = onCancel;
    }

    public void EndWait()
    {
        Action onEnd = m_onEnd;
        Clear();
        if (m_isShow)
            HideWindow();
        if (onEnd != null)
            onEnd();
    }

    /// <summary>
    /// Used as the Action&lt;KiiState&gt; of a cloud request; a late answer after the end is dropped.
    /// </summary>
    public void EndWait(KiiState state)
    {
        Action<KiiState> onEnd = m_onEndWithParam;
        if (!m_isShow)
            return;
        EndWait();
        if (onEnd != null)
            onEnd(state);
    }

    void Clear()
    {
        m_onEnd = null;
        m_onEndWithParam = null;
        m_onTimeout = null;
        m_onCancel = null;
    }

    void OnCancelClicked()
    {
        Action onCancel = m_onCancel;
        EndWait();
        if (onCancel != null)
            onCancel();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_isShow || m_timeLeft < 0)
            return;
        // Unscaled, so the wait also runs out while the game is paused.
        m_timeLeft -= Time.unscaledDeltaTime;
        if (m_timeLeft <= 0)
        {
            Action onTimeout = m_onTimeout;
            Action<KiiState> onEndWithParam = m_onEndWithParam;
            Clear();
            HideWindow();
            if (onTimeout != null)
                onTimeout();
            if (onEndWithParam != null)
                onEndWithParam(KiiState.TimeOut);
        }
    }
}
