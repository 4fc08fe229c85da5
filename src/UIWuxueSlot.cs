using UnityEngine;

/// <summary>
/// A skill slot; EMPTY marks a slot with no skill in it.
/// </summary>
public class UIWuxueSlot : MonoBehaviour
{
    public const SkillType EMPTY = SkillType.SK_Invalid;
}
