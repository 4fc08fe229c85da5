using UnityEngine;

/// <summary>
/// The level inside the main scene: DoInitState starts play on GlobalVars.CurStageData with the
/// level's windows, Update runs the stage clock, and the back key works as the quit button.
/// </summary>
public class GameState : State
{
    private float m_second = 0;

    public override void DoInitState()
    {
        GameBgController.Instance.changeBg(GlobalVars.CurStageNum);
        new GameLogic();
        // The player model picks the stage's tactic (and colours) before the level's windows show.
        PlayerModel.mInstance.BeforeInitStageLayout();
        PlayerModel.mInstance.AfterInitStageLayout();
        GameLogic.Singleton.SetGameFlow(TGameFlow.EGameState_Playing);
        m_second = 0;
        UIWindowManager.Singleton.GetUIWindow<UIGameHead>().ShowWindow();
        UIWindowManager.Singleton.GetUIWindow<UIGameBottom>().ShowWindow();
    }

    /// <summary>
    /// A timed stage loses a second per second of play while the clock runs (not paused, not
    /// stopped by an item). At zero the clock stops, the level pauses and the end window offers
    /// more time.
    /// </summary>
    public override void Update()
    {
        GameLogic logic = GameLogic.Singleton;
        if (logic == null || GlobalVars.CurStageData == null || GlobalVars.CurStageData.TimeLimit <= 0)
            return;
        if (logic.GetGameFlow() != TGameFlow.EGameState_Playing || !logic.IsMoveAble() || logic.PauseTime || logic.IsUsingStopTimeItem)
            return;
        m_second += Time.deltaTime;
        if (m_second < 1f)
            return;
        m_second -= 1f;
        logic.AddGameTime(-1);
        if (logic.PlayingStageData.TimeLimit <= 0)
        {
            // The clock stands still until an after-game item restores the countdown.
            logic.PauseTime = true;
            logic.PauseGame();
            UIGameEnd end = UIWindowManager.Singleton.GetUIWindow<UIGameEnd>();
            end.isGameEndToBuy = true;
            end.ShowWindow();
        }
    }

    public override void OnBackKey()
    {
        UIWindowManager.Singleton.GetUIWindow<UIGameBottom>().onClickQuit();
    }
}
