using UnityEngine;

/// <summary>
/// The Alipay channel build. It is on when its behaviour sits on an enabled launcher object.
/// </summary>
public class AlipaySDK : MonoBehaviour
{
    public static AlipaySDK Singleton = null;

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
}
