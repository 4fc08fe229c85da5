using UnityEngine;

/// <summary>
/// Root of what a level draws on screen outside its windows. init makes a fresh root when a
/// level starts; clear destroys it, and all drawn under it, when the map comes back.
/// </summary>
public class UIDrawer
{
    private static UIDrawer m_singleton;
    private GameObject m_root;

    public static UIDrawer Singleton
    {
        get
        {
            if (m_singleton == null)
                m_singleton = new UIDrawer();
            return m_singleton;
        }
    }

    public void init()
    {
        clear();
        m_root = new GameObject("UIDrawer");
    }

    public void clear()
    {
        if (m_root != null)
            Object.Destroy(m_root);
        m_root = null;
    }
}
