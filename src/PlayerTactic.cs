/*
 * Builds difficulty tactics from configuration and adjusts difficulty during play.
 * TacticLibrary.Load turns each config entry into a PlayerTactic with a default difficulty, six
 * comma lists of range bounds and a list of progress points. During a stage, RefreshDifficulty
 * interpolates those bounds at the current resource progress into four ranges. When the detector
 * value leaves the range for the current level, it moves the difficulty shared on
 * PlayerModelManager.mInstance one level and rebuilds the cumulative color thresholds.
 * StageChooserList maps stage names to TacticChooser specs, and TacticQueue is an ordered list of
 * tactic names whose last entry repeats.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Cytara.Utility;

/// <summary>
/// Falls back to the default file when the requested one is missing. If that is missing too,
/// mText.text throws inside the try, the error is logged and the map stays empty.
/// </summary>
public class StageChooserList {
    private Dictionary<string, string> mStageMap = new Dictionary<string, string>();
    private UnityEngine.TextAsset mText;
    private const string CONFIG_FILE_NAME = "StageChooserList_default";

    private TacticChooser mChooserBuff;
    private string mConfigFileName = string.Empty;

    public StageChooserList(string filename = CONFIG_FILE_NAME) {
        if (filename != string.Empty) {
            mText = UnityEngine.Resources.Load("PlayerModelConfig/" + filename) as UnityEngine.TextAsset;
        }
        if (mText == null) {
            UnityEngine.Debug.Log("PlayerModel: Load StageChooserList file error: " + filename);
            mConfigFileName = CONFIG_FILE_NAME;
            mText = UnityEngine.Resources.Load("PlayerModelConfig/" + CONFIG_FILE_NAME) as UnityEngine.TextAsset;
        }
        else {
            mConfigFileName = filename;
        }
        string[] splits = mConfigFileName.Split(new char[1] { '_' });
        mNameForReport = splits[splits.Length - 1];
        if (mText != null) {
            UnityEngine.Debug.Log("PlayerModel: Load StageChooserList file success: " + mConfigFileName);
        }
        try {
            var markers = JSON.JsonDecode(mText.text) as Hashtable;
            foreach (string key in markers.Keys) {
                mStageMap.Add(key, markers[key].ToString());
            }
        }
        catch (System.Exception) {
            UnityEngine.Debug.Log("PlayerModel: Parse xml error " + mConfigFileName);
        }
    }

    public string ConfigFileName { get { return mConfigFileName; } }
    /// <summary>
    /// Set by the constructor to the part after the last '_' of the file name actually loaded, so
    /// StageChooserList_default gives default.
    /// </summary>
    public string mNameForReport = string.Empty;

    //main
    public PlayerTactic Choose(string stage, float comeback_days, int fail_times) {
        UnityEngine.Debug.Log("********************[PlayerModel]Call function GetTactic(stage " + stage + ", " + comeback_days + " days, failtimes " + fail_times + ")");
        if (mStageMap.ContainsKey(stage)) {
            string filestr = mStageMap[stage];
            string[] words = filestr.Split(new char[]{' '});
            mChooserBuff = new TacticChooser(words[0]);
            if (words.Length >= 3) {
                mChooserBuff.Modify(words[1], words[2]);
            }
            else if (words.Length == 2) {
                mChooserBuff.Modify(words[1], string.Empty);
            }
        }
        else {
            return null;
        }
        return mChooserBuff.GetTactic(comeback_days, fail_times);
    }
}

/// <summary>
/// Next returns the head and removes it only while more than one name remains, so [A, B] yields A,
/// then B forever; an empty queue yields null.
/// </summary>
public class TacticQueue {
    private List<string> data = new List<string>();

    public TacticQueue() {

    }

    /// <summary>
    /// Copies the list so that Next on the copy leaves this queue unchanged.
    /// </summary>
    public TacticQueue Colon() {
        TacticQueue ret = new TacticQueue();
        ret.data = new List<string>();
        ret.data.AddRange(data);

        return ret;
    }

    public void Add(string t) {
        data.Add(t);
    }

    public string Next() {
        if (data.Count == 0) {
            return null;
        }
        string ret = data[0];
        if (data.Count > 1) {
            data.RemoveAt(0);
        }
        return ret;
    }
    /// <summary>
    /// Strips TestTactic and joins with commas, so TestTactic2 and TestTactic10 give 2,10. Declared
    /// new, so it is used only through a TacticQueue-typed reference.
    /// </summary>
    public new string ToString() {
        string str = string.Empty;
        for (int i = 0; i < data.Count; ++i) {
            str += data[i].Replace("TestTactic", string.Empty) + ",";
        }
        str = str.TrimEnd(new char[1] { ',' });
        return str;
    }
}

public class PlayerTactic {
    /// <summary>
    /// Marks a missing value in the config lists; SetSegmentRanges treats the pair NaN,NaN as leave
    /// this bound unchanged.
    /// </summary>
    private const string NAN = "NaN";

    public string mName;
    public DifficultyType mDefaultDifficulty; //default state

    private float[] mProgressPoints; //progress data
    private string[] n_max; //m
    private string[] e_min; //e
    private string[] e_max; //E
    private string[] ve_min; //v
    private string[] ve_max; //V
    private string[] vve_min; //1/v

    protected float[][] mColorWeights = null; //type color und

    public CriticalDetector mProgress;
    public int[] mColorThresholds;

    private class Range {
        public float min;
        public float max;
        public Range() {
            min = float.MinValue;
            max = float.MaxValue;
        }
    }
    /// <summary>
    /// Indexed by (int)DifficultyType. Index 0 has only a max (n), 1 and 2 both bounds (e, ve), and
    /// 3 only a min (vve). Defaults stay at float extremes, so level 0 can never drop and level 3
    /// can never rise.
    /// </summary>
    private Range[] mRangeBegin = new Range[4];
    private Range[] mRangeEnd = new Range[4];
    private Range[] mRange = new Range[4];

    public PlayerTactic(string name) {
        mName = name;
        mProgress = new CriticalDetector();
        mColorWeights = GetColorWeights();
        for (int i = 0; i < mRangeBegin.Length; i++) {
            mRangeBegin[i] = new Range();
            mRangeEnd[i] = new Range();
            mRange[i] = new Range();
        }
    }

    /// <summary>
    /// Finds the first segment i with points[i] &lt;= process &lt;= points[i+1], loads its begin
    /// and end bounds, and returns the position inside it. With points 0,0.5,1 and process 0.75,
    /// index 1 gives 0.5. A process outside every segment uses segment 0 and can return more than
    /// 1, which Lerp clamps. With fewer than two points the process is returned unchanged and no
    /// bounds are touched.
    /// </summary>
    private float UpdateSegment(float process) {
        if (mProgressPoints == null || mProgressPoints.Length < 2) {
            return process;
        }
        int index = 0;
        for (int i = 0; i < mProgressPoints.Length - 1; i++) {
            if (mProgressPoints[i] <= process && mProgressPoints[i + 1] >= process) {
                index = i;
                break;
            }
        }
        SetSegmentRanges(Get_n_max(index) + "," + Get_n_max(index + 1), Get_e_min(index) + "," + Get_e_min(index + 1)
            , Get_e_max(index) + "," + Get_e_max(index + 1), Get_ve_min(index) + "," + Get_ve_min(index + 1)
            , Get_ve_max(index) + "," + Get_ve_max(index + 1), Get_vve_min(index) + "," + Get_vve_min(index + 1));
        return (process - mProgressPoints[index]) / (mProgressPoints[index + 1] - mProgressPoints[index]);
    }
    /// <summary>
    /// Each Get_ accessor returns NaN past the end of its list, so lists shorter than the progress
    /// points act as missing at the end.
    /// </summary>
    private string Get_n_max(int index) {
        if (index < n_max.Length) {
            return n_max[index];
        }
        else {
            return NAN;
        }
    }
    private string Get_e_min(int index) {
        if (index < e_min.Length) {
            return e_min[index];
        }
        else {
            return NAN;
        }
    }
    private string Get_e_max(int index) {
        if (index < e_max.Length) {
            return e_max[index];
        }
        else {
            return NAN;
        }
    }
    private string Get_ve_min(int index) {
        if (index < ve_min.Length) {
            return ve_min[index];
        }
        else {
            return NAN;
        }
    }
    private string Get_ve_max(int index) {
        if (index < ve_max.Length) {
            return ve_max[index];
        }
        else {
            return NAN;
        }
    }
    private string Get_vve_min(int index) {
        if (index < vve_min.Length) {
            return vve_min[index];
        }
        else {
            return NAN;
        }
    }

    //public funcs
    public void SetDefaultDifficulty(DifficultyType dt) {
        mDefaultDifficulty = dt;
        PlayerModelManager.mInstance.mDifficulty = mDefaultDifficulty;
    }

    /// <summary>
    /// Rebuilds thresholds for the default level without touching the shared difficulty or
    /// refilling colors.
    /// </summary>
    public void ApplyDefaultThresholds() {
        mColorThresholds = BuildColorThresholds(mDefaultDifficulty);
    }

    /// <summary>
    /// A process of NaN leaves every list null, and UpdateSegment then returns the process
    /// unchanged. A NaN bound list becomes an array of NaN as long as the progress points.
    /// UpdateSegment(0) loads the first segment's bounds.
    /// </summary>
    public void SetRanges(string _n_max, string _e_min, string _e_max, string _ve_min, string _ve_max, string _vve_min, string process) {
        if (process == NAN) {
            return;
        }
        mProgressPoints = Utils.ParseFloatArray(process.Split(new char[]{',' }));
        n_max = new string[mProgressPoints.Length];
        if (_n_max != NAN) {
            n_max = _n_max.Split(new char[]{',' });
        }
        else {
            for (int i = 0; i < mProgressPoints.Length; ++i) {
                n_max[i] = NAN;
            }
        }
        e_min = new string[mProgressPoints.Length];
        if (_e_min != NAN) {
            e_min = _e_min.Split(new char[]{',' });
        }
        else {
            for (int i = 0; i < mProgressPoints.Length; ++i) {
                e_min[i] = NAN;
            }
        }
        e_max = new string[mProgressPoints.Length];
        if (_e_max != NAN) {
            e_max = _e_max.Split(new char[]{',' });
        }
        else {
            for (int i = 0; i < mProgressPoints.Length; ++i) {
                e_max[i] = NAN;
            }
        }
        ve_min = new string[mProgressPoints.Length];
        if (_ve_min != NAN) {
            ve_min = _ve_min.Split(new char[]{',' });
        }
        else {
            for (int i = 0; i < mProgressPoints.Length; ++i) {
                ve_min[i] = NAN;
            }
        }
        ve_max = new string[mProgressPoints.Length];
        if (_ve_max != NAN) {
            ve_max = _ve_max.Split(new char[]{',' });
        }
        else {
            for (int i = 0; i < mProgressPoints.Length; ++i) {
                ve_max[i] = NAN;
            }
        }
        vve_min = new string[mProgressPoints.Length];
        if (_vve_min != NAN) {
            vve_min = _vve_min.Split(new char[]{',' });
        }
        else {
            for (int i = 0; i < mProgressPoints.Length; ++i) {
                vve_min[i] = NAN;
            }
        }
        UpdateSegment(0);
    }

    /// <summary>
    /// Each argument is begin,end for one bound, parsed as floats. A NaN,NaN pair keeps whatever
    /// value that bound already had from an earlier segment.
    /// </summary>
    public void SetSegmentRanges(string n_max, string e_min, string e_max, string ve_min, string ve_max, string vve_min) {
        float[] splits = null;
        if (n_max != NAN + "," + NAN) {
            splits = Utils.ParseFloatArray(n_max.Split(new char[] { ',' }));
            mRangeBegin[0].max = splits[0];
            mRangeEnd[0].max = splits[1];
        }
        if (e_min != NAN + "," + NAN) {
            splits = Utils.ParseFloatArray(e_min.Split(new char[] { ',' }));
            mRangeBegin[1].min = splits[0];
            mRangeEnd[1].min = splits[1];
        }
        if (e_max != NAN + "," + NAN) {
            splits = Utils.ParseFloatArray(e_max.Split(new char[] { ',' }));
            mRangeBegin[1].max = splits[0];
            mRangeEnd[1].max = splits[1];
        }
        if (ve_min != NAN + "," + NAN) {
            splits = Utils.ParseFloatArray(ve_min.Split(new char[] { ',' }));
            mRangeBegin[2].min = splits[0];
            mRangeEnd[2].min = splits[1];
        }
        if (ve_max != NAN + "," + NAN) {
            splits = Utils.ParseFloatArray(ve_max.Split(new char[] { ',' }));
            mRangeBegin[2].max = splits[0];
            mRangeEnd[2].max = splits[1];
        }
        if (vve_min != NAN + "," + NAN) {
            splits = Utils.ParseFloatArray(vve_min.Split(new char[] { ',' }));
            mRangeBegin[3].min = splits[0];
            mRangeEnd[3].min = splits[1];
        }
    }

    /// <summary>
    /// Lerp uses the position within the segment, and Mathf.Lerp clamps t to 0..1.
    /// </summary>
    private void UpdateRanges(float progress) {
        float segmentProgress = UpdateSegment(progress);
        for (int i = 0; i < mRange.Length; ++i) {
            mRange[i].min = UnityEngine.Mathf.Lerp(mRangeBegin[i].min, mRangeEnd[i].min, segmentProgress);
            mRange[i].max = UnityEngine.Mathf.Lerp(mRangeBegin[i].max, mRangeEnd[i].max, segmentProgress);
        }
    }

    /// <summary>
    /// During IsInSugaCrashTime the level is pinned to Normal. Otherwise it moves at most one step
    /// per call: at level 1 with range 0.3..0.6, a value of 0.7 moves to level 2 and 0.2 moves to
    /// level 0.
    /// </summary>
    public void RefreshDifficulty() {
        if (GameLogic.Singleton != null && GameLogic.Singleton.IsInSugaCrashTime()) {
            SetDifficulty(DifficultyType.Normal);
            return;
        }
        DifficultyType nowType = PlayerModelManager.mInstance.mDifficulty;
        int r = (int)nowType;

        UpdateRanges(mProgress.GetResourceProcess());

        float v = mProgress.GetValue();

        if (v > mRange[r].max) {
            nowType = (DifficultyType)(r + 1);
        }
        else if (v < mRange[r].min) {
            nowType = (DifficultyType)(r - 1);
        }
        if (nowType != PlayerModelManager.mInstance.mDifficulty) {
            SetDifficulty(nowType);
        }
    }

    /// <summary>
    /// Skipped when the level is unchanged and thresholds exist. Otherwise the shared difficulty,
    /// the thresholds and the game's color pool are all updated together.
    /// </summary>
    public void SetDifficulty(DifficultyType new_type) {
        if (new_type != PlayerModelManager.mInstance.mDifficulty || mColorThresholds == null) {
            PlayerModelManager.mInstance.mDifficulty = new_type;
            mColorThresholds = BuildColorThresholds(new_type);
            if (GameLogic.Singleton != null) {
                GameLogic.Singleton.RefillColorPool(false);
            }
        }
    }

    /// <summary>
    /// Nulling the thresholds forces SetDifficulty to rebuild and refill even if the shared level
    /// already equals the default.
    /// </summary>
    public void ResetDifficulty() {
        mColorThresholds = null;
        SetDifficulty(mDefaultDifficulty);
    }

    /// <summary>
    /// Colors before the last three take weight colors[0]; the running sums are scaled so the last
    /// is about 10000. For three colors at index 2, weights 1, 0.6 and 0.4 sum to 1, 1.6 and 2.0,
    /// and times 5000 give about 5000, 8000 and 10000. With fewer than three colors maxBack is
    /// negative and the leading weights are skipped. A null stage returns null.
    /// </summary>
    protected int[] BuildColorThresholds(DifficultyType d) {
        if (GlobalVars.CurStageData == null) {
            return null;
        }

        int[] allProcess = null;
        if (mColorWeights != null) {
            float numDistance = 0f;
            float[] ret = new float[GlobalVars.CurStageData.ColorCount];
            float[] colors = mColorWeights[(int)d];
            int maxBack = ret.Length - colors.Length;
            for (int i = 0; i < ret.Length; i++) {
                if (i >= maxBack) {
                    numDistance += colors[i - maxBack];
                } else {
                    numDistance += colors[0];
                }
                ret[i] = numDistance;
            }
            float multiplier = (10000f / numDistance);
            allProcess = new int[ret.Length];
            string debugStr = string.Empty;
            for (int i = 0; i < ret.Length; i++) {
                allProcess[i] = (int)(ret[i] * multiplier);
                debugStr += ret[i].ToString() + " ";
            }
        }
        return allProcess;
    }

    /// <summary>
    /// Gives each color's band width relative to the first band; 5000,8000,10000 give 1, 0.6 and
    /// 0.4. Any exception, such as null thresholds, returns null.
    /// </summary>
    public float[] GetColorRatios() {
        try {
            float[] ret = new float[GlobalVars.CurStageData.ColorCount];
            ret[0] = 1;
            for (int i = 1; i < ret.Length; i++) {
                ret[i] = (float)(mColorThresholds[i] - mColorThresholds[i - 1]) / (float)mColorThresholds[0];
            }
            return ret;
        }
        catch (System.Exception) {
            return null;
        }
    }

    /// <summary>
    /// Gives each band as a fraction of the last threshold, so 5000,8000,10000 give 0.5, 0.3 and
    /// 0.2.
    /// </summary>
    public float[] GetColorDistribution() {
        float[] ret = new float[GlobalVars.CurStageData.ColorCount];
        ret[0] = (float)mColorThresholds[0] / (float)mColorThresholds[mColorThresholds.Length - 1];
        for (int i = 1; i < ret.Length; i++) {
            ret[i] = (float)(mColorThresholds[i] - mColorThresholds[i - 1]) / (float)mColorThresholds[mColorThresholds.Length - 1];
        }
        return ret;
    }

    /// <summary>
    /// One row of three weights per difficulty index, applied to the last three colors of a stage.
    /// </summary>
    protected float[][] GetColorWeights() {
        float[][] ret = new float[][] {
                new float[]{1f,1f,1f},
                new float[]{1f,1f,0.5f},
                new float[]{1f,0.6f,0.4f},
                new float[]{1f,0.2f,0.2f}
        };

        return ret;
    }

    /// <summary>
    /// Formats the interpolated range for the current shared difficulty.
    /// </summary>
    public string GetDebugRange() {
        return "[" + mRange[(int)PlayerModelManager.mInstance.mDifficulty].min.ToString() + "," + mRange[(int)PlayerModelManager.mInstance.mDifficulty].max.ToString() + "]";
    }
}

/// <summary>
/// One static list for the whole program; Load appends, so loading twice adds duplicates and Get
/// still finds the first. Each config value is eight space-separated words: difficulty name, six
/// bound lists and the progress points. Keys starting with // are skipped, and fewer words or an
/// unknown difficulty name throw.
/// </summary>
public class TacticLibrary {
    static List<PlayerTactic> mTactics = new List<PlayerTactic>();

    public static void Load(string file) {
        ConfigOperator op = new ConfigOperator(file);
        op.Read();
        string[] keys = op.GetKeys();
        foreach (string key in keys) {
            if (key.StartsWith("//")) {
                continue;
            }
            string[] val = op.GetStringValue(key).Split(new char[]{' '});

            PlayerTactic tactic = new PlayerTactic(key);
            tactic.SetDefaultDifficulty((DifficultyType)System.Enum.Parse(typeof(DifficultyType), val[0]));

            tactic.SetRanges(val[1], val[2], val[3], val[4], val[5], val[6], val[7]);

            mTactics.Add(tactic);
        }
    }

    //get
    public static PlayerTactic Get(string name) {
        for (int i = 0; i < mTactics.Count; i++) {
            if (mTactics[i].mName == name) {
                return mTactics[i];
            }
        }
        return mTactics[0];
    }

    /// <summary>
    /// Names come back in load order.
    /// </summary>
    public static string[] GetNames() {
        List<string> ret = new List<string>();
        for (int i = 0; i < mTactics.Count; i++) {
            ret.Add(mTactics[i].mName);
        }
        return ret.ToArray();
    }
}
