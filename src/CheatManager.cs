using UnityEngine;

/// <summary>
/// Debug switches on the launcher's "cheat" object; ReleaseSetting enables it in debug builds only.
/// </summary>
public class CheatManager : MonoBehaviour
{
    static CheatManager m_instance = null;
    public static CheatManager Instance
    {
        get { return m_instance; }
    }

    // Accept a friend's key for any stage, not only the one to unlock now.
    public bool m_cheatUnlockKey = false;

    void Awake()
    {
        m_instance = this;
    }
}
