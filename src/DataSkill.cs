// A skill's settings; m_Name is the localization key of its name.
public class DataSkill
{
    public string m_Name;

    public DataSkill(string skill)
    {
        m_Name = "SkillName_" + skill;
    }
}
