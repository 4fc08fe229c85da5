/// <summary>
/// Shows the stage goal at the start of a level; the quit button waits while it is up.
/// </summary>
public class UIStageTarget : UIWindow
{
}
