/*
 * Decides at startup whether the build counts as release, turns the cheat component off in release
 * builds, and sets analytics keys. Awake sets IsRelease from Unity's debug-build flag before Start
 * uses it. Start picks keys by which payment, SDK or publisher integration reports itself enabled,
 * and outside release always uses the debug keys.
 */
using UnityEngine;

public class ReleaseSetting : MonoBehaviour {
   [HideInInspector]
   public bool IsRelease = false;

   static ReleaseSetting releaseSetting = null;
   /// <summary>
   /// Finds the scene object named ReleaseSetting on first call and caches its component.
   /// </summary>
   public static ReleaseSetting Instance()
   {
       if (releaseSetting == null)
       {
            releaseSetting = GameObject.Find("ReleaseSetting").GetComponent<ReleaseSetting>();
       }
       return releaseSetting;
   }

   private void Awake()
   {
       IsRelease = !Debug.isDebugBuild;
       GameObject.Find("cheat").GetComponent<CheatManager>().enabled = !IsRelease;
   }

   private void Start()
   {
       GA.SettingsGA.IsSendToTwoTargets = IsRelease;

       string id = string.Empty, key = string.Empty;

       if (PayVerification.IsEnable())
       {
           if (AlipaySDK.IsEnable())
           {
               id = "YOUR_GA_GAME_KEY_ALIPAY";
               key = "YOUR_GA_SECRET_KEY_ALIPAY";
           }
           else
           {
               id = "YOUR_GA_GAME_KEY_PAY";
               key = "YOUR_GA_SECRET_KEY_PAY";
           }
       }
       else if (ZalsaRixSDK.IsEnable())
       {
           id = "YOUR_GA_GAME_KEY_SDK";
           key = "YOUR_GA_SECRET_KEY_SDK";
       }
       else if (Publisher.IsEnable())
       {
           // A publisher with any other name leaves id and key empty, and release builds then pass
           // them on as they are.
           if (Publisher.Instance.GetPublisherName().Equals("LeoPublisher"))
           {
               id = "YOUR_GA_GAME_KEY_PUBLISHER";
               key = "YOUR_GA_SECRET_KEY_PUBLISHER";
           }
       }
       else
       {
           id = "YOUR_GA_GAME_KEY_DEFAULT";
           key = "YOUR_GA_SECRET_KEY_DEFAULT";
       }

       GA.SettingsGA.SetKeys(IsRelease ? id : "YOUR_GA_GAME_KEY_DEBUG",
                              IsRelease ? key : "YOUR_GA_SECRET_KEY_DEBUG");

   }
}
