/// <summary>
/// Story dialog at the bottom of a level.
/// </summary>
public class UIDialog : UIWindow
{
}
