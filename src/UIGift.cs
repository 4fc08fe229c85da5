/// <summary>
/// Gift pack panel on the map, opened by the gift button.
/// </summary>
public class UIGift : ScenePanel<UIGift>
{
    public bool IsVisible()
    {
        return IsShow;
    }
}
