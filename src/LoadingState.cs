/// <summary>
/// The loading step of a scene change; hide ends it by taking the loading screen down.
/// </summary>
public class LoadingState
{
    public static void hide()
    {
        UILoading.Instance.hide();
    }
}
