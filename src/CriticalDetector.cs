using UnityEngine;

/// <summary>
/// Measures how the stage being played goes, for a tactic: the share of steps (or time) used,
/// the share of the goal left, and how far the goal runs ahead of the steps used.
/// </summary>
public class CriticalDetector
{
    public float GetResourceProcess()
    {
        if (GameLogic.Singleton == null)
        {
            return 0;
        }
        StageData start = GlobalVars.CurStageData;
        StageData now = GameLogic.Singleton.PlayingStageData;
        if (start.StepLimit > 0)
        {
            return Mathf.Clamp01(1 - (float)now.StepLimit / start.StepLimit);
        }
        if (start.TimeLimit > 0)
        {
            return Mathf.Clamp01(1 - (float)now.TimeLimit / start.TimeLimit);
        }
        return 0;
    }

    // A goal that is not counted here (score) is taken to go along with the steps.
    public float GetRestOfTarget()
    {
        if (GameLogic.Singleton == null)
        {
            return 1;
        }
        StageData start = GlobalVars.CurStageData;
        StageData now = GameLogic.Singleton.PlayingStageData;
        if (start.Target == GameTarget.ClearJelly && start.GetJellyCount() > 0)
        {
            return (float)now.GetJellyCount() / start.GetJellyCount();
        }
        if (start.Target == GameTarget.ClearChoco && start.ChocolateCount > 0)
        {
            return (float)now.ChocolateCount / start.ChocolateCount;
        }
        return 1 - GetResourceProcess();
    }

    // Above 0 the player is ahead (the tactic makes it harder), below 0 behind.
    public float GetValue()
    {
        return (1 - GetRestOfTarget()) - GetResourceProcess();
    }
}
