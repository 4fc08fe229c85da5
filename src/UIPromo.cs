/// <summary>
/// Promotion panel, opened by the map's task button while a promotion runs.
/// </summary>
public class UIPromo : ScenePanel<UIPromo>
{
}
