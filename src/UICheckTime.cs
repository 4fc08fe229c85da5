/// <summary>
/// Notice that the device clock differs too much from the server time.
/// </summary>
public class UICheckTime : ScenePanel<UICheckTime>
{
}
