using UnityEngine;

/// <summary>
/// Map animation layer (stage unlock and similar effects); hidden while a level runs.
/// </summary>
public class UIMapAnim : MonoBehaviour
{
    static UIMapAnim m_instance;

    public static UIMapAnim Instance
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
