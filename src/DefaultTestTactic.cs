/*
 * Adjusts a dynamic difficulty level from a detector reading and builds the color weight
 * thresholds for each level. ReadRange parses progress breakpoints plus optional per-breakpoint
 * bounds for levels 0 to 4. RefreshRange finds the segment holding the detector's resource
 * progress and blends that segment's begin and end bounds. RefreshDifficultyType compares the
 * detector's value with the blended range of the current level and moves at most one level.
 * ChangeDifficulty writes the level into the shared PlayerModel.mInstance.mDifficultyType,
 * rebuilds the cumulative color thresholds and asks GameLogic to refill its color pool.
 */
using System;
using UnityEngine;

public class DefaultTestTactic
{
    /// <summary>
    /// Marker for an absent value: a column equal to it is unset, and the getters return it for
    /// indexes past a column's end.
    /// </summary>
    const String NAN = "NaN";
    public string mName;
    public DifficultyType mInitDifficult;
    /// <summary>
    /// Progress breakpoints; segment i spans mProcess[i] to mProcess[i + 1], and the segment search
    /// expects them in ascending order.
    /// </summary>
    private float[] mProcess;
    /// <summary>
    /// One bound column per kind; entry i is that bound at breakpoint i, stored as text and
    /// possibly NAN.
    /// </summary>
    private String[] h_max;
    private String[] n_min;
    private String[] n_max;
    private String[] e_min;
    private String[] e_max;
    private String[] ve_min;
    private String[] ve_max;
    private String[] vve_min;
    /// <summary>
    /// Bound pair for one difficulty level; the defaults float.MinValue and float.MaxValue mean no
    /// lower or upper limit, so the comparisons in RefreshDifficultyType do not fire on an unset
    /// bound.
    /// </summary>
    private class TacticRange
    {
        public float min;
        public float max;
        public TacticRange()
        {
            min = float.MinValue;
            max = float.MaxValue;
        }
    }
    /// <summary>
    /// All three arrays are indexed by (int)DifficultyType: bounds at the segment's start, at its
    /// end, and their blend for the current progress.
    /// </summary>
    TacticRange[] mRangesBegin = new TacticRange[5];
    TacticRange[] mRangesEnd = new TacticRange[5];
    TacticRange[] mRanges = new TacticRange[5];
    /// <summary>
    /// Relative color weights, one row per DifficultyType value.
    /// </summary>
    protected float[][] mColorSectionsList;
    public CriticalDetector mDetector;
    /// <summary>
    /// Cumulative color thresholds scaled so the last is near 10000; null makes ChangeDifficulty
    /// rebuild even without a level change.
    /// </summary>
    public int[] mIntColorSections;

    public DefaultTestTactic(string name)
    {
        mName = name;
        mDetector = new CriticalDetector();
        mColorSectionsList = GetColorSectionsList();

        for (int i = 0; i < mRangesBegin.Length; ++i)
        {
            mRangesBegin[i] = new TacticRange();
            mRangesEnd[i] = new TacticRange();
            mRanges[i] = new TacticRange();
        }
    }

    /// <summary>
    /// Picks the breakpoint segment that contains process and loads its two columns as begin/end
    /// bounds. If no segment matches, index stays 0. Example: breakpoints 0,0.5,1 and process 0.7
    /// give index 1, which uses columns 1 and 2. Returns the place of process inside that segment
    /// (0.4 in the example).
    /// </summary>
    private float RefreshProcess(float process)
    {
        // Without two breakpoints there is no segment, so the progress passes through unchanged
        // and the bounds keep their previous values.
        if (null == mProcess || mProcess.Length < 2)
            return process;
        int index = 0;
        for (int i = 0; i < mProcess.Length - 1; i++)
        {
            if (mProcess[i] <= process && mProcess[i + 1] >= process)
            {
                index = i;
                break;
            }
        }
        // Each argument pairs a column's value at the segment's start and end, such as "3,4"; a
        // "NaN,NaN" pair is skipped by SetRangeData.
        SetRangeData(Get_h_max(index) + "," + Get_h_max(index + 1),
                     Get_n_min(index) + "," + Get_n_min(index + 1),
                     Get_n_max(index) + "," + Get_n_max(index + 1),
                     Get_e_min(index) + "," + Get_e_min(index + 1),
                     Get_e_max(index) + "," + Get_e_max(index + 1),
                     Get_ve_min(index) + "," + Get_ve_min(index + 1),
                     Get_ve_max(index) + "," + Get_ve_max(index + 1),
                     Get_vve_min(index) + "," + Get_vve_min(index + 1));
        return (process - mProcess[index]) / (mProcess[index + 1] - mProcess[index]);
    }
    private String Get_h_max(int index)
    {
        // Columns may be shorter than the breakpoint list; indexes past the end read as NAN.
        if (index < h_max.Length)
            return h_max[index];
        else return NAN;
    }
    private String Get_n_min(int index)
    {
        if (index < n_min.Length)
            return n_min[index];
        else return NAN;
    }
    private String Get_n_max(int index)
    {
        if (index < n_max.Length)
            return n_max[index];
        else return NAN;
    }
    private String Get_e_min(int index)
    {
        if (index < e_min.Length)
            return e_min[index];
        else return NAN;
    }
    private String Get_e_max(int index)
    {
        if (index < e_max.Length)
            return e_max[index];
        else return NAN;
    }
    private String Get_ve_min(int index)
    {
        if (index < ve_min.Length)
            return ve_min[index];
        else return NAN;
    }
    private String Get_ve_max(int index)
    {
        if (index < ve_max.Length)
            return ve_max[index];
        else return NAN;
    }
    private String Get_vve_min(int index)
    {
        if (index < vve_min.Length)
            return vve_min[index];
        else return NAN;
    }
    public void SetBeginDifficult(DifficultyType dt)
    {
        // The shared player model is written at once, so each tactic created by the loader
        // overwrites the level stored there.
        mInitDifficult = dt;
        PlayerModel.mInstance.mDifficultyType = mInitDifficult;
    }
    /// <summary>
    /// Rebuilds from the starting level, not the current one, and neither writes the player model
    /// nor refills the pool.
    /// </summary>
    public void ResetColorsForCurrentStage()
    {
        mIntColorSections = GenerateColorIntSection(mInitDifficult);
    }
    public void ReadRange(String _h_max, String _n_min, String _n_max, String _e_min, String _e_max,
                          String _ve_min, String _ve_max, String _vve_min, String process)
    {
        // Without breakpoints nothing is parsed; for a new tactic mProcess stays null and every
        // bound stays at its default, so the level never moves through ranges.
        if (process == NAN)
            return;
        // Example: "0,0.5,1" gives three breakpoints and two segments.
        mProcess = Utils.ParseFloatArray(process.Split(','));
        // A column given as NAN becomes one NAN per breakpoint; otherwise its own comma list is
        // used, and its length may differ from the breakpoint count.
        h_max = new string[mProcess.Length];
        if (_h_max != NAN)
            h_max = _h_max.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                h_max[i] = NAN;
        }
        n_min = new string[mProcess.Length];
        if (_n_min != NAN)
            n_min = _n_min.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                n_min[i] = NAN;
        }
        n_max = new string[mProcess.Length];
        if (_n_max != NAN)
            n_max = _n_max.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                n_max[i] = NAN;
        }
        e_min = new string[mProcess.Length];
        if (_e_min != NAN)
            e_min = _e_min.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                e_min[i] = NAN;
        }
        e_max = new string[mProcess.Length];
        if (_e_max != NAN)
            e_max = _e_max.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                e_max[i] = NAN;
        }
        ve_min = new string[mProcess.Length];
        if (_ve_min != NAN)
            ve_min = _ve_min.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                ve_min[i] = NAN;
        }
        ve_max = new string[mProcess.Length];
        if (_ve_max != NAN)
            ve_max = _ve_max.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                ve_max[i] = NAN;
        }
        vve_min = new string[mProcess.Length];
        if (_vve_min != NAN)
            vve_min = _vve_min.Split(',');
        else
        {
            for (int i = 0; i < mProcess.Length; ++i)
                vve_min[i] = NAN;
        }
        // Loads the bounds of the segment containing progress 0, so ranges exist before any
        // progress is read.
        RefreshProcess(0);
    }
    /// <summary>
    /// Copies "start,end" pairs into begin and end bounds: h_max sets only level 0's upper bound, n
    /// and e set both bounds of levels 1 and 2, ve both bounds of level 3, and vve_min only level
    /// 4's lower bound. Level 0 therefore keeps no lower bound and level 4 no upper bound. A
    /// "NaN,NaN" pair leaves the bounds from an earlier segment in place.
    /// </summary>
    public void SetRangeData(String h_max, String n_min, String n_max, String e_min, String e_max,
                              String ve_min, String ve_max, String vve_min)
    {
        if (h_max != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(h_max.Split(','));
            mRangesBegin[0].max = vset[0];
            mRangesEnd[0].max = vset[1];
        }
        if (n_min != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(n_min.Split(','));
            mRangesBegin[1].min = vset[0];
            mRangesEnd[1].min = vset[1];
        }
        if (n_max != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(n_max.Split(','));
            mRangesBegin[1].max = vset[0];
            mRangesEnd[1].max = vset[1];
        }
        if (e_min != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(e_min.Split(','));
            mRangesBegin[2].min = vset[0];
            mRangesEnd[2].min = vset[1];
        }
        if (e_max != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(e_max.Split(','));
            mRangesBegin[2].max = vset[0];
            mRangesEnd[2].max = vset[1];
        }
        if (ve_min != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(ve_min.Split(','));
            mRangesBegin[3].min = vset[0];
            mRangesEnd[3].min = vset[1];
        }
        if (ve_max != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(ve_max.Split(','));
            mRangesBegin[3].max = vset[0];
            mRangesEnd[3].max = vset[1];
        }
        if (vve_min != "NaN,NaN")
        {
            float[] vset = Utils.ParseFloatArray(vve_min.Split(','));
            mRangesBegin[4].min = vset[0];
            mRangesEnd[4].min = vset[1];
        }
    }

    /// <summary>
    /// Updates mRanges in place from the begin and end bounds of the segment holding the given
    /// progress.
    /// </summary>
    private void RefreshRange(float resource_process)
    {
        float segment_process = RefreshProcess(resource_process);
        for (int i = 0; i < mRanges.Length; ++i)
        {
            // The blend uses the position inside the segment, and Mathf.Lerp clamps it to 0..1.
            // Example: begin 2, end 4, position 0.4 gives 2.8.
            mRanges[i].min = Mathf.Lerp(mRangesBegin[i].min, mRangesEnd[i].min, segment_process);
            mRanges[i].max = Mathf.Lerp(mRangesBegin[i].max, mRangesEnd[i].max, segment_process);
        }
    }
    //难度评估
    public void RefreshDifficultyType()
    {
        //蜜糖最后一分钟，直接重置回Normal难度
        if (GameLogic.Singleton != null && GameLogic.Singleton.IsInSugaCrashTime())
        {
            // ChangeDifficulty does nothing when the level is already Normal and thresholds exist.
            ChangeDifficulty(DifficultyType.Normal);
            return;
        }

        // The level moves at most one step per call; example: level 2 with blended range [3,5] and
        // value 6 becomes level 3.
        DifficultyType difficultyType = PlayerModel.mInstance.mDifficultyType;
        int intDifficulty = (int)difficultyType;
        RefreshRange(mDetector.GetResourceProcess());
        float value = mDetector.GetValue();
        //变难
        if (value > mRanges[intDifficulty].max)
        {
            difficultyType = (DifficultyType)(intDifficulty + 1);
        }
        //变简单
        else if (value < mRanges[intDifficulty].min)
        {
            difficultyType = (DifficultyType)(intDifficulty - 1);
        }

        if (difficultyType != PlayerModel.mInstance.mDifficultyType)
        {
            ChangeDifficulty(difficultyType);
        }
    }
    public void ChangeDifficulty(DifficultyType new_type)
    {
        // A new level or missing thresholds triggers the rebuild; the model is updated first and
        // the pool refill is requested only after the thresholds are rebuilt.
        if (new_type != PlayerModel.mInstance.mDifficultyType || null == mIntColorSections)
        {
            PlayerModel.mInstance.mDifficultyType = new_type;

            mIntColorSections = GenerateColorIntSection(new_type);
            if (null != GameLogic.Singleton)
                GameLogic.Singleton.RefillColorPool(false);
        }
    }
    public void InitDifficulty()
    {
        // Clearing the thresholds forces a rebuild and pool refill even when the stored level
        // already equals the starting one.
        mIntColorSections = null;
        ChangeDifficulty(mInitDifficult);
    }

    protected int[] GenerateColorIntSection(DifficultyType d)
    {
        // Returns null without stage data, and also when no weight rows exist.
        if (GlobalVars.CurStageData == null)
            return null;
        int[] intSection = null;
        if (null != mColorSectionsList)
        {
            float total = 0;
            float[] level = new float[GlobalVars.CurStageData.ColorCount];
            float[] section = mColorSectionsList[(int)d];
            // With more colors than weights, the leading extra colors get weight 1 and the row
            // weights the rest. Example: 5 colors and row 1.2,1,1,0.5 give running totals 1, 2.2,
            // 3.2, 4.2, 4.7.
            int extra_color_count = level.Length - section.Length;
            if (extra_color_count > 0)
            {
                for (int i = 0; i < level.Length; ++i)
                {
                    if (i >= extra_color_count)
                        total += section[i - extra_color_count];
                    else total += 1;
                    level[i] = total;
                }
            }
            else
            {
                // With no more colors than weights, only the first ColorCount weights of the row
                // are summed.
                for (int i = 0; i < level.Length; ++i)
                {
                    total += section[i];
                    level[i] = total;
                }
            }
            // Scaling by 10000 / total and truncating turns the example into 2127, 4680, 6808,
            // 8936 and about 10000.
            float k = 10000.0f / total;
            intSection = new int[level.Length];
            for (int i = 0; i < level.Length; ++i)
            {
                intSection[i] = (int)(level[i] * k);
            }
        }
        return intSection;
    }
    /// <summary>
    /// Gives each color's share relative to the first color, whose entry is fixed at 1; thresholds
    /// 2127, 4680 give 1 and about 1.2. Any exception, such as missing thresholds or stage data,
    /// yields null.
    /// </summary>
    public float[] GetColorProportion()
    {
        try
        {
            float[] value = new float[GlobalVars.CurStageData.ColorCount];
            value[0] = 1.0f;
            for (int i = 1; i < value.Length; ++i)
            {
                value[i] = (float)(mIntColorSections[i] - mIntColorSections[i - 1]) / (float)mIntColorSections[0];
            }
            return value;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Gives each color's share of the whole, using the last threshold as the total; 2127 of 10000
    /// gives about 0.21.
    /// </summary>
    public float[] GetColorPercent()
    {
        float[] value = new float[GlobalVars.CurStageData.ColorCount];
        value[0] = (float)mIntColorSections[0] / (float)mIntColorSections[mIntColorSections.Length - 1];            
        for (int i = 1; i < value.Length; ++i)
        {
            value[i] = (float)(mIntColorSections[i] - mIntColorSections[i - 1]) / (float)mIntColorSections[mIntColorSections.Length - 1];
        }
        return value;
    }

    protected float[][] GetColorSectionsList()
    {
        // GenerateColorIntSection picks a row by (int)DifficultyType, in the order the labels
        // show.
        float[][] d = new float[][] { 	new float[]{1.0f, 1.0f, 1.0f,1.0f},				//XUNHUAN,
                                        new float[]{1.0f, 1.0f, 1.0f,1.0f},				//EASY,
                                        new float[]{1.2f, 1.0f, 1.0f,0.5f},					//NORMAL,
                                        new float[]{1.4f, 1.0f, 0.6f,0.4f},                 //HARD,
                                        new float[]{1.6f, 1.0f, 0.2f,0.2f}};                 //DIE};
        return d;
    }

    public string GetDebugRange()
    {
        // Formats the current level's blended bounds as "[min,max]"; an unset bound prints as
        // float.MinValue or float.MaxValue.
        return "[" + mRanges[(int)PlayerModel.mInstance.mDifficultyType].min.ToString() + "," + mRanges[(int)PlayerModel.mInstance.mDifficultyType].max.ToString() + "]";
    }
}
