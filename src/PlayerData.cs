// The player (GlobalVars.m_Player): ward level, experience, skill slots and moon scraps.
public class PlayerData
{
    public int m_curLevel;
    public int m_curNeedExp = 100;
    public int m_TotalExp;
    public SkillType[] m_SkillSlot = new SkillType[] { SkillType.SK_Invalid, SkillType.SK_Invalid, SkillType.SK_Invalid };
    public AntiCheat m_MoonScrap = new AntiCheat(0);
}
