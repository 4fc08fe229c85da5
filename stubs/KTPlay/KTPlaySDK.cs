// Stand-in for the KTPlay SDK's message receiver (KTPlaySDK): the MonoBehaviour that SDK calls are given,
// made on first use. It passes each message on to Listener, the game object that handles them by
// the same method names (KTPlayPlatform); with no Listener set the message is only logged.
using System.Reflection;
using UnityEngine;

public class KTPlaySDK : MonoBehaviour
{
    static KTPlaySDK s_instance;

    public static object Listener;

    public static KTPlaySDK Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("KTPlaySDK");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<KTPlaySDK>();
            }
            return s_instance;
        }
    }

    public void OnLoginResult(string param) { Forward("OnLoginResult", param); }
    public void onGetFriends(string param) { Forward("onGetFriends", param); }
    public void OnResponse(string param) { Forward("OnResponse", param); }

    void Forward(string method, string param)
    {
        if (Listener == null)
        {
            Debug.Log("KTPlaySDK." + method + " (no listener): " + param);
            return;
        }
        Listener.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public).Invoke(Listener, new object[] { param });
    }
}
