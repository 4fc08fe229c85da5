using UnityEngine;

/// <summary>
/// Shows a newly unlocked item; the item bar flies the item's icon to m_icon.
/// </summary>
public class UIUnlockItem : MonoBehaviour
{
    static UIUnlockItem m_instance;

    public UISprite m_icon;
    DataItem m_data;

    public static UIUnlockItem Instance
    {
        get { return m_instance; }
    }

    public DataItem Data
    {
        get { return m_data; }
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
