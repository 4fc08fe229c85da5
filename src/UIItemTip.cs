using UnityEngine;

/// <summary>
/// The game bar's item hint: a bubble with the hint text, shown at most once per slot and game, for
/// m_showTime seconds.
/// </summary>
public class UIItemTip : MonoBehaviour
{
    public UILabel m_label;
    public float m_showTime = 3f;

    private bool[] m_shown = new bool[4];
    private float m_hideTime;

    public void clear()
    {
        for (int i = 0; i < m_shown.Length; ++i)
        {
            m_shown[i] = false;
        }
        gameObject.SetActive(false);
    }

    public void show(string ftueId, PurchasedItem item, int index)
    {
        if (m_shown[index])
        {
            return;
        }
        m_shown[index] = true;
        if (m_label == null)
        {
            m_label = GetComponentsInChildren<UILabel>(true)[0];
        }
        gameObject.SetActive(true);
        m_label.text = Localization.Get(ftueId);
        m_hideTime = Time.realtimeSinceStartup + m_showTime;
    }

    void Update()
    {
        if (Time.realtimeSinceStartup >= m_hideTime)
        {
            gameObject.SetActive(false);
        }
    }
}
