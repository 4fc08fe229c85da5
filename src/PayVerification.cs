using UnityEngine;

/// <summary>
/// The Android pay channel with server-side order checks.
/// </summary>
public class PayVerification : ChannelPlugin<PayVerification>
{

    /// <summary>
    /// Asks the channel to resend orders that were paid but not delivered. What comes back is
    /// checked by the channel's server; nothing is credited here.
    /// </summary>
    public void RestoreOrder()
    {
        new AndroidJavaClass("com.bb.plugin.PayVerification").CallStatic("restoreOrder");
    }
}
