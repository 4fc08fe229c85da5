/*
 * Static helpers that call into Android Java. initJNI caches the current Unity activity. setNotify
 * and cancelNotify schedule or cancel local alarms through a plugin class and pass every argument
 * as a string.
 */
using UnityEngine;

/// <summary>
/// 与Android有关的处理类
/// </summary>
public class ArcPlatform_Android
{
    protected static AndroidJavaObject jo = null;
    public static void initJNI()
    {
        // The activity is fetched only once, so repeated calls do nothing.
        if (jo == null)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }
    public static void setNotify(string delay_seconds, string request_code, string title, string content)
    {
        // The using block disposes the Java class reference after each call; this method does not
        // use the cached activity.
        using (AndroidJavaClass localMessageClass = new AndroidJavaClass("com.bb.plugin.LocalMessage"))
        {
            localMessageClass.CallStatic("setAlarm", delay_seconds, request_code, title, content);
        }
    }
    public static void cancelNotify(string request_code, string title, string content)
    {
        using (AndroidJavaClass localMessageClass = new AndroidJavaClass("com.bb.plugin.LocalMessage"))
        {
            localMessageClass.CallStatic("cancelAlarm", request_code, title, content);
        }
    }
    
}
