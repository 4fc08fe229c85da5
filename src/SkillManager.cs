/// <summary>
/// The thirteen skills and their levels (saved as "SkillLevels"), and the ward levels.
/// </summary>
public class SkillManager
{
    public const int SKILL_COUNT = 13;
    public static SkillStatus[] m_Skills;

    // Ward level 0..20: a heart refills in 30 minutes at level 0 and one minute faster per level.
    public static WardConfig[] m_wardConfigs;

    static SkillManager m_singleton = null;
    public static SkillManager Singleton
    {
        get
        {
            if (m_singleton == null)
            {
                m_singleton = new SkillManager();
            }
            return m_singleton;
        }
    }

    static SkillManager()
    {
        m_Skills = new SkillStatus[SKILL_COUNT];
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            m_Skills[i] = new SkillStatus((SkillType)(i + 1));
        }
        m_wardConfigs = new WardConfig[21];
        for (int i = 0; i < m_wardConfigs.Length; i++)
        {
            m_wardConfigs[i] = new WardConfig(1800 - i * 60);
        }
        Singleton.InitSkillStatusArray();
    }

    public static SkillStatus GetSkill(SkillType type)
    {
        return m_Skills[(int)type - 1];
    }

    // Every level of a skill shares its name.
    public static DataSkill GetSkillConfig(string skill, int level)
    {
        return new DataSkill(skill);
    }

    // Reads the skill levels back from the save.
    public void InitSkillStatusArray()
    {
        int[] levels = SaveDataInJson.Instance.GetIntArray("SkillLevels");
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            m_Skills[i].m_curLevel = (levels != null && i < levels.Length) ? levels[i] : 0;
        }
    }

    public void SaveToSkillData(int[] levels)
    {
        SaveDataInJson.Instance.SetIntArray("SkillLevels", levels);
    }

    public void SaveCurSkillsData()
    {
        int[] levels = new int[SKILL_COUNT];
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            levels[i] = m_Skills[i].m_curLevel;
        }
        SaveToSkillData(levels);
    }

    // Skills not learnt yet, for the map's skill alert.
    public int getSkillAlertNum()
    {
        int num = 0;
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            if (m_Skills[i].m_curLevel == 0)
            {
                num++;
            }
        }
        return num;
    }
}
