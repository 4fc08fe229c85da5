using System;
using UnityEngine;

/// <summary>
/// The LJ channel account SDK. It is on when its behaviour sits on an enabled launcher object;
/// the Java side answers through OnLoginResult.
/// </summary>
public class LJSDK : MonoBehaviour
{
    public static LJSDK Singleton = null;
    public static bool IsLogin = false;

    public Action<bool> OnLoginCallback;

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

    // Opens the channel's login; the answer comes back to this object's OnLoginResult.
    public void Login(string param)
    {
        new AndroidJavaClass("com.bb.plugin.LJSDK").CallStatic("login", gameObject.name, param);
    }

    // Java message: "1" when the login succeeded.
    public void OnLoginResult(string result)
    {
        IsLogin = result == "1";
        if (OnLoginCallback != null)
            OnLoginCallback(IsLogin);
    }
}
