/// <summary>
/// The Leo SDK's answers, which its Java side sends by name to the publisher object; each message
/// is a '#'-separated list (LeoHelper parses them).
/// </summary>
public interface ILeoPublisherListener
{
    void LeoInitializeResponse(string message);
    void LeoLoginResponse(string message);
    void LeoFBLoginResponse(string message);
    void LeoLogoutResponse(string message);
    void LeoJiFenQiangResponse(string message);
    void LeoPurchaseResponse(string message);
}
