using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide state: the flow, stage progress, hearts, the player and the callbacks that windows
/// share. Progress and hearts are read back from SaveDataInJson the first time anything here is
/// used. Stages are numbered from 1; the stage arrays are indexed by stage - 1.
/// </summary>
public class GlobalVars
{
    public static TAppFlow CurAppFlow = TAppFlow.StartScreen;
    public static Language CurLanguage = Language.English;

    // The build number that notices and the server compare, and how it is shown.
    public static string version = "100";
    public static string versionToShow = "1.0.0";
    public static int m_VersionNum = 100;

    public static bool UseKiiCloud = true;
    public static bool UseKiiSaveProgress = true;
    public static bool UseSFX = true;
    public static bool DeveloperMode = false;
    public static bool EditStageMode = false;
    public static bool IsGamePlaying = false;
    public static bool InMapFTUE = false;
    public static bool isRedpoint = false;
    public static bool m_bFirstLogin = true;
    public static bool m_isWinNewLevel = false;
    public static int FaceBookLogin = 0;
    public static int m_curServerNoticeIndex = 0;

    public static int TotalStageCount = CapsConfig.StageTypeArray.Length;
    public static int AvailabeStageCount;
    public static int HeadStagePos;
    public static int CurStageNum = 1;
    public static int LastStage;
    public static StageData CurStageData;
    public static int StageFTUEFinished;
    public static int[] StageStarArray;
    public static int[] StageScoreArray;
    public static int[] StageFailedArray;
    public static int[] StageQuestStarArray;
    public static PurchasedItem[] StartStageItem = new PurchasedItem[3];
    public static PurchasedItem UsingItem = PurchasedItem.None;
    public static UnlockStageData m_unlockData = new UnlockStageData();

    public static int HeartCount;
    public static int MaxHeartCount;
    // Start of the current heart's refill, in server (UTC) time.
    public static DateTime GetHeartTime;
    // Days since the last play; CapsApplication.RefreshCombackDays sets it.
    public static float ComebackDays;
    public static int CloudCollectNum;
    public static int WindMillRotaion;
    public static int SkillToturialUI_m_upgradeLevel;
    public static int m_AvailableSlotNum;
    public static PlayerData m_Player = new PlayerData();

    public static Action OnCancelFunc;
    public static Action OnPurchaseFunc;
    public static Dictionary<string, ActivityItem> m_activityItems = new Dictionary<string, ActivityItem>();

    static GlobalVars()
    {
        SaveDataInJson save = SaveDataInJson.Instance;
        AvailabeStageCount = save.HasKeyInt("StageAvailableCount") ? save.GetInt("StageAvailableCount") : 1;
        HeadStagePos = save.HasKeyInt("HeadStagePos") ? save.GetInt("HeadStagePos") : 1;
        StageFTUEFinished = save.GetInt("StageFTUEFinished");
        CloudCollectNum = save.GetInt("CollectGoldCloudNum");
        WindMillRotaion = save.GetInt("WindMillRotationSpeed");
        StageStarArray = ReadStageArray("StageStars");
        StageScoreArray = ReadStageArray("StageScores");
        StageFailedArray = ReadStageArray("StageFailed");
        StageQuestStarArray = new int[TotalStageCount];

        // A new player starts with 5 hearts, all full.
        if (!save.HasKeyInt("maxHeart"))
        {
            save.SetInt("maxHeart", 5);
        }
        MaxHeartCount = save.GetInt("maxHeart");
        ReadHeart();

        m_Player.m_curLevel = save.GetInt("ward");
        int[] slots = save.GetIntArray("SkillSlot");
        for (int i = 0; slots != null && i < slots.Length && i < m_Player.m_SkillSlot.Length; i++)
        {
            m_Player.m_SkillSlot[i] = (SkillType)slots[i];
        }
        save.readAntiCheat("PlayerMoonScrap", m_Player.m_MoonScrap);
    }

    static int[] ReadStageArray(string key)
    {
        int[] values = new int[TotalStageCount];
        int[] saved = SaveDataInJson.Instance.GetIntArray(key);
        for (int i = 0; saved != null && i < saved.Length && i < values.Length; i++)
        {
            values[i] = saved[i];
        }
        return values;
    }

    public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    // Reads the hearts and the refill start back from the save.
    public static void ReadHeart()
    {
        SaveDataInJson save = SaveDataInJson.Instance;
        HeartCount = save.HasKeyInt("HeartCount") ? save.GetInt("HeartCount") : MaxHeartCount;
        GetHeartTime = save.HasKeyInt("GetHeartTime") ? Convert.ToDateTime(save.GetString("GetHeartTime")) : DateTime.UtcNow;
    }

    public static void AddHeart(int num)
    {
        HeartCount += num;
        SaveDataInJson.Instance.SetInt("HeartCount", HeartCount);
    }

    /// <summary>
    /// Adds one heart per full refill interval since GetHeartTime, up to MaxHeartCount, and moves
    /// GetHeartTime on by the time used. With full hearts the refill starts again from now.
    /// </summary>
    public static void RefreshHeart()
    {
        DateTime now = LoginManager.Instance != null ? LoginManager.Instance.ServerTime : DateTime.UtcNow;
        int interval = CapsConfig.Instance.GetHeartInterval;
        if (HeartCount < MaxHeartCount)
        {
            int gained = (int)((now - GetHeartTime).TotalSeconds / interval);
            if (gained <= 0)
            {
                return;
            }
            HeartCount = Mathf.Min(HeartCount + gained, MaxHeartCount);
            GetHeartTime = GetHeartTime.AddSeconds(gained * interval);
        }
        if (HeartCount >= MaxHeartCount)
        {
            GetHeartTime = now;
        }
        SaveDataInJson.Instance.SetInt("HeartCount", HeartCount);
        SaveDataInJson.Instance.SetString("GetHeartTime", GetHeartTime.ToString());
    }

    // True while the named server activity runs.
    public static bool CheckActivity(string name)
    {
        ActivityItem item;
        if (!m_activityItems.TryGetValue(name, out item))
        {
            return false;
        }
        return DateTime.Now >= item.StartDate && DateTime.Now <= item.EndDate;
    }
}
