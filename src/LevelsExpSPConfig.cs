/*
 * Holds per-level exp settings read from the LevelsExpSP config, cached in a static dictionary
 * keyed by level. GetConfig loads the table on first use and then serves lookups from the cache.
 * Load parses each key as a level number and its value as an exp amount followed by a
 * comma-separated list of ints.
 */
using System;
using System.Collections.Generic;
using Webgame.Utility;

//papa level exp配置
public class LevelsExpSPConfig {
    public int level;
    public int exp;
    public int[] moonScrapFields;

    public LevelsExpSPConfig() {
    }

    private static Dictionary<int, LevelsExpSPConfig> mLevels = null;

    /// <summary>
    /// Returns null for a level absent from the table, including any row Load skipped.
    /// </summary>
    public static LevelsExpSPConfig GetConfig(int level) {
        if (mLevels == null)
            Load();
        if (mLevels.ContainsKey(level))
            return mLevels[level];
        return null;
    }

    public static void Load() {
        // Calling Load again replaces the whole cache with a freshly read table.
        mLevels = new Dictionary<int, LevelsExpSPConfig>();
        ConfigOperator levelsExpCo = new ConfigOperator("LevelsExpSP");
        levelsExpCo.Read();
        var keys = levelsExpCo.GetKeys();
        foreach (var key in keys) {
            string str = levelsExpCo.GetStringValue(key);
            string[] tokens = str.Split(' ');
            string[] vals = new string[2];
            int j = 0;
            // Keeps the first two non-empty tokens, so repeated spaces are tolerated: "120  3,4"
            // gives exp 120 and moonScrapFields [3, 4].
            for (int i = 0; i < tokens.Length && j < vals.Length; i++) {
                if (string.IsNullOrEmpty(tokens[i]) || tokens[i] == " ")
                    continue;
                vals[j] = tokens[i];
                j++;
            }
            // Any row that fails, such as a non-numeric key, a missing second token (vals[1] stays
            // null) or a duplicate level, is dropped silently and the rest still load.
            try {
                LevelsExpSPConfig m = new LevelsExpSPConfig();
                m.level = int.Parse(key);
                m.exp = int.Parse(vals[0]);
                m.moonScrapFields = Utils.ParseIntArray(vals[1].Split(','));
                mLevels.Add(m.level, m);
            } catch {
            }
        }
    }
}
