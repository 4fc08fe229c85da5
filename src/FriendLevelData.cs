/// <summary>
/// A friend's result on one stage.
/// </summary>
public class FriendLevelData
{
    public string m_id;
    public int m_score;
    public int m_star;
}
