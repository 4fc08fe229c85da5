using UnityEngine;

/// <summary>
/// The Android pay channel with server-side order checks. It is on when its behaviour sits on an
/// enabled launcher object.
/// </summary>
public class PayVerification : MonoBehaviour
{
    public static PayVerification Singleton = null;

    void Awake()
    {
        if (Singleton == null)
            Singleton = this;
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

    /// <summary>
    /// Asks the channel to resend orders that were paid but not delivered. What comes back is
    /// checked by the channel's server; nothing is credited here.
    /// </summary>
    public void RestoreOrder()
    {
        new AndroidJavaClass("com.bb.plugin.PayVerification").CallStatic("restoreOrder");
    }
}
