/// <summary>
/// A friend's progress from the server: id, stages passed and the stage the friend is on.
/// </summary>
public class FriendData
{
    public string m_userId;
    public int m_totalLevel;
    public int m_currentLevel;
}
