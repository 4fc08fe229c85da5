/// <summary>
/// Notice that the heart cap was raised; closed by its button or the back key.
/// </summary>
public class UIMaxHeartPop : ScenePanel<UIMaxHeartPop>
{
    public void close()
    {
        hide();
    }
}
