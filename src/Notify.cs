using UnityEngine;

/// <summary>
/// Local notifications through the Android alarm plugin (ArcPlatform_Android).
/// </summary>
public class Notify
{
    public static Notify mInstance = new Notify();

    // Request code of the "hearts are full" reminder.
    private const string HEART_REQUEST = "1";

    /// <summary>
    /// At start the player is back, so a reminder still pending from the last session is
    /// cancelled.
    /// </summary>
    public void Init()
    {
        ArcPlatform_Android.cancelNotify(HEART_REQUEST, Localization.Get("notify_title"), Localization.Get("notify_heart_full"));
    }
}
