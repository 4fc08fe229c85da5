using UnityEngine;

/// <summary>
/// Notice that the device clock differs too much from the server time.
/// </summary>
public class UICheckTime : MonoBehaviour
{
    static UICheckTime m_instance;

    public GameObject m_anchor;
    public UIButton m_okBtn;

    public static UICheckTime Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_okBtn.onClick, () => { m_anchor.SetActive(false); });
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
