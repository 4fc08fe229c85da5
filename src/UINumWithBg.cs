using UnityEngine;

/// <summary>
/// A number on a background badge.
/// </summary>
public class UINumWithBg : MonoBehaviour
{
    public UILabel m_num;

    public void setNum(int num)
    {
        if (m_num == null)
        {
            m_num = GetComponentsInChildren<UILabel>(true)[0];
        }
        m_num.text = num.ToString();
    }
}
