/// <summary>
/// Skill effect shown the moment a skill fires in a level.
/// </summary>
public class UISkillEffect : UIWindow
{
}
