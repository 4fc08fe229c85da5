using UnityEngine;

/// <summary>
/// Skill board on the map, opened from the wand button once the skills unlock.
/// </summary>
public class UISkill : MonoBehaviour
{
    static UISkill m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;

    public static UISkill Instance
    {
        get { return m_instance; }
    }

    public bool IsShow
    {
        get { return m_anchor.activeSelf; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_closeBtn.onClick, hide);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// from is the button that opened the board.
    /// </summary>
    public void show(Transform from)
    {
        m_anchor.SetActive(true);
    }

    public void hide()
    {
        m_anchor.SetActive(false);
    }
}
