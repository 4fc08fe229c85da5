using UnityEngine;

/// <summary>
/// Ask-friends panel (hearts and keys); hidden while a level runs.
/// </summary>
public class UIAskFriends : MonoBehaviour
{
    static UIAskFriends m_instance;

    public static UIAskFriends Instance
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
