using UnityEngine;

/// <summary>
/// Bag panel on the map. The map heart window slides its side buttons out before showing it, and
/// hide slides them back.
/// </summary>
public class UIInventory : MonoBehaviour
{
    static UIInventory m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;
    public bool m_isShow = false;

    public static UIInventory Instance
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

    public void show()
    {
        m_isShow = true;
        m_anchor.SetActive(true);
    }

    public void hide()
    {
        m_isShow = false;
        m_anchor.SetActive(false);
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }
}
