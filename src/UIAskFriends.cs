/// <summary>
/// Ask-friends panel (hearts and keys); hidden while a level runs.
/// </summary>
public class UIAskFriends : SceneSingleton<UIAskFriends>
{
}
