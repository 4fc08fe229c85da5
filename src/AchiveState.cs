/// <summary>
/// Progress of one achievement: m_target is the count reached so far; the server's archive level
/// is how many of its levels have been claimed. m_state sorts higher first in the list.
/// </summary>
public class AchiveState
{
    public const int Finished = 0;  // every level claimed
    public const int None = 1;      // nothing reached yet
    public const int Doing = 2;     // under way, next level not reached
    public const int Ready = 3;     // a level waits to be claimed

    public AchievementType m_type;
    public int m_target;
    public int m_state = None;
    AchiveGroup m_group;

    public AchiveState(AchiveGroup group)
    {
        m_group = group;
        m_type = group.m_type;
    }

    /// <summary>
    /// Works out m_state again; with showTip, a level that has just become ready is queued for the
    /// map's achievement tip.
    /// </summary>
    public void refreshState(bool showTip = false)
    {
        int claimed = LoginManager.Instance != null ? LoginManager.Instance.getArchiveLevel((int)m_type) : 0;
        int old = m_state;
        if (claimed >= m_group.m_datas.Length)
        {
            m_state = Finished;
        }
        else if (m_group.getLevelFromTarget(m_target) >= claimed)
        {
            m_state = Ready;
        }
        else
        {
            m_state = m_target > 0 ? Doing : None;
        }
        if (showTip && m_state == Ready && old != Ready)
        {
            UIMapHeart.newAchive(m_group.m_datas[claimed]);
        }
    }
}
