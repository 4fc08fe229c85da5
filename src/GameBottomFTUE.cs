using UnityEngine;

/// <summary>
/// The game bar's guide for an item that unlocks on this stage: a board with the guide text and a
/// hand on the item's button; a tap on the board closes it.
/// </summary>
public class GameBottomFTUE : MonoBehaviour
{
    public GameObject m_board;
    public UILabel m_label;
    public Transform m_hand;

    void Awake()
    {
        EventDelegate.Set(m_board.GetComponent<UIButton>().onClick, hide);
    }

    public void show(UnlockInGameFtue ftue, Transform target)
    {
        m_board.SetActive(true);
        m_label.text = Localization.Get(ftue.m_text);
        m_hand.gameObject.SetActive(target != null);
        if (target != null)
        {
            m_hand.position = target.position;
        }
    }

    void hide()
    {
        m_board.SetActive(false);
        m_hand.gameObject.SetActive(false);
    }
}
