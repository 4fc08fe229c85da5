/// <summary>
/// Drives the quest tips of the game bar. No stage of this version carries quests, so the tips stay
/// hidden.
/// </summary>
public class GameQuestHandler
{
    private static GameQuestHandler m_instance;

    public static GameQuestHandler Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameQuestHandler();
            }
            return m_instance;
        }
    }

    public void setQuestTips(UISprite[] tips)
    {
        foreach (UISprite tip in tips)
        {
            if (tip != null)
            {
                tip.gameObject.SetActive(false);
            }
        }
    }
}
