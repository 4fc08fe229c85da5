using UnityEngine;

/// <summary>
/// The cloud account was last bound to another device. OK takes it over on this device through the
/// server (a forced login); Cancel just closes.
/// </summary>
public class UIFacebookBind : MonoBehaviour
{
    static UIFacebookBind m_instance;

    public GameObject m_anchor;
    public UIButton m_okBtn;
    public UIButton m_cancelBtn;

    public static UIFacebookBind Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_okBtn.onClick, () => {
            m_anchor.SetActive(false);
            LoginManager.Instance.forceLogin(null);
        });
        EventDelegate.Set(m_cancelBtn.onClick, () => { m_anchor.SetActive(false); });
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void show()
    {
        m_anchor.SetActive(true);
    }
}
