using UnityEngine;

/// <summary>
/// The cloud account was last bound to another device. OK takes it over on this device through the
/// server (a forced login); Cancel just closes.
/// </summary>
public class UIFacebookBind : SceneSingleton<UIFacebookBind>
{
    public GameObject m_anchor;
    public UIButton m_okBtn;
    public UIButton m_cancelBtn;

    protected override void Awake()
    {
        base.Awake();
        m_anchor.SetActive(false);
        EventDelegate.Set(m_okBtn.onClick, () => {
            m_anchor.SetActive(false);
            LoginManager.Instance.forceLogin(null);
        });
        EventDelegate.Set(m_cancelBtn.onClick, () => { m_anchor.SetActive(false); });
    }

    public void show()
    {
        m_anchor.SetActive(true);
    }
}
