using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stage's settings, read from the text "StageConfig/&lt;mConfigFile&gt;" (ConfigOperator keys:
/// ColorCount, StepLimit, TimeLimit, Seed, SpecialLayout, Target, FTUE, Grid), and the per-stage
/// progress helpers. A missing key keeps its default. The stage's own name "Level&lt;n&gt;" is the
/// name LMNList uses.
/// </summary>
public class StageData
{
    public string mConfigFile = string.Empty;
    public int m_stageNum;
    public int ColorCount = 5;
    public int StepLimit;
    public int TimeLimit;   // seconds; 0 for a stage limited by steps
    public int Seed;        // 0: a random layout
    public bool IsSpecialLayout;
    public GameTarget Target = GameTarget.GetScore;
    // FTUE steps of the stage by step number; empty for a stage without a guide.
    public Dictionary<int, string> FTUEMap = new Dictionary<int, string>();
    // Board cells that carry a flag: x, y, GridFlag, flag data.
    List<int[]> m_grids = new List<int[]>();

    public static StageData CreateStageData()
    {
        return new StageData();
    }

    public void LoadStageData(int stage)
    {
        m_stageNum = stage;
        Load("Level" + stage);
    }

    // The unlock stage played after the unlock search; level is how much help the search found.
    public void LoadUnlockStageData(int stage, int level)
    {
        m_stageNum = stage;
        Load("Unlock" + level);
    }

    void Load(string file)
    {
        mConfigFile = file;
        Webgame.Utility.ConfigOperator co = new Webgame.Utility.ConfigOperator("StageConfig/" + file);
        co.Read();
        foreach (string key in co.GetKeys())
        {
            string v = co.GetStringValue(key);
            switch (key)
            {
                case "ColorCount": ColorCount = int.Parse(v); break;
                case "StepLimit": StepLimit = int.Parse(v); break;
                case "TimeLimit": TimeLimit = int.Parse(v); break;
                case "Seed": Seed = int.Parse(v); break;
                case "SpecialLayout": IsSpecialLayout = v == "1"; break;
                case "Target": Target = (GameTarget)Enum.Parse(typeof(GameTarget), v); break;
                case "FTUE":
                    string[] steps = v.Split(',');
                    for (int i = 0; i < steps.Length; i++)
                    {
                        FTUEMap[i + 1] = steps[i];
                    }
                    break;
                case "Grid":
                    // "x,y,Flag,data" cells separated by spaces
                    foreach (string cell in v.Split(' '))
                    {
                        string[] f = cell.Split(',');
                        m_grids.Add(new int[] { int.Parse(f[0]), int.Parse(f[1]), (int)Enum.Parse(typeof(GridFlag), f[2]), int.Parse(f[3]) });
                    }
                    break;
            }
        }
    }

    // A copy to play on, so the stage's own limits stay as loaded.
    public StageData Clone()
    {
        StageData copy = (StageData)MemberwiseClone();
        copy.m_grids = new List<int[]>();
        foreach (int[] g in m_grids)
        {
            copy.m_grids.Add((int[])g.Clone());
        }
        return copy;
    }

    public bool IsPassed()
    {
        return GlobalVars.StageStarArray[m_stageNum - 1] > 0;
    }

    // Cells with that flag and flag data, as board positions.
    public List<Vector2> FindGridWith(GridFlag flag, int data)
    {
        List<Vector2> cells = new List<Vector2>();
        foreach (int[] g in m_grids)
        {
            if (g[2] == (int)flag && g[3] == data)
            {
                cells.Add(new Vector2(g[0], g[1]));
            }
        }
        return cells;
    }

    public int ChocolateCount
    {
        get { return CountFlag(GridFlag.Chocolate); }
    }

    // Jelly left to clear; a double jelly counts twice.
    public int GetJellyCount()
    {
        return CountFlag(GridFlag.Jelly) + 2 * CountFlag(GridFlag.JellyDouble);
    }

    int CountFlag(GridFlag flag)
    {
        int num = 0;
        foreach (int[] g in m_grids)
        {
            if (g[2] == (int)flag)
            {
                num++;
            }
        }
        return num;
    }

    // The farthest stage the player has opened, by its LMNList name.
    public static string GetFarthestStage()
    {
        return "Level" + GlobalVars.AvailabeStageCount;
    }

    public static int GetFailCount(int stage)
    {
        return GlobalVars.StageFailedArray[stage - 1];
    }

    public static void SetFailCount(int stage, int count)
    {
        GlobalVars.StageFailedArray[stage - 1] = count;
        SaveDataInJson.Instance.SetIntArray("StageFailed", GlobalVars.StageFailedArray);
    }
}
