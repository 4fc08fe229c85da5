/*
 * Decides which PlayerTactic drives the current stage and keeps per-tactic failure statistics in
 * PlayerPrefs. All callers share one lazily created instance through mInstance. Init loads the
 * tactic table and the stored statistics. After that, OnEnterStage, AfterInitStageLayout or
 * OnCurrentStageFtueFinished pick a tactic through SetTacticActive, and OnExitStage drops it
 * unless ForceTactic pinned it. While a tactic is active inside a stage, GetColorIndex maps random
 * numbers through its thresholds. OnStageFailed and OnStageSucceed update LMN and the counters
 * only when the stage is the farthest one reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cytara.Utility;

public class PlayerModelManager {
    /// <summary>
    /// Created on first access; the manager and PlayerTactic both reach the shared state through
    /// this property rather than through separate instances.
    /// </summary>
    private static PlayerModelManager _mInstance = null;
    public static PlayerModelManager mInstance {
        get 
        {
            if (_mInstance == null)
            {
                _mInstance = new PlayerModelManager();
            }
            return _mInstance;
        }
    }

    /// <summary>
    /// Read once when the instance is created; ApplyAnalyticsKeys uses its last five characters.
    /// </summary>
    public string mMachineID = SystemInfo.deviceUniqueIdentifier;
    /// <summary>
    /// Set by OnEnterStage; OnStageSucceed and OnStageFailed do nothing unless it is true.
    /// </summary>
    private bool mIsFarthestStage;
    /// <summary>
    /// Shared with PlayerTactic, which writes it in SetDefaultDifficulty and SetDifficulty and uses
    /// it as the index into its ranges.
    /// </summary>
    public DifficultyType mDifficulty;
    public PlayerTactic mTactic;
    /// <summary>
    /// True between OnEnterStage and OnExitStage; GetColorIndex and RefreshTactic only use the
    /// tactic while it is set.
    /// </summary>
    private bool mIsEnterStage;
    /// <summary>
    /// Set by ForceTactic; it keeps mTactic alive across OnExitStage and makes OnEnterStage reuse
    /// it instead of choosing one.
    /// </summary>
    private bool mIsTacticForced;
    private bool isServerSynced;

    // GATactic Count
    private Dictionary<int, GATacticData> mGATacticFailCount = new Dictionary<int, GATacticData>();
    /// <summary>
    /// PlayerPrefs key under which SaveGATacticFailCount writes the whole dictionary, keyed by
    /// tactic number, as one string.
    /// </summary>
    private string GA_TACTIC_FAILCOUNT = "GA_TACTIC_FAILCOUNT";

    /// <summary>
    /// Statistics for one tactic number. game_count counts failures, and rest_rate is a running
    /// mean of GetRestOfTarget over rest_rate_count samples.
    /// </summary>
    public class GATacticData
    {
        public int game_count;
        public int rest_rate_count;
        public float rest_rate;

        public GATacticData()
        {
            game_count = 0;
            rest_rate_count = 0;
            rest_rate = 0;
        }

        public GATacticData(int _game_count, int _rest_rate_count, float _rest_rate)
        {
            game_count = _game_count;
            rest_rate = _rest_rate;
            rest_rate_count = _rest_rate_count;
        }

        /// <summary>
        /// Writes game_count,rest_rate_count,rest_rate with invariant culture, the field order and
        /// culture LoadGATacticFailCount parses back. SaveGATacticFailCount calls it on a
        /// GATacticData variable, so this method is used there rather than object.ToString.
        /// </summary>
        public string ToString()
        {
            return game_count.ToString() + "," + rest_rate_count + "," + rest_rate.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// TacticLibrary must be loaded before any SetTacticActive call can look tactics up. When
    /// CheckComebackReset has just reset LMN after seven or more days away, the stored LMN state is
    /// not loaded over it. A second call with stored statistics throws, because
    /// LoadGATacticFailCount uses Dictionary.Add on keys already present.
    /// </summary>
    public void Init()
    {
        TacticLibrary.Load("TacticConfig");
        if (!CheckComebackReset())
        {
            LMN.Singleton().Load();
        }
        mIsFarthestStage = false;
        LMN.Singleton().LoadFailLog();
        LoadGATacticFailCount();
    }

    /// <summary>
    /// Has no body; calling it does nothing.
    /// </summary>
    public void SendModelListRequest() {
    }

    /// <summary>
    /// mIsFarthestStage is computed first so it holds even on the early returns. The method returns
    /// false exactly when a tactic was applied here, either a forced one reset to its defaults or a
    /// newly activated one, and returns true otherwise.
    /// </summary>
    public bool OnEnterStage() {
        mIsEnterStage = true;
        mIsFarthestStage = StageData.GetFarthestStage() == GlobalVars.CurStageData.mConfigFile;
        if (GameLogic.Singleton.IsInFTUE() && GlobalVars.CurStageData.Seed != 0)
        {
            return true;
        }
        // A forced tactic keeps its identity but restarts from its default difficulty, which
        // rebuilds thresholds and refills the color pool.
        if (mIsTacticForced) {
            mTactic.ApplyDefaultThresholds();
            mTactic.ResetDifficulty();
            return false;
        }
        // Special layouts get no tactic here; AfterInitStageLayout can activate one once the
        // layout exists.
        if (!GlobalVars.CurStageData.IsSpecialLayout) {
            SetTacticActive(true);
            return false;
        }
        return true;
    }
    public void OnExitStage() {
        if (!mIsTacticForced) {
            mTactic = null;
        }
        mIsEnterStage = false;
    }
    /// <summary>
    /// The tactic number is the suffix after TestTactic; for example TestTactic10 gives 10, and
    /// int.Parse throws if the suffix is not digits. SendGATactic must read the counts before
    /// ClearGATacticFailCount zeroes them.
    /// </summary>
    public void OnStageSucceed() {
        if (mIsFarthestStage) {
            LMN.Singleton().OnPassStage();
            if (mTactic == null)
            {
                return;
            }
            int TacticNum = int.Parse(mTactic.mName.Substring("TestTactic".Length));
            SendGATactic(TacticNum);
            ClearGATacticFailCount();
        }
    }

    /// <summary>
    /// Reports fixed tactic groups under keys of the form Stage&lt;n&gt;:FirstSucceed:T&lt;k&gt;.
    /// Tactics 2 to 7 get WinCount, TotalCount and GameTargetLeft; 9 to 12 get FailCount instead of
    /// WinCount; other numbers are not reported. For example, passing with tactic 3 after four
    /// stored failures with it gives T3 WinCount 1 and TotalCount 5, and every other listed tactic
    /// gets WinCount 0.
    /// </summary>
    private void SendGATactic(int tactic_when_pass)
    {
        int[] PassTarget = { 2, 3, 4, 5, 6, 7 };
        for (int i = 0; i < PassTarget.Length; ++i)
        {
            int win_count = tactic_when_pass == PassTarget[i] ? 1 : 0;
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + PassTarget[i] + "WinCount " + (win_count));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + PassTarget[i] + "TotalCount " + (win_count + mInstance.GetGATacticFailCount(PassTarget[i])));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + PassTarget[i] + "GameTargetLeft " + (mInstance.GetGATacticTargetLeft(PassTarget[i])));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + PassTarget[i] + "WinCount", (float)win_count);
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + PassTarget[i] + "TotalCount", (float)(win_count + mInstance.GetGATacticFailCount(PassTarget[i])));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + PassTarget[i] + "GameTargetLeft", mInstance.GetGATacticTargetLeft(PassTarget[i]));
        }

        int[] UnPassTarget = { 9, 10, 11, 12 };
        for (int i = 0; i < UnPassTarget.Length; ++i)
        {
            int win_count = tactic_when_pass == UnPassTarget[i] ? 1 : 0;
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + UnPassTarget[i] + "FailCount " + (mInstance.GetGATacticFailCount(UnPassTarget[i])));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + UnPassTarget[i] + "TotalCount " + (win_count + mInstance.GetGATacticFailCount(UnPassTarget[i])));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + UnPassTarget[i] + "GameTargetLeft " + (mInstance.GetGATacticTargetLeft(UnPassTarget[i])));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + UnPassTarget[i] + "FailCount", (float)mInstance.GetGATacticFailCount(UnPassTarget[i]));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + UnPassTarget[i] + "TotalCount", (float)(win_count + mInstance.GetGATacticFailCount(UnPassTarget[i])));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + UnPassTarget[i] + "GameTargetLeft", mInstance.GetGATacticTargetLeft(UnPassTarget[i]));
        }
    }

    /// <summary>
    /// Records are key,game_count,rest_rate_count,rest_rate joined by '|'. The empty-string check
    /// matters because SaveGATacticFailCount writes an empty string for an empty dictionary, and
    /// splitting that would yield one empty record that int.Parse rejects. Malformed records throw.
    /// </summary>
    public void LoadGATacticFailCount()
    {
        if (PlayerPrefs.HasKey(GA_TACTIC_FAILCOUNT))
        {
            string failcount = PlayerPrefs.GetString(GA_TACTIC_FAILCOUNT);
            if (string.IsNullOrEmpty(failcount))
            {
                return;
            }
            string[] counts = failcount.Split(new char[1] { '|' });
            foreach (string count in counts)
            {
                string[] values = count.Split(new char[1] { ',' });
                mGATacticFailCount.Add(int.Parse(values[0]), new GATacticData(int.Parse(values[1]), int.Parse(values[2]), float.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture)));
            }
        }
    }

    /// <summary>
    /// For example, {3: (2,1,0.5)} becomes 3,2,1,0.5. The trailing '|' is trimmed so that the
    /// loader's split produces no empty last record.
    /// </summary>
    public void SaveGATacticFailCount()
    {
        string failcount = string.Empty;
        foreach (int key in mGATacticFailCount.Keys)
        {
            GATacticData value = mGATacticFailCount[key];
            failcount = failcount + key + "," + value.ToString() + "|";
        }
        failcount = failcount.TrimEnd(new char[1] { '|' });
        PlayerPrefs.SetString(GA_TACTIC_FAILCOUNT, failcount);
    }

    /// <summary>
    /// Tactics never failed with return 0 rather than throwing.
    /// </summary>
    public int GetGATacticFailCount(int t)
    {
        if (mGATacticFailCount.ContainsKey(t))
        {
            return mGATacticFailCount[t].game_count;
        }
        return 0;
    }

    public float GetGATacticTargetLeft(int t)
    {
        if (mGATacticFailCount.ContainsKey(t))
        {
            return mGATacticFailCount[t].rest_rate;
        }
        return 0;
    }

    public void ClearGATacticFailCount()
    {
        // Only fields of the stored objects change, not the dictionary, so iterating Keys is
        // allowed; the entries stay present with zero values.
        foreach (int key in mGATacticFailCount.Keys)
        {
            mGATacticFailCount[key].game_count = 0;
            mGATacticFailCount[key].rest_rate_count = 0;
            mGATacticFailCount[key].rest_rate = 0;
        }
        SaveGATacticFailCount();
    }

    /// <summary>
    /// LMN is updated and saved whether or not a tactic is active; only the per-tactic statistics
    /// need mTactic.
    /// </summary>
    public void OnStageFailed() {
        if (mIsFarthestStage)
        {
            LMN.Singleton().OnFailStage();
            LMN.Singleton().AddFailLog();
            LMN.Singleton().Save();
            if (mTactic == null)
            {
                return;
            }

            int TacticNum = int.Parse(mTactic.mName.Substring("TestTactic".Length));
            //总通关次数 总失败次数计算（TacticData)
            if (!mGATacticFailCount.ContainsKey(TacticNum))
            {
                mGATacticFailCount.Add(TacticNum, new GATacticData());
            }
            // Every failure counts toward game_count, while rest_rate takes only the failures that
            // pass the progress check below.
            mGATacticFailCount[TacticNum].game_count += 1;

            //关卡剩余平均进度
            if (mTactic.mProgress.GetResourceProcess() > 0.2f)
            {
                // Incremental mean: for example, a mean of 0.5 over 2 failures plus a new value of
                // 0.8 gives (2*0.5+0.8)/3 = 0.6. Only failures with GetResourceProcess() above 0.2 are
                // counted.
                mGATacticFailCount[TacticNum].rest_rate = (mGATacticFailCount[TacticNum].rest_rate_count * mGATacticFailCount[TacticNum].rest_rate + mTactic.mProgress.GetRestOfTarget()) / (mGATacticFailCount[TacticNum].rest_rate_count + 1);
                // Incremented after the mean, because the formula needs the old sample count.
                mGATacticFailCount[TacticNum].rest_rate_count += 1;
            }
            // Saved on each failure, so the counts survive the app closing before the stage is
            // passed.
            SaveGATacticFailCount();
        }
    }

    /// <summary>
    /// Does nothing when the state already matches. On a stage already passed, Random.Range(0,
    /// 1000) yields 0 to 999 and mod 5 picks among 2, 3, 4, 8 and 10; for example 637 % 5 = 2
    /// selects TestTactic4. Otherwise LMN decides between its fail and pass tactic names.
    /// TacticLibrary.Get returns the first loaded tactic for an unknown name.
    /// </summary>
    public void SetTacticActive(bool is_active) {
        if (IsTacticActive() == is_active) {
            return;
        }
        if (!is_active) {
            mTactic = null;
            return;
        }
        if (GlobalVars.CurStageData.IsPassed())
        {
            int[] choice = { 2, 3, 4, 8, 10 };
            var choiceIndex = choice[UnityEngine.Random.Range(0, 1000) % choice.Length];
            mTactic = TacticLibrary.Get("TestTactic" + choiceIndex);
            mTactic.ApplyDefaultThresholds();
            mTactic.ResetDifficulty();
            return;
        }
        mTactic = TacticLibrary.Get(LMN.Singleton().IsFailTactic() ? LMN.Singleton().GetFailTactic() : LMN.Singleton().GetPassTactic());
        if (mTactic == null)
        {
            mTactic = TacticLibrary.Get("TestTactic1");
        }
        mTactic.ResetDifficulty();
    }

    /// <summary>
    /// Covers stages where OnEnterStage skipped activation. The random generator is reset only
    /// after the tactic is in place.
    /// </summary>
    public void AfterInitStageLayout()
    {
        if (!IsTacticActive() && !GameLogic.Singleton.IsInFTUE())
        {
            SetTacticActive(true);
            GameLogic.Singleton.ResetRandom();
        }
    }

    /// <summary>
    /// Activates a tactic once the stage's own tutorial is over, if none is active yet.
    /// </summary>
    public void OnCurrentStageFtueFinished() {
        if (!IsTacticActive()) {
            SetTacticActive(true);
        }
    }

    public bool IsTacticActive() {
        return mTactic != null;
    }

    /// <summary>
    /// Skipped outside a stage, while the current stage still has unfinished tutorial steps
    /// (StageFTUEFinished below CurStageNum with a non-empty FTUEMap), or with no tactic.
    /// </summary>
    public void RefreshTactic() {
        if (!mIsEnterStage) {
            return;
        }
        if (GlobalVars.StageFTUEFinished < GlobalVars.CurStageNum && GlobalVars.CurStageData.FTUEMap.Count > 0) {
            return;
        }
        if (mTactic == null) {
            return;
        }
        mTactic.RefreshDifficulty();
    }

    /// <summary>
    /// Same refresh as RefreshTactic but without the stage and tutorial checks.
    /// </summary>
    public void RefreshD() {
        if (mTactic == null) {
            return;
        }
        mTactic.RefreshDifficulty();
    }

    //service
    private void ApplyAnalyticsKeys(List<MachineIDSpace> kii_test_sections) {
        int mMachineIDValue = 0;
        if (mMachineID.Length >= 5) {
            mMachineIDValue = (Int32.Parse(mMachineID.Substring(mMachineID.Length - 5, 5), System.Globalization.NumberStyles.HexNumber) % 10000);
        }
        foreach (MachineIDSpace Instance in kii_test_sections) {
            if (Instance.Min <= mMachineIDValue && mMachineIDValue <= Instance.Max) {
                if (ReleaseSetting.Instance().IsRelease) {
                    GA.SettingsGA.SetKeys(Instance.GAKey_game, Instance.GAKey_secret);
                }
                break;
            }
        }
    }

    // game logic
    public int GetColorIndex(int random) {
        if (mTactic != null && mIsEnterStage) {
            int[] thresholds = mTactic.mColorThresholds;
            if (thresholds != null) {
                for (int i = 0; i < thresholds.Length; i++) {
                    if (random <= thresholds[i]) {
                        return i;
                    }
                }
            }
            return 0;
        }
        return random % GlobalVars.CurStageData.ColorCount;
    }

    /// <summary>
    /// Reads a JSON array from Resources PlayerModelConfig/&lt;filename&gt;. An empty name or a
    /// missing asset gives an empty list. Any parse error ends the loop silently but keeps the
    /// sections already added.
    /// </summary>
    private List<MachineIDSpace> LoadMachineIDSpaces(string filename) {
        List<MachineIDSpace> ids = new List<MachineIDSpace>();
        TextAsset mConfigText = null;
        if (filename != string.Empty) {
            mConfigText = Resources.Load("PlayerModelConfig/" + filename) as TextAsset;
        }
        if (mConfigText == null) {
            return ids;
        }
        string content = mConfigText.text;
        try {
            ArrayList nl = (ArrayList)JSON.JsonDecode(content);
            foreach (Hashtable idsection in nl) {
                MachineIDSpace k = new MachineIDSpace();
                k.GAKey_game = idsection["GAKey_game"].ToString();
                k.GAKey_secret = idsection["GAKey_secret"].ToString();
                k.Max = Int32.Parse(idsection["Max"].ToString());
                k.Min = Int32.Parse(idsection["Min"].ToString());
                k.StageChooserListName = idsection["StageChooserListName"].ToString();
                ids.Add(k);
            }
        }
        catch (Exception) {
        }
        return ids;
    }

    /// <summary>
    /// Thresholds are not reset here; OnEnterStage does that for a forced tactic.
    /// </summary>
    public void ForceTactic(string t) {
        mIsTacticForced = true;
        mTactic = TacticLibrary.Get(t);
    }

    public void ClearForcedTactic() {
        mIsTacticForced = false;
        mTactic = null;
    }

    /// <summary>
    /// Positive side adds 5 to the fail count at HeadStagePos; any other side subtracts 3, floored
    /// at 0, so 2 becomes 0.
    /// </summary>
    public void OnBuyItem(int side) {
        if (side > 0) {
            int curFail = StageData.GetFailCount(GlobalVars.HeadStagePos) + 5;
            StageData.SetFailCount(GlobalVars.HeadStagePos, curFail);
        }
        else {
            int curFail = StageData.GetFailCount(GlobalVars.HeadStagePos) - 3;
            if (curFail < 0) {
                curFail = 0;
            }
            StageData.SetFailCount(GlobalVars.HeadStagePos, curFail);
        }
    }

    // days changed
    public bool CheckComebackReset() {
        if (GlobalVars.ComebackDays >= 7) {
            LMN.Singleton().Reset(StageData.GetFarthestStage(), GlobalVars.ComebackDays);
            LMN.Singleton().SetCurStagePass();
            return true;
        }
        return false;
    }

    public void ForceRefreshLMN(int stage) {
        LMN.Singleton().Reset("Level" + stage, 0);
    }

    /// <summary>
    /// The checks run in order and only the first that matches counts a ValidBuy. Paid coins drop
    /// by 60 and can go below zero. Otherwise the first three purchases count, with FBCount going
    /// 0, 1, 2 to 3. Otherwise a single purchase with gold under 60 counts, and the NFS key then
    /// blocks this case for good. Any other purchase changes nothing.
    /// </summary>
    public void OnBuyHearts() {
        int fbCount = 0;
        if (PlayerPrefs.HasKey("FBCount")) {
            fbCount = PlayerPrefs.GetInt("FBCount");
        }
        bool noFack = true;
        if (PlayerPrefs.HasKey("NFS")) {
            noFack = false;
        }
        //增加一个100%成功率的情况
        if (DataManager.Instance.PaidCoins > 0)
        {
            LMN.Singleton().OnModify(LMN.ModifyType.ValidBuy);
            DataManager.Instance.PaidCoins = DataManager.Instance.PaidCoins - 60;
        }
        else if (fbCount <= 2) {
            PlayerPrefs.SetInt("FBCount", fbCount + 1);
            LMN.Singleton().OnModify(LMN.ModifyType.ValidBuy);
        }
        else if (DataManager.Instance.Gold < 60 && noFack) {
            PlayerPrefs.SetInt("NFS", 1);
            LMN.Singleton().OnModify(LMN.ModifyType.ValidBuy);
        }
    }

    public void OnBuy5Steps() {
    }

    public int FailCountInLastSeconds(long seconds) {
        return LMN.Singleton().GetFailCountInLastSeconds(seconds);
    }

    /// <summary>
    /// Runs only for the first sync in a session; comeback days are refreshed before the reset
    /// check reads them.
    /// </summary>
    public void OnServerTimeSync() {
        if (!isServerSynced) {
            isServerSynced = true;
            CapsApplication.RefreshCombackDays();
            CheckComebackReset();
        }
    }
}

/// <summary>
/// Holds references to UI widgets and a GameObject, with no behavior of its own.
/// </summary>
public class ArchivementBoard
{
    public UILabel nameLabel;
    public UILabel progressLabel;
    public UILabel discribeLabel;
    public UILabel coinNumber;
    public UISprite finished;
    public UISprite unfinish;
    public UISprite end;
    public UIButton ArcBtn;
    public UIButton m_facebookBtn;
    public UILabel collected;
    public GameObject obj;
}
