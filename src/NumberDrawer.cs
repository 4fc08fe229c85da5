/*
 * Rolls a label's number toward a new value at a constant rate, so that the roll lasts the given
 * time.
 */
using UnityEngine;

/// <summary>
/// A label that rolls from the number it shows to a new one.
/// </summary>
public class NumberDrawer : MonoBehaviour
{
    public UILabel m_label;

    private float m_shown;
    private float m_target;
    private float m_speed;

    public void SetNumber(int num, float time)
    {
        if (m_label == null)
        {
            m_label = GetComponentsInChildren<UILabel>(true)[0];
        }
        m_target = num;
        if (time <= 0f)
        {
            m_shown = m_target;
            m_label.text = num.ToString();
            return;
        }
        // The rate is in units per second: from 20 to 80 over 2 s it is 30 per second, and
        // MoveTowards in Update stops exactly on the target.
        m_speed = Mathf.Abs(m_target - m_shown) / time;
    }

    void Update()
    {
        if (m_label != null && m_shown != m_target)
        {
            // Unscaled time keeps the roll going while the time scale is zero.
            m_shown = Mathf.MoveTowards(m_shown, m_target, m_speed * Time.unscaledDeltaTime);
            m_label.text = ((int)m_shown).ToString();
        }
    }
}
