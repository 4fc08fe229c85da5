using System;
using UnityEngine;

/// <summary>
/// Map popup with a text, OK and an optional Cancel. The text may be a localization key or a
/// ready text (a missing key comes back as itself). A button hides the popup, then runs its
/// function.
/// </summary>
public class UIPopup : SceneSingleton<UIPopup>
{
    public GameObject m_anchor;
    public UILabel m_text;
    public UIButton m_okBtn;
    public UIButton m_cancelBtn;

    Action m_okFunc;
    Action m_cancelFunc;

    protected override void Awake()
    {
        base.Awake();
        m_anchor.SetActive(false);
        EventDelegate.Set(m_okBtn.onClick, () => { hide(m_okFunc); });
        EventDelegate.Set(m_cancelBtn.onClick, () => { hide(m_cancelFunc); });
    }

    public void show(string text, bool showCancel, Action okFunc, Action cancelFunc = null)
    {
        m_text.text = Localization.Get(text);
        m_cancelBtn.gameObject.SetActive(showCancel);
        m_okFunc = okFunc;
        m_cancelFunc = cancelFunc;
        m_anchor.SetActive(true);
    }

    void hide(Action func)
    {
        m_anchor.SetActive(false);
        m_okFunc = null;
        m_cancelFunc = null;
        if (func != null)
            func();
    }
}
