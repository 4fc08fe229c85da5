using UnityEngine;

/// <summary>
/// Notice that the heart cap was raised; closed by its button or the back key.
/// </summary>
public class UIMaxHeartPop : MonoBehaviour
{
    static UIMaxHeartPop m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;

    public static UIMaxHeartPop Instance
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
        EventDelegate.Set(m_closeBtn.onClick, close);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void close()
    {
        m_anchor.SetActive(false);
    }
}
