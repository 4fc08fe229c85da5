using UnityEngine;

/// <summary>
/// Invitation on the title screen to log in with the social service. A manual login hides it.
/// </summary>
public class FacebookPanel : MonoBehaviour
{
    static FacebookPanel m_instance;

    public GameObject m_anchor;
    public UIButton m_loginBtn;
    public UIButton m_closeBtn;

    public static FacebookPanel Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_loginBtn.onClick, () => {
            LoginManager.Instance.manuLogin(string.Empty, UIWindowManager.Singleton.GetUIWindow<UILogin>().onLogin, true);
        });
        EventDelegate.Set(m_closeBtn.onClick, hide);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void show()
    {
        m_anchor.SetActive(true);
    }

    public void hide()
    {
        m_anchor.SetActive(false);
    }
}
