/// <summary>
/// Settings window; closed by the back key.
/// </summary>
public class UISetting : UIWindow
{
}
