/// <summary>
/// Notice that the account now plays on another device, so this one was logged out.
/// </summary>
public class UIChangeDevice : ScenePanel<UIChangeDevice>
{
}
