/// <summary>
/// Map animation layer (stage unlock and similar effects); hidden while a level runs.
/// </summary>
public class UIMapAnim : SceneSingleton<UIMapAnim>
{
}
