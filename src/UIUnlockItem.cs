/// <summary>
/// Shows a newly unlocked item; the item bar flies the item's icon to m_icon.
/// </summary>
public class UIUnlockItem : SceneSingleton<UIUnlockItem>
{
    public UISprite m_icon;
    DataItem m_data;

    public DataItem Data
    {
        get { return m_data; }
    }
}
