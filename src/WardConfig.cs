// One ward (player) level: the seconds it takes to refill a heart.
public class WardConfig
{
    public int m_time;

    public WardConfig(int time)
    {
        m_time = time;
    }
}
