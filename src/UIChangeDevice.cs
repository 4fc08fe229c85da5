using UnityEngine;

/// <summary>
/// Notice that the account now plays on another device, so this one was logged out.
/// </summary>
public class UIChangeDevice : MonoBehaviour
{
    static UIChangeDevice m_instance;

    public GameObject m_anchor;
    public UIButton m_okBtn;

    public static UIChangeDevice Instance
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
