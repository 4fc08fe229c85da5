using UnityEngine;

/// <summary>
/// The map's skill tutorial: once m_upgradeLevel stages are open, a hand points at the wand until it
/// is tapped, which opens the skill board. It runs once ("SkillToturial" in PlayerPrefs).
/// </summary>
public class SkillToturialUI : MonoBehaviour
{
    public int m_upgradeLevel = 10;

    private bool m_running = false;

    public bool checkFtue()
    {
        return m_running;
    }

    public void startTouturial()
    {
        if (m_running || GlobalVars.AvailabeStageCount < m_upgradeLevel || PlayerPrefs.GetInt("SkillToturial", 0) > 0)
        {
            return;
        }
        m_running = true;
        GlobalVars.InMapFTUE = true;
        gameObject.SetActive(true);
        EventDelegate.Set(GetComponent<UIButton>().onClick, onClick);
    }

    void onClick()
    {
        PlayerPrefs.SetInt("SkillToturial", 1);
        m_running = false;
        GlobalVars.InMapFTUE = false;
        gameObject.SetActive(false);
        if (UISkill.Instance != null)
        {
            UISkill.Instance.show(transform);
        }
    }
}
