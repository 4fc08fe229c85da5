using UnityEngine;

/// <summary>
/// The stage being played: its flow, pause and item flags, and the steps and time left (on
/// PlayingStageData, a copy of the stage). The board itself is not part of these files.
/// </summary>
public class GameLogic
{
    const int BOARD_SIZE = 9;

    static GameLogic m_singleton = null;
    public static GameLogic Singleton
    {
        get { return m_singleton; }
    }

    public StageData PlayingStageData;
    public bool PauseTime;          // the stage clock stands still
    public bool m_blockMove;        // the board takes no moves
    public bool m_isLockQuit;       // an item is flying in; quitting waits
    public bool IsUsingStopTimeItem;
    public bool IsStopingChocoGrowItem;

    TGameFlow m_gameFlow = TGameFlow.EGameState_Ready;
    bool m_isPause;

    // Starts play on GlobalVars.CurStageData.
    public GameLogic()
    {
        m_singleton = this;
        PlayingStageData = GlobalVars.CurStageData.Clone();
    }

    public static void destroy()
    {
        m_singleton = null;
    }

    public TGameFlow GetGameFlow()
    {
        return m_gameFlow;
    }

    public void SetGameFlow(TGameFlow flow)
    {
        m_gameFlow = flow;
    }

    public void PauseGame()
    {
        m_isPause = true;
    }

    public void ResumeGame()
    {
        m_isPause = false;
    }

    public bool IsMoveAble()
    {
        return !m_isPause && !m_blockMove;
    }

    // The stage still runs its guide (the same test as PlayerModel.OnProcessChanged).
    public bool IsInFTUE()
    {
        return GlobalVars.StageFTUEFinished < GlobalVars.CurStageNum && PlayingStageData.FTUEMap.Count > 0;
    }

    // The last minute of a timed stage.
    public bool IsInSugaCrashTime()
    {
        return GlobalVars.CurStageData.TimeLimit > 0 && PlayingStageData.TimeLimit <= 60;
    }

    // After a seeded layout, later pieces are random again.
    public void ResetRandom()
    {
        Random.seed = (int)(System.DateTime.Now.Ticks % 1000000);
    }

    // After a difficulty change the board draws its upcoming colours anew; the board is not
    // part of these files, so there is no pool here to refill.
    public void RefillColorPool(bool reseed)
    {
    }

    // The game-over countdown is called off: an after-game item gave more steps or time.
    public void RestoreCountDown()
    {
        PauseTime = false;
    }

    public void SetGameTime(int seconds)
    {
        PlayingStageData.TimeLimit = seconds;
    }

    public void AddGameTime(int seconds)
    {
        PlayingStageData.TimeLimit += seconds;
    }

    // The cell that the pre-game colour item turns into a colour block (on the board, which is
    // not part of these files).
    public void setColorBlock(int x, int y)
    {
    }

    /// <summary>
    /// Sends the pre-game items chosen for this stage (GlobalVars.StartStageItem) to the buff
    /// flights and picks the cell for the colour block; returns that cell's position.
    /// </summary>
    public Vector3 initItem(UIBuff buff, out int x, out int y)
    {
        x = Random.Range(0, BOARD_SIZE);
        y = Random.Range(0, BOARD_SIZE);
        for (int i = 0; i < GlobalVars.StartStageItem.Length; i++)
        {
            buff.flyToTarget(i, GlobalVars.StartStageItem[i]);
        }
        return new Vector3(x, y, 0);
    }
}
