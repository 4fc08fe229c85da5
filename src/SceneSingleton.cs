using UnityEngine;

/// <summary>
/// A behaviour that sits once in a scene and is reached through Instance while it lives.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : SceneSingleton<T>
{
    static T m_instance;

    public static T Instance
    {
        get { return m_instance; }
    }

    protected virtual void Awake()
    {
        m_instance = (T)this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }
}
