/// <summary>
/// Map menu at the bottom left; other panels hide it while they are open.
/// </summary>
public class UIMainMenu : UIWindow
{
}
