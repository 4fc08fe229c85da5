using UnityEngine;

/// <summary>
/// Panel for unlocking the next chapter. Its search panel (a child) returns here when closed.
/// </summary>
public class UIUnlockStage : MonoBehaviour
{
    static UIUnlockStage m_instance;

    public GameObject m_anchor;
    public UIButton m_closeBtn;
    public UIUnlockSearch m_searchPanel;
    public bool m_isShow = false;

    public static UIUnlockStage Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_anchor.SetActive(false);
        EventDelegate.Set(m_closeBtn.onClick, onClose);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void show()
    {
        m_isShow = true;
        m_anchor.SetActive(true);
    }

    public void onClose()
    {
        m_isShow = false;
        m_anchor.SetActive(false);
    }

    // The search button (wired in the view): the search panel takes this panel's place, with the
    // help found by the searches so far.
    public void onClickSearch()
    {
        onClose();
        m_searchPanel.show(GlobalVars.m_unlockData.m_unlockItemNum);
    }
}
