/// <summary>
/// What a level draws on screen outside its windows. Nothing here draws that way, so the start of
/// a level (init) and the return to the map (clear) have nothing to make or destroy.
/// </summary>
public class UIDrawer
{
    private static UIDrawer m_singleton;

    public static UIDrawer Singleton
    {
        get
        {
            if (m_singleton == null)
                m_singleton = new UIDrawer();
            return m_singleton;
        }
    }

    public void init()
    {
    }

    public void clear()
    {
    }
}
