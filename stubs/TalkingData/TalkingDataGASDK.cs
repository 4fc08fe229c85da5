// Stand-in for the TalkingData game analytics SDK (TalkingDataGASDK): events are written to the log,
// nothing is sent.
using UnityEngine;

public static class TalkingDataGASDK
{
    public static void PurchaseLog(string item, int number, double price)
    {
        Debug.Log("TalkingData purchase: " + item + " x" + number + " at " + price);
    }

    public static void PayLog(string orderId, double amount, string payType)
    {
        Debug.Log("TalkingData pay: " + orderId + " " + amount + " " + payType);
    }
}
