// Stand-in for the KTPlay SDK's message receiver (KTPlaySDK): the MonoBehaviour that SDK calls are given,
// made on first use. The handlers given with it get the SDK's messages.
using UnityEngine;

public class KTPlaySDK : MonoBehaviour
{
    static KTPlaySDK s_instance;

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
}
