/*
 * Loads difficulty tactics from a key/value config file into a static list and looks them up by
 * name. Each key not starting with "//" becomes a tactic whose value holds space-separated fields:
 * a DifficultyType name, then the eight bound columns and the breakpoint list, in ReadRange's
 * order.
 */
using System.Collections.Generic;
using System;

public class TacticReader
{
    static List<DefaultTestTactic> mTactics = new List<DefaultTestTactic>();
    public static void Load(string file)
    {
        Webgame.Utility.ConfigOperator co = new Webgame.Utility.ConfigOperator(file);
        co.Read();
        string[] keys = co.GetKeys();
        foreach (string key in keys)
        {
            if (key.StartsWith("//")) continue;
            string[] vals = co.GetStringValue(key).Split(' ');
            DefaultTestTactic newtactic = new DefaultTestTactic(key);
            newtactic.SetBeginDifficult((DifficultyType)Enum.Parse(typeof(DifficultyType), vals[0]));
            newtactic.ReadRange(vals[1], vals[2], vals[3], vals[4], vals[5], vals[6], vals[7], vals[8], vals[9]);
            mTactics.Add(newtactic);
        }
    }
    public static DefaultTestTactic GetTactic(string name)
    {
        for (int i = 0; i < mTactics.Count; i++)
        {
            if (mTactics[i].mName == name)
            {
                return mTactics[i];
            }
        }
        // Unknown names fall back to the first tactic, so an empty list throws here.
        return mTactics[0];
    }
    public static string[] GetTacticNames()
    {
        List<string> value = new List<string>();
        for (int i = 0; i < mTactics.Count; i++)
        {
            value.Add(mTactics[i].mName);
        }
        return value.ToArray();
    }
}
