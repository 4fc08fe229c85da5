using UnityEngine;

/// <summary>
/// Promotion panel, opened by the map's task button while a promotion runs.
/// </summary>
public class UIPromo : MonoBehaviour
{
    static UIPromo m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;

    public static UIPromo Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_closeBtn.onClick, () => { m_anchor.SetActive(false); });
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
