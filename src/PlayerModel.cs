/*
 * Tracks player progress in PlayerPrefs and picks and reports the difficulty tactic for each
 * stage. One shared instance is initialised once and then driven by stage events.
 * BeforeInitStageLayout and AfterInitStageLayout choose or reuse a tactic. OnStageFail and
 * OnStagePass update the persisted per-tactic failure statistics, and a first pass on the farthest
 * stage reports them as analytics events and clears them. Several PlayerPrefs counters for
 * purchases, payments and pass times build up between passes and are reset by that same report.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GA;
using System.Linq;
using GA.X.Json;

public class PlayerModel
{
    private static string WANT_TO_PURCHASE_COUNT = "WantToPurchaseCount";
    /// <summary>
    /// A missing key reads as 0, so the counter starts at zero without being seeded.
    /// </summary>
    private int GetWantToPurchaseCount()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.WANT_TO_PURCHASE_COUNT))
        {
            return 0;
        }

        return PlayerPrefs.GetInt(PlayerModel.WANT_TO_PURCHASE_COUNT);
    }

    private void SetWantToPurchaseCount(int count)
    {
        PlayerPrefs.SetInt(PlayerModel.WANT_TO_PURCHASE_COUNT, count);
    }

    /// <summary>
    /// Read-modify-write on PlayerPrefs: the stored count becomes the current count plus one, for
    /// example 2 becomes 3.
    /// </summary>
    public void AddWantToPurchaseCount()
    {
        PlayerPrefs.SetInt(PlayerModel.WANT_TO_PURCHASE_COUNT, GetWantToPurchaseCount() + 1);
    }

    private static string LAST_PASS_STAGE_TIME = "LastPassStageTime";
    /// <summary>
    /// With no stored value this returns the current time, so the first pass reports an interval of
    /// about zero hours. The stored text is read back with DateTime.Parse, so it must be in a form
    /// that Parse accepts.
    /// </summary>
    private DateTime GetLastPassStageTime()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.LAST_PASS_STAGE_TIME))
        {
            return DateTime.Now;
        }

        string str = PlayerPrefs.GetString(PlayerModel.LAST_PASS_STAGE_TIME);
        return DateTime.Parse(str);
    }

    private void SetLastPassStageTime(DateTime t)
    {
        PlayerPrefs.SetString(PlayerModel.LAST_PASS_STAGE_TIME, t.ToString());
    }

    private static string FIRST_PLAY_TIME = "FirstPlayTime";
    private DateTime GetFirstPlayTime()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.FIRST_PLAY_TIME))
        {
            return DateTime.Now;
        }
        
        string str = PlayerPrefs.GetString(PlayerModel.FIRST_PLAY_TIME);
        return DateTime.Parse(str);
    }

    /// <summary>
    /// Writes only when the key is absent, so the first recorded time is kept across later calls.
    /// </summary>
    public static void SetFirstPlayTime()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.FIRST_PLAY_TIME))
        {
            PlayerPrefs.SetString(PlayerModel.FIRST_PLAY_TIME, DateTime.Now.ToString());
        }
    }

    private static string PAID_HISTORY = "PayHistory";
    public int GetHistoryPaidCount()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.PAID_HISTORY))
        {
            return 0;
        }
       
        return PlayerPrefs.GetInt(PlayerModel.PAID_HISTORY);
    }

    /// <summary>
    /// Adds the given amount to the running total; SendGATactic passes the level's paid count here
    /// just before clearing it.
    /// </summary>
    public void AddHistoryPaidCount(int paid_in_this_level)
    {
        PlayerPrefs.SetInt(PlayerModel.PAID_HISTORY, GetHistoryPaidCount() + paid_in_this_level);
    }

    private static string PAID_IN_THIS_LEVEL = "PaidInThisLevel";
    private int GetPaidInThisLevel()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.PAID_IN_THIS_LEVEL))
        {
            return 0;
        }
       
        return PlayerPrefs.GetInt(PlayerModel.PAID_IN_THIS_LEVEL);
    }

    public void AddPaidInThisLevel()
    {
        PlayerPrefs.SetInt(PlayerModel.PAID_IN_THIS_LEVEL, GetPaidInThisLevel() + 1);
    }

    private void ClearPaidInThisLevel()
    {
        PlayerPrefs.SetInt(PlayerModel.PAID_IN_THIS_LEVEL, 0);
    }

    /// <summary>
    /// Per-tactic failure record: the number of counted failed games, plus a running mean of the
    /// target left at failure and how many samples that mean holds.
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
        /// Serialises as "game_count,rest_rate_count,rest_rate", with the float in invariant
        /// culture so that LoadGATacticFailCount can parse it back regardless of locale.
        /// </summary>
        public string ToString()
        {
            return game_count.ToString() + "," + rest_rate_count + "," + rest_rate.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
    /// <summary>
    /// Keyed by the tactic number that follows the "TestTactic" prefix in a tactic name; it lives
    /// in memory and is mirrored to PlayerPrefs by Save/LoadGATacticFailCount.
    /// </summary>
    private Dictionary<int, GATacticData> mGATacticFailCount = new Dictionary<int, GATacticData>();
    private static string GA_TACTIC_FAILCOUNT = "GA_TACTIC_FAILCOUNT";
    /// <summary>
    /// Parses records of the form "tactic,game_count,rest_rate_count,rest_rate" separated by '|',
    /// for example "3,4,2,0.35|9,1,1,0.8". Each tactic may appear only once and must not already be
    /// in the dictionary, because Add throws on a duplicate key.
    /// </summary>
    public void LoadGATacticFailCount()
    {
        if (!PlayerPrefs.HasKey(PlayerModel.GA_TACTIC_FAILCOUNT))
        {
            return;
        }

        string tacticConfigString = PlayerPrefs.GetString(PlayerModel.GA_TACTIC_FAILCOUNT);
        if (string.IsNullOrEmpty(tacticConfigString))
        {
            return;
        }

        string[] records = tacticConfigString.Split('|');
        foreach(string r in records)
        {
            string[] fields = r.Split(',');
            mGATacticFailCount.Add(int.Parse(fields[0]), new GATacticData(int.Parse(fields[1]), int.Parse(fields[2]), float.Parse(fields[3], System.Globalization.CultureInfo.InvariantCulture)));
        }
    }

    public void SaveGATacticFailCount()
    {
        string tacticConfigString = string.Empty;

        // Each record gets a trailing '|', which is trimmed after the loop; an empty dictionary is
        // saved as an empty string, and the loader skips that.
        foreach(int tactic in mGATacticFailCount.Keys)
        {
            GATacticData gd = mGATacticFailCount[tactic];
            tacticConfigString += tactic.ToString() + ","
                                        + gd.ToString() + "|";
        }

        tacticConfigString = tacticConfigString.TrimEnd('|');
        PlayerPrefs.SetString(PlayerModel.GA_TACTIC_FAILCOUNT, tacticConfigString);
    }

    public int GetGATacticFailCount(int t)
    {
        if (mGATacticFailCount.ContainsKey(t))
        {
            return mGATacticFailCount[t].game_count;
        }

        return 0;
    }

    /// <summary>
    /// Returns the averaged target left at failure, or 0 for a tactic with no record.
    /// </summary>
    public float GetGATacticTargetLeft(int t)
    {
        if (mGATacticFailCount.ContainsKey(t))
        {
            return mGATacticFailCount[t].rest_rate;
        }

        return 0;
    }

    /// <summary>
    /// Zeroes the records instead of removing them, so the keys stay and later reports see 0 for
    /// them.
    /// </summary>
    public void ClearGATacticFailCount()
    {
        foreach(int tactic in mGATacticFailCount.Keys)
        {
            mGATacticFailCount[tactic].game_count = 0;
            mGATacticFailCount[tactic].rest_rate_count = 0;
            mGATacticFailCount[tactic].rest_rate = 0;
        }

        SaveGATacticFailCount();
    }

    /// <summary>
    /// Sends one set of analytics events for the first pass of the farthest stage, then resets the
    /// counters that build up between passes.
    /// </summary>
    private void SendGATactic(int tactic_when_pass)
    {
        // For these tactics the report sends a win flag. TotalCount is that flag plus the stored
        // failure count; for example, passing with tactic 3 after 4 counted failures gives
        // WinCount 1 and TotalCount 5.
        int[] win_count_tactics = new int[]
        {
            2, 3, 4, 5, 6, 7
        };
        for (int i = 0; i < win_count_tactics.Length; i++)
        {
            int win_count = (tactic_when_pass == win_count_tactics[i]) ? 1 : 0;
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + win_count_tactics[i] + "WinCount " + win_count);
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + win_count_tactics[i] + "TotalCount " + (win_count + mInstance.GetGATacticFailCount(win_count_tactics[i])));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + win_count_tactics[i] + "GameTargetLeft " + mInstance.GetGATacticTargetLeft(win_count_tactics[i]));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + win_count_tactics[i] + "WinCount", win_count);
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + win_count_tactics[i] + "TotalCount", win_count + mInstance.GetGATacticFailCount(win_count_tactics[i]));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + win_count_tactics[i] + "GameTargetLeft", mInstance.GetGATacticTargetLeft(win_count_tactics[i]));
        }

        // For these tactics the report sends the failure count itself instead of the win flag, and
        // TotalCount is still the flag plus failures.
        int[] fail_count_tactics = new int[]
        {
            9, 10, 11, 12
        };
        for(int i = 0; i < fail_count_tactics.Length; i++)
        {
            int win_count = (tactic_when_pass == fail_count_tactics[i])? 1: 0;
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + fail_count_tactics[i] + "FailCount " + mInstance.GetGATacticFailCount(fail_count_tactics[i]));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + fail_count_tactics[i] + "TotalCount "+(win_count + mInstance.GetGATacticFailCount(fail_count_tactics[i])));
            Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + fail_count_tactics[i] + "GameTargetLeft " + mInstance.GetGATacticTargetLeft(fail_count_tactics[i]));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + fail_count_tactics[i] + "FailCount", mInstance.GetGATacticFailCount(fail_count_tactics[i]));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + fail_count_tactics[i] + "TotalCount", win_count + mInstance.GetGATacticFailCount(fail_count_tactics[i]));
            GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + fail_count_tactics[i] + "GameTargetLeft", mInstance.GetGATacticTargetLeft(fail_count_tactics[i]));
        }
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastPlay" + GlobalVars.ComebackDays);
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastPlay", GlobalVars.ComebackDays);
        // The time since the previous recorded pass is measured before the stamp is overwritten
        // with now, so this order must be kept.
        DateTime lastClearTime = GetLastPassStageTime();
        TimeSpan ts = DateTime.Now.Subtract(lastClearTime);
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastClear(hour)", (float)ts.TotalHours);
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastClear(hour)" + (float)ts.TotalHours);
        SetLastPassStageTime(DateTime.Now);
        DateTime firstPlayTime = GetFirstPlayTime();
        ts = DateTime.Now.Subtract(firstPlayTime);
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(hour)", (float)ts.TotalHours);
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(days)", (float)ts.TotalDays);
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Coins holden", DataManager.Instance.Gold);
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(hour)" + (float)ts.TotalHours);
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(days)" + (float)ts.TotalDays);
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Coins holden" + DataManager.Instance.Gold);
        // These events send the pre-pass values. The level's payments are then folded into the
        // history and cleared, so the debug lines that follow show the updated history and 0.
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid history", GetHistoryPaidCount());
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid in this level", GetPaidInThisLevel());
        AddHistoryPaidCount(GetPaidInThisLevel());
        ClearPaidInThisLevel();
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid history" + GetHistoryPaidCount());
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid in this level" + GetPaidInThisLevel());
        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Want to purchase", GetWantToPurchaseCount());
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Want to purchase" + GetWantToPurchaseCount());
        SetWantToPurchaseCount(0);

        GA.API.Design.NewEvent("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:FailedBecauseOfScore", Utils.GetPlayerPrefs("FailedBecauseOfScore"));
        Debug.Log("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:FailedBecauseOfScore" + Utils.GetPlayerPrefs("FailedBecauseOfScore"));
        Utils.SetPlayerPerfs("FailedBecauseOfScore", 0);
    }

    public PlayerModel( ){}
    /// <summary>
    /// Read from the device when the instance is constructed; SetStagePlayerModelList parses its
    /// last five characters as hex.
    /// </summary>
    public string mMachineID = SystemInfo.deviceUniqueIdentifier;

    private static PlayerModel _mInstance;
    /// <summary>
    /// Created lazily on first access and shared by all callers.
    /// </summary>
    public static PlayerModel mInstance
    {
        get{
            if (_mInstance == null)
            {
                _mInstance = new PlayerModel();
            }
            return _mInstance;
        }
    }

    /// <summary>
    /// Set by BeforeInitStageLayout; failure logging, statistics and the pass report run only when
    /// this is true.
    /// </summary>
    private bool mIsFarthestStage = false;
    public DifficultyType mDifficultyType = DifficultyType.Normal;
    public DefaultTestTactic mTactic = null;
    /// <summary>
    /// Fraction of the target still left after the last failure; it is reset to 1 on each fail and,
    /// when it is below 0.1 together with lastTactic, that tactic is reused.
    /// </summary>
    public float restTarget = 1;
    public float mLastGameRestTarget = 0;
    public string lastTactic = string.Empty;
    /// <summary>
    /// Fraction of resources left in the last failed game, stored as 1 minus the detector's
    /// resource progress; 1 means none were used.
    /// </summary>
    public float mLastGameRestResource = 1;
    private bool mIsEnterStage = false;

    private bool mIsFixedTactic = false;

    /// <summary>
    /// TacticReader is loaded first so that later GetTactic calls resolve. LMN is loaded from
    /// storage only when TryRefreshLMN did not already reset it after a long absence.
    /// </summary>
    public void Init()
    {
        TacticReader.Load("TacticConfig");
        if( !TryRefreshLMN() )
        {
            LMN.Singleton().Load();
        }
        mIsFarthestStage = false;

        LMN.Singleton().LoadFailLog();
        LoadGATacticFailCount();
        Check2or3Comeback();
    }

    bool isServerSynced = false;
    /// <summary>
    /// Runs its body once per instance: after the server time arrives, the comeback days are
    /// recomputed and the LMN refresh and comeback check are applied again.
    /// </summary>
    public void OnServerTimeSync()
    {
        if (!isServerSynced)
        {
            isServerSynced = true;
            CapsApplication.RefreshCombackDays();
            TryRefreshLMN();
            Check2or3Comeback();
        }
    }

    public void SendModelListRequest()
    {
    }

    /// <summary>
    /// Returns true when the stage's own layout is used (an FTUE stage with a nonzero seed, or a
    /// special layout); otherwise it prepares a tactic and returns false. A fixed tactic is reset
    /// for the current stage instead of a new one being picked.
    /// </summary>
    public bool BeforeInitStageLayout()
    {
        mIsEnterStage = true;
        mIsFarthestStage = StageData.GetFarthestStage() == GlobalVars.CurStageData.mConfigFile;

        
        if( GameLogic.Singleton.IsInFTUE() && GlobalVars.CurStageData.Seed != 0 )
        {
            return true;
        }

        if( mIsFixedTactic )
        {
            mTactic.ResetColorsForCurrentStage();
            mTactic.InitDifficulty();
            return false;
        }

        if (!GlobalVars.CurStageData.IsSpecialLayout)
        {
            // SetTacticActive(true) does nothing if a tactic is already active, so a tactic kept
            // from earlier is not replaced here.
            SetTacticActive( true );
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only right after a failure on the farthest normal stage in which at least half the
    /// resources were used (resource left ≤ 0.5) and some target remained, with no fixed tactic, no
    /// FTUE and no fixed seed.
    /// </summary>
    public bool IsUseMoodLayout()
    {
        if (GlobalVars.CurStageData.IsSpecialLayout)
        {
            return false;
        }

        if (mLastGameRestResource > 0.5f || mLastGameRestTarget <= 0)
        {
            return false;
        }

        if (!mIsFarthestStage)
        {
            return false;
        }

        if (mIsFixedTactic)
        {
            return false;
        }

        if (GameLogic.Singleton.IsInFTUE() || GlobalVars.CurStageData.Seed != 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A fixed tactic survives leaving the stage; any other tactic is dropped so that the next
    /// stage picks a new one.
    /// </summary>
    public void OnExitStage()
    {
        if(!mIsFixedTactic)
        {
            mTactic = null;
        }
        mIsEnterStage = false;
    }

    public void OnStagePass()
    {
        lastTactic = string.Empty;
        if( mIsFarthestStage )
        {
            LMN.Singleton().OnPassStage();

            if (mTactic == null)
            {
                return;
            }

            // The tactic number is the name after the "TestTactic" prefix, for example
            // "TestTactic12" gives 12; int.Parse throws if the rest of the name is not an integer.
            int tactic_when_pass = int.Parse(mTactic.mName.Substring("TestTactic".Length));
            SendGATactic(tactic_when_pass);

            ClearGATacticFailCount();
        }
    }

    public void OnStageFail()
    {
        // Reset first so that a failure off the farthest stage, or without a tactic, leaves no
        // leftover target that could make SetTacticActive reuse lastTactic.
        restTarget = 1;
        if (mIsFarthestStage)
        {
            LMN.Singleton().OnFailStage();
            LMN.Singleton().AddFailLog();
            LMN.Singleton().Save();

            if (mTactic == null)
            {
                return;
            }

            restTarget = mTactic.mDetector.GetRestOfTarget();
            lastTactic = mTactic.mName;
            mLastGameRestTarget = restTarget;
            mLastGameRestResource = 1 - mTactic.mDetector.GetResourceProcess();

            int tactic_when_fail = int.Parse(mTactic.mName.Substring("TestTactic".Length));
            if (!mGATacticFailCount.ContainsKey(tactic_when_fail))
            {
                mGATacticFailCount.Add(tactic_when_fail, new GATacticData());
            }
            // Only failures after more than 20% of resources were used are counted. The mean is
            // updated incrementally: with 2 samples averaging 0.3 and a new rest of 0.6, it
            // becomes (2·0.3+0.6)/3 = 0.4 with 3 samples.
            if (mTactic.mDetector.GetResourceProcess() > 0.2f)
            {
                mGATacticFailCount[tactic_when_fail].game_count++;
                mGATacticFailCount[tactic_when_fail].rest_rate = ((mGATacticFailCount[tactic_when_fail].rest_rate_count * mGATacticFailCount[tactic_when_fail].rest_rate) + mTactic.mDetector.GetRestOfTarget()) / (mGATacticFailCount[tactic_when_fail].rest_rate_count + 1);
                mGATacticFailCount[tactic_when_fail].rest_rate_count++;
            }
            // Saved on every counted failure, so the statistics survive a restart before the next
            // pass.
            SaveGATacticFailCount();

            if (restTarget <= 0.05f)
            {
                LMN.Singleton().OnAlmostPassStage();
            }
        }
    }

    /// <summary>
    /// Turning on an already active tactic, or turning off an inactive one, is a no-op.
    /// </summary>
    public void SetTacticActive(bool is_active)
    {        
        if (GetTacticActive() == is_active)
        {
            return;
        }

        if (!is_active)
        {
            mTactic = null;
            return;
        }

        if (GlobalVars.CurStageData.IsPassed())
        {
            int[] teachable_sections = new int[] { 2, 3, 4, 8, 10 };
			// Random.Range with int arguments gives 0–999, and taking that modulo 5 picks an
			// index, for example 742 % 5 = 2, which selects "TestTactic4".
			int random = teachable_sections[UnityEngine.Random.Range(0, 1000 ) % teachable_sections.Length];
            mTactic = TacticReader.GetTactic("TestTactic" + random);
            mTactic.ResetColorsForCurrentStage();
            mTactic.InitDifficulty();
            return;
        }

        {
            // Priority order: LMN's failure tactic, then the last failed tactic when less than 10%
            // of its target remained, then LMN's pass tactic. An unknown name falls back to
            // "TestTactic1".
            string tactic = string.Empty;
            if (LMN.Singleton().IsFailTactic())
            {
                tactic = LMN.Singleton().GetFailTactic();
            }
            else if (lastTactic != string.Empty && restTarget < 0.1f)
            {
                tactic = lastTactic;
            }
            else
            {
                tactic = LMN.Singleton().GetPassTactic();
            }
            mTactic = TacticReader.GetTactic(tactic);

            if (mTactic == null)
            {
                mTactic = TacticReader.GetTactic("TestTactic1");
            }
            mTactic.InitDifficulty();
        }
    }

    /// <summary>
    /// The last-game values are reset after the layout is built, so a mood layout applies only to
    /// the first stage load after a failure.
    /// </summary>
    public void AfterInitStageLayout()
    {
        if (!GetTacticActive() && !GameLogic.Singleton.IsInFTUE())
        {
            SetTacticActive(true);
            GameLogic.Singleton.ResetRandom();
        }

        mLastGameRestResource = 1;
        mLastGameRestTarget = 0;
    }

    public void OnCurrentStageFtueFinished()
    {
        if (!GetTacticActive())
        {
            SetTacticActive( true );
        }
    }

    public bool GetTacticActive()
    {
        return mTactic != null;
    }

    public void OnProcessChanged()
    {
        if (!mIsEnterStage)
        {
            return;
        }

        // Difficulty is not refreshed while the current stage still has an unfinished FTUE.
        if (GlobalVars.StageFTUEFinished < GlobalVars.CurStageNum
           && GlobalVars.CurStageData.FTUEMap.Count > 0)
        {
            return;
        }

        if (mTactic == null)
        {
            return;
        }

        mTactic.RefreshDifficultyType();
    }

    public void RefreshD()
    {
        if (mTactic == null)
        {
            return;
        }
        mTactic.RefreshDifficultyType();
    }

    /// <summary>
    /// The last five hex characters of the machine ID are reduced modulo 10000, for example "0FFFF"
    /// = 65535 gives 5535. Only the first range that contains the value is used, and keys are set
    /// only in release builds. int.Parse throws if those characters are not hex.
    /// </summary>
    private void SetStagePlayerModelList(List<MachineIDSpace> kii_test_sections)
    {
        int last5_machineID = 0;
        if (mMachineID.Length >= 5)
        {
            last5_machineID = int.Parse(mMachineID.Substring(mMachineID.Length - 5, 5), System.Globalization.NumberStyles.HexNumber) % 10000;
        }

		foreach( MachineIDSpace mid in kii_test_sections )
        {
            if (mid.Min <= last5_machineID && last5_machineID <= mid.Max )
            {
                if (ReleaseSetting.Instance().IsRelease)
                {
                    SettingsGA.SetKeys(mid.GAKey_game, mid.GAKey_secret);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Inside a stage with a tactic, this returns the first index whose section value is at least
    /// random, for example {30,60,100} with 45 gives 1. It returns 0 when no value matches or there
    /// are no sections. Outside that case it wraps, for example 17 % 5 colours gives 2.
    /// </summary>
    public int GetColorIndex(int random)
    {
        if (mTactic != null && mIsEnterStage)
        {
            int[] colors = mTactic.mIntColorSections;
            if (colors != null)
            {
                for (int i = 0; i < colors.Length; i++)
                {
                    if (random <= colors[i])
                        return i;
                }
            }
            return 0;
        }
        else
        {
            return random % GlobalVars.CurStageData.ColorCount;
        }
    }

    /// <summary>
    /// Returns an empty list for an empty filename or a missing resource. Any parse exception is
    /// swallowed, and entries added before the failure stay in the list.
    /// </summary>
    private List<MachineIDSpace> ParseMachineIDSpace(string filename)
    {
        List<MachineIDSpace> mids = new List<MachineIDSpace>();

        TextAsset ta = null;
        if (filename != System.String.Empty)
        {
            ta = Resources.Load("PlayerModelConfig/" + filename) as TextAsset;
        }

        if (ta == null)
        {
            return mids;
        }

        string file_content = ta.text;
        try
        {
            ArrayList config_json = JSON.JsonDecode(file_content) as ArrayList;

            foreach (Hashtable rule_json in config_json)
            {
                MachineIDSpace mids_obj = new MachineIDSpace();
                mids_obj.GAKey_game = rule_json["GAKey_game"].ToString();
                mids_obj.GAKey_secret = rule_json["GAKey_secret"].ToString();
                mids_obj.Max = int.Parse(rule_json["Max"].ToString());
                mids_obj.Min = int.Parse(rule_json["Min"].ToString());
                mids_obj.StageChooserListName = rule_json["StageChooserListName"].ToString();

                mids.Add(mids_obj);
            }
        }
        catch (Exception)
        {
        }
        return mids;
    }

    /// <summary>
    /// While fixed, the tactic is kept on stage exit and reused in BeforeInitStageLayout, and mood
    /// layouts are turned off; DisableFixedTactic undoes both.
    /// </summary>
    public void SetFixedTactic(string t)
    {
        mIsFixedTactic = true;
        mTactic = TacticReader.GetTactic(t);
    }

    public void DisableFixedTactic()
    {
        mIsFixedTactic = false;
        mTactic = null;
    }

    /// <summary>
    /// A positive side adds 5 to the stage's stored fail count; any other value subtracts 3 with a
    /// floor at 0, for example 2 becomes 0.
    /// </summary>
    public void OnBuyItem(int side)
    {
        if (side > 0)
        {
            int count = StageData.GetFailCount(GlobalVars.CurStageNum) + 5;
            StageData.SetFailCount(GlobalVars.CurStageNum, count);
        }
        else
        {
            int count = StageData.GetFailCount(GlobalVars.CurStageNum) - 3;
            if (count < 0)
            {
                count = 0;
            }
            StageData.SetFailCount(GlobalVars.CurStageNum, count);
        }
    }

    /// <summary>
    /// After 7 or more comeback days, LMN is rebuilt from the farthest stage and marked passed.
    /// Returning true tells Init to skip loading the saved LMN state.
    /// </summary>
    public bool TryRefreshLMN( )
    {
        if (GlobalVars.ComebackDays >= 7)
        {
            LMN.Singleton().Reset(StageData.GetFarthestStage(), GlobalVars.ComebackDays);
            LMN.Singleton().SetCurStagePass();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Because the first branch catches 2 and 3, 2–3 days give SmallBack and 4–6 days give BigBack;
    /// other values change nothing.
    /// </summary>
    public void Check2or3Comeback()
    {
        if (GlobalVars.ComebackDays >= 2 && GlobalVars.ComebackDays < 4)
        {
            LMN.Singleton().OnModify(LMN.ModifyType.SmallBack);
        }
        else if (GlobalVars.ComebackDays >= 3 && GlobalVars.ComebackDays < 7)
        {
            LMN.Singleton().OnModify(LMN.ModifyType.BigBack);
        }
    }

    public void ForceRefreshLMN(int stage)
    {
        LMN.Singleton().Reset("Level" + stage, 0);
    }

    /// <summary>
    /// With paid coins, every purchase counts and deducts 60. Without them, the first three
    /// purchases count (FBCount 0, 1, 2), and after that one more counts only while gold is below
    /// 60 and the NFS flag is unset, which it then sets.
    /// </summary>
    public void OnBuyHearts()
    {
        int fb_count = 0;
        if (PlayerPrefs.HasKey("FBCount"))
        {
            fb_count = PlayerPrefs.GetInt("FBCount");
        }
        
        bool nfs = true;
        if (PlayerPrefs.HasKey("NFS"))
        {
            nfs = false;
        }

        if (DataManager.Instance.PaidCoins > 0)
        {
            LMN.Singleton().OnModify(LMN.ModifyType.ValidBuy);
            DataManager.Instance.PaidCoins -= 60;
        }
        else
        {
            if (fb_count <= 2)
            {
                PlayerPrefs.SetInt("FBCount", fb_count + 1);
                LMN.Singleton().OnModify(LMN.ModifyType.ValidBuy);
            }
            else
            {
                if (DataManager.Instance.Gold < 60 && nfs == true)
                {
                    PlayerPrefs.SetInt("NFS", 1);
                    LMN.Singleton().OnModify(LMN.ModifyType.ValidBuy);
                }
            }
        }
    }

    public void OnBuy5Steps()
    {
    }

    public int GetFailCountInLastSeconds(long seconds)
    {
        return LMN.Singleton().GetFailCountInLastSeconds(seconds);
    }
}
