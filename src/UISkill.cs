using UnityEngine;

/// <summary>
/// Skill board on the map, opened from the wand button once the skills unlock.
/// </summary>
public class UISkill : ScenePanel<UISkill>
{
    /// <summary>
    /// from is the button that opened the board.
    /// </summary>
    public void show(Transform from)
    {
        show();
    }
}
