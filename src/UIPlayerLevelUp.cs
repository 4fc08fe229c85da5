/// <summary>
/// Player level-up panel; hidden while a level runs.
/// </summary>
public class UIPlayerLevelUp : SceneSingleton<UIPlayerLevelUp>
{
}
