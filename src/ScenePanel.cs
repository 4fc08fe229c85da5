using UnityEngine;

/// <summary>
/// A panel that sits in a scene's UI root: one Instance, shown and hidden through its anchor, and
/// closed by its button.
/// </summary>
public class ScenePanel<T> : MonoBehaviour where T : ScenePanel<T>
{
    static T m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;
    public bool m_isShow = false;

    public static T Instance
    {
        get { return m_instance; }
    }

    public bool IsShow
    {
        get { return m_anchor.activeSelf; }
    }

    protected virtual void Awake()
    {
        m_instance = (T)this;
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

    public virtual void hide()
    {
        m_isShow = false;
        m_anchor.SetActive(false);
    }
}
