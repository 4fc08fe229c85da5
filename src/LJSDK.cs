using System;
using UnityEngine;

/// <summary>
/// The LJ channel account SDK; the Java side answers through OnLoginResult.
/// </summary>
public class LJSDK : ChannelPlugin<LJSDK>
{
    public static bool IsLogin = false;

    public Action<bool> OnLoginCallback;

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
