/// <summary>
/// Panel for unlocking the next chapter. Its search panel (a child) returns here when closed.
/// </summary>
public class UIUnlockStage : ScenePanel<UIUnlockStage>
{
    public UIUnlockSearch m_searchPanel;

    public void onClose()
    {
        hide();
    }

    // The search button (wired in the view): the search panel takes this panel's place, with the
    // help found by the searches so far.
    public void onClickSearch()
    {
        onClose();
        m_searchPanel.show(GlobalVars.m_unlockData.m_unlockItemNum);
    }
}
