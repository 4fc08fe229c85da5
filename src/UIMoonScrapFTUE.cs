/// <summary>
/// Tutorial for the moon scrap item.
/// </summary>
public class UIMoonScrapFTUE : UIWindow
{
}
