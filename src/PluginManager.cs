using UnityEngine;

/// <summary>
/// Device facts from the Android plugin: language, country and a clock the user cannot set.
/// </summary>
public static class PluginManager
{
    private const string JAVA_CLASS = "com.bb.plugin.PluginManager";

    // Seconds between the device's boot clock and Time.realtimeSinceStartup.
    private static double m_offsetTime = 0;

    // ISO language code, e.g. "zh"; empty when the device does not say.
    public static string SystemLanguage
    {
        get { return CallString("getLanguage"); }
    }

    // ISO country code, e.g. "TW"; empty when the device does not say.
    public static string SystemCountry
    {
        get { return CallString("getCountry"); }
    }

    /// <summary>
    /// Takes the offset to the device's boot clock again (after a pause the engine's real time
    /// may have stood still). With no answer from the device the offset is kept.
    /// </summary>
    public static void setOffsetTime()
    {
        long ms = new AndroidJavaClass("android.os.SystemClock").CallStatic<long>("elapsedRealtime");
        if (ms > 0)
            m_offsetTime = ms / 1000.0 - Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Seconds on a clock that runs on while the game is paused and that changing the date does
    /// not move; only differences between two readings mean anything.
    /// </summary>
    public static double systemTime()
    {
        return Time.realtimeSinceStartup + m_offsetTime;
    }

    private static string CallString(string method)
    {
        string s = new AndroidJavaClass(JAVA_CLASS).CallStatic<string>(method);
        return s == null ? string.Empty : s;
    }
}
