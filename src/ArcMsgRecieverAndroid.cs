/*
 * Scene component that prepares the Android activity handle in Awake and records itself as
 * Singleton in Start.
 */
using UnityEngine;

public class ArcMsgRecieverAndroid : MonoBehaviour {

    static ArcMsgRecieverAndroid Singleton = null;
    void Awake()
    {
        ArcPlatform_Android.initJNI();
      
    }

    void Start()
    {
        Singleton = this;
        
    }
}
