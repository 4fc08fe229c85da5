using UnityEngine;

/// <summary>
/// Gift pack panel on the map, opened by the gift button.
/// </summary>
public class UIGift : MonoBehaviour
{
    static UIGift m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;

    public static UIGift Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_closeBtn.onClick, hide);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public bool IsVisible()
    {
        return m_anchor.activeSelf;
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
