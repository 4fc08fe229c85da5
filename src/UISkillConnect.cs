/// <summary>
/// Skill upgrade connecting panel; hidden while a level runs.
/// </summary>
public class UISkillConnect : SceneSingleton<UISkillConnect>
{
}
