/// <summary>
/// Retry prompt after a failed level.
/// </summary>
public class UIRetry : UIWindow
{
}
