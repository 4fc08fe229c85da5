using UnityEngine;

/// <summary>
/// Invite-friends popup, offered on reaching the map at most once a week.
/// </summary>
public class UIInvitePopup : MonoBehaviour
{
    static UIInvitePopup m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;

    public static UIInvitePopup Instance
    {
        get { return m_instance; }
    }

    public bool IsShow
    {
        get { return m_anchor.activeSelf; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_closeBtn.onClick, onClose);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void show()
    {
        m_anchor.SetActive(true);
    }

    public void onClose()
    {
        m_anchor.SetActive(false);
    }
}
