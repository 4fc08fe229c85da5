// A skill. SK_Invalid is an empty slot; the thirteen skills are 1..13 (the server's index + 1).
public enum SkillType
{
    SK_Invalid = 0
}
