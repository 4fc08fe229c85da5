using UnityEngine;

/// <summary>
/// A panel that sits in a scene's UI root: one Instance, shown and hidden through its anchor, and
/// closed by its button.
/// </summary>
public class ScenePanel<T> : SceneSingleton<T> where T : ScenePanel<T>
{
    public GameObject m_anchor;
    public UIButton m_closeBtn;

    public bool IsShow
    {
        get { return m_anchor.activeSelf; }
    }

    public bool m_isShow
    {
        get { return IsShow; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_anchor.SetActive(false);
        EventDelegate.Set(m_closeBtn.onClick, hide);
    }

    public void show()
    {
        m_anchor.SetActive(true);
    }

    public virtual void hide()
    {
        m_anchor.SetActive(false);
    }
}
