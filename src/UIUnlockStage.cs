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

    // The ask button (wired in the view): friends are asked for this chapter's key in the ask
    // panel, which comes back here when it closes.
    public void onClickAsk()
    {
        onClose();
        UIAskFriends.Instance.show(AskFrinedType.key, show);
    }
}
