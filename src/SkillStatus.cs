// A skill and the level the player has raised it to (0: not learnt).
public class SkillStatus
{
    public string m_skName;
    public int m_curLevel;

    public SkillStatus(SkillType type)
    {
        m_skName = ((int)type).ToString();
    }
}
