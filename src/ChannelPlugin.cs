using UnityEngine;

/// <summary>
/// A channel build's plug-in: it is on when its behaviour sits on an enabled launcher object.
/// </summary>
public class ChannelPlugin<T> : MonoBehaviour where T : ChannelPlugin<T>
{
    public static T Singleton = null;

    void Awake()
    {
        if (Singleton == null)
            Singleton = (T)this;
    }

    void OnDestroy()
    {
        if (Singleton == this)
            Singleton = null;
    }

    public static bool IsEnable()
    {
        return Singleton != null && Singleton.enabled;
    }
}
