using UnityEngine;

/// <summary>
/// Skill upgrade connecting panel; hidden while a level runs.
/// </summary>
public class UISkillConnect : MonoBehaviour
{
    static UISkillConnect m_instance;

    public static UISkillConnect Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }
}
