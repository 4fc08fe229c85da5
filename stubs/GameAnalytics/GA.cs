// Stand-in for the GameAnalytics SDK (GA.API, GA.SettingsGA, GA_Error): events are written to the log,
// nothing is sent.
using UnityEngine;

namespace GA
{
    public static class API
    {
        public static class Error
        {
            public static void NewEvent(GA_Error.SeverityType severity, string message)
            {
                Debug.Log("GA error event: " + severity + " " + message);
            }
        }

        public static class Design
        {
            public static void NewEvent(string eventName)
            {
                Debug.Log("GA design event: " + eventName);
            }

            public static void NewEvent(string eventName, float value)
            {
                Debug.Log("GA design event: " + eventName + " = " + value);
            }
        }

        public static class Business
        {
            public static void NewEvent(string eventName, string currency, int amount)
            {
                Debug.Log("GA business event: " + eventName + " " + amount + " " + currency);
            }
        }
    }

    public static class SettingsGA
    {
        public static bool IsSendToTwoTargets;

        // Nothing is sent, so the keys are not kept.
        public static void SetKeys(string gameKey, string secretKey)
        {
        }
    }
}

// The SDK's bundled JSON namespace. src only imports it (PlayerModel.cs); this holds nothing else.
namespace GA.X.Json
{
    static class Namespace
    {
    }
}

public class GA_Error
{
    public enum SeverityType { error }
}
