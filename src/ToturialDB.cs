using System.Collections.Generic;

/// <summary>
/// Item unlocks by stage. An item without an entry is always unlocked.
/// </summary>
public class ToturialDB
{
    public Dictionary<string, UnlockInGameFtue> m_unlocks = new Dictionary<string, UnlockInGameFtue>();

    public bool isUnlock(string id, int availableStageCount)
    {
        UnlockInGameFtue ftue;
        return !m_unlocks.TryGetValue(id, out ftue) || availableStageCount >= ftue.m_stage;
    }

    // The guide for an item, only on the stage where it unlocks; null otherwise.
    public UnlockInGameFtue getUnlockInGameFtue(string id)
    {
        UnlockInGameFtue ftue;
        if (m_unlocks.TryGetValue(id, out ftue) && ftue.m_stage == GlobalVars.CurStageNum)
        {
            return ftue;
        }
        return null;
    }
}
