using UnityEngine;

/// <summary>
/// Player level-up panel; hidden while a level runs.
/// </summary>
public class UIPlayerLevelUp : MonoBehaviour
{
    static UIPlayerLevelUp m_instance;

    public static UIPlayerLevelUp Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }
}
