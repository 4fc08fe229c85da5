/*
 * Keeps the player's account, progress and social data in step with Kii server code entries, and
 * wraps the social platform's login, friend list and request calls. Multi-step flows (auto login,
 * manual login, update, logout, bucket upload) are built by queueing methods with addOp and
 * started with beginSyn under a string id. Queued steps advance by calling moveNext, often from an
 * asynchronous Kii callback, and record failures in m_error so onSynFinish can branch on the flow
 * id. Single purchases and upgrades call one server entry directly, keep the caller's callback in
 * a field, and on success overwrite locally saved gold, moon coins, hearts, items or skills with
 * the values the server returns. The central exchange is syncUser, which packs local state through
 * addSyncData, and onSyncUser, which applies the reply through syncLocalData and records the
 * server clock used by ServerTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using System.Text;

public class LoginManager : SynState
{
    /// <summary>
    /// Request type strings carried by social platform requests and matched again in
    /// refreshRequset; ASK_KEY and GIVE_KEY are prefixes that get a stage number or key appended
    /// before sending.
    /// </summary>
    public const string ASK_HEART = "askheart";
    public const string GIVE_HEART = "giveheart";
    public const string ASK_KEY = "askKey_";
    public const string GIVE_KEY = "giveKey_";
    /// <summary>
    /// Passed as the game argument of every askFriend call in this class.
    /// </summary>
    public const string GAME_NAME = "ff";
    private const string PASS = "PASSWORD_PLACEHOLDER";

    private bool m_isLogin = false;
    /// <summary>
    /// Set when a social login step starts and cleared at the start of autoLogin and manuLogin.
    /// </summary>
    private bool m_isLoginingSocial = false;
    /// <summary>
    /// Called with the flow's success flag by onSynFinish for flows other than bucket and logout,
    /// then reset to null so it fires once per login.
    /// </summary>
    public Action<bool> m_loginCallback = null;
    /// <summary>
    /// Set by a successful non-logout sync reply and cleared on logout replies and when a login
    /// flow starts; it switches ServerTime from the device clock to the server-based clock and
    /// enables the check in checkLocalTime.
    /// </summary>
    private bool m_isKiiLogin = false;
    private static LoginManager m_instance = null;
    /// <summary>
    /// Server time taken from the last sync reply (or setServerTime); ServerTime adds to it the
    /// seconds elapsed since m_syncStartTime.
    /// </summary>
    private DateTime m_syncTime;
    /// <summary>
    /// PluginManager.systemTime reading taken at the moment m_syncTime was received, so elapsed
    /// time is measured without trusting the device's wall clock.
    /// </summary>
    private double m_syncStartTime;
    private bool m_hasSyncTime = false;
    /// <summary>
    /// True until a social account has been linked; loaded from the anonymous PlayerPrefs key (1
    /// means anonymous, default true) and negated by CanLogout.
    /// </summary>
    private bool m_anonymous = false;
    /// <summary>
    /// Account id sent as user to nearly every server entry; it is the saved user_name, the device
    /// id, or the social platform's user id once checkChangeUesr adopts it.
    /// </summary>
    private string m_userName;
    private string m_displayName;
    public int LastCheckRank { get { return m_lastCheckRank; } set { m_lastCheckRank = value; } }
    /// <summary>
    /// Raised by onSyncUser when a bind reply says no account exists; deleteUser, queued later in
    /// the same flow, reads it to delete the device-id account.
    /// </summary>
    private bool m_deleteAccount = false;
    /// <summary>
    /// Tag for sync requests: syncUser increments it and sends it as id, stopSyncUser increments it
    /// too, and onSyncUser drops any reply whose id differs, so replies from stopped or replaced
    /// syncs are ignored.
    /// </summary>
    private int m_syncCount = 0;
    /// <summary>
    /// -1 means no rank has been computed; setCheckRank replaces it with a count of friends, and
    /// both login entry points reset it to -1.
    /// </summary>
    private int m_lastCheckRank = -1;
    private Texture2D m_userHeadPhoto = null;

    private Action m_friendsDataCallback;
    private Action<bool> m_vipCallBack;
    private Action<bool> m_upgradeSkillCallback;
    private Action<bool> m_upgradePlayerCallback;
    private Action<bool> m_buyHeart;
    private Action<bool> m_buyGoldKey;
    private Action<bool> m_unlockCallback;
    /// <summary>
    /// Set only when a non-silent update shows the loading tip, so onSyncUser knows it owns that
    /// tip and must hide it.
    /// </summary>
    private bool m_hideLoadAfterSync = false;
    private Action<bool> m_buyCallback;
    /// <summary>
    /// Sent as action to sync_user_new and used by onSyncUser and onSynFinish to decide how replies
    /// and errors are handled (login, change, bind, force or logout).
    /// </summary>
    private LoginAction m_currentLoginAction;

    private bool m_isSubHeart = false;
    /// <summary>
    /// Set by stopSyncUser; when the pending reply arrives, onSyncUser resets local gold, clears
    /// the flag and returns without applying anything.
    /// </summary>
    private bool m_isStopSync = false;

    /// <summary>
    /// Server-side millisecond timestamp string of the last login achievement claim; sent back in
    /// addSyncData when not empty.
    /// </summary>
    private string m_loginTime = string.Empty;
    /// <summary>
    /// Same role as m_loginTime for the weichat achievement.
    /// </summary>
    private string m_wxTime = string.Empty;
    /// <summary>
    /// Previous account id, kept while switching or binding accounts so failures can restore
    /// m_userName and the server can be told which account is being replaced.
    /// </summary>
    private string m_oldName = string.Empty;

    /// <summary>
    /// Only a linked (non-anonymous) account can log out.
    /// </summary>
    public bool CanLogout
    {
        get
        {
            return !m_anonymous;
        }
    }

    public Texture2D SelfIcon
    {
        get
        {
            return m_userHeadPhoto;
        }
    }

    /// <summary>
    /// Detaches one icon callback from every cached social friend, so a closing view stops
    /// receiving images.
    /// </summary>
    public void removeCallback(Action<Texture2D> callback)
    {
        foreach (var it in SocialFriends.Values)
        {
            it.removeCallback(callback);
        }
    }

    public Dictionary<string, SocialUser> SocialFriends
    {
        get
        {
            return m_friends;
        }
    }



    /// <summary>
    /// Callbacks below are stored per operation and replaced by the next call of the same kind, so
    /// overlapping calls of one operation report only to the latest caller.
    /// </summary>
    private Action<RewardState, CloudReward> m_rewardCallback;
    private int m_friendCount = 0;
    private Action m_askHeartCallback = null;
    private Action<bool> m_addBucketCallback;
    private string m_bucketName;
    private string m_jsonData;
    private bool m_updateItemChange = true;
    /// <summary>
    /// Requests fetched from the get_request_list entry; cleared and refilled only on a successful
    /// reply.
    /// </summary>
    public List<SocialRequest> m_allRequestOnKii = new List<SocialRequest>();
    private string m_userBeforeChange;
    private Action<bool> m_updateArchiveCallback;
    /// <summary>
    /// Set by the constructor and cleared by OnDestroy, so it is null before construction and after
    /// destruction.
    /// </summary>
    public static LoginManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// True from sending sync_user_new until its reply (or stopSyncUser) arrives.
    /// </summary>
    public bool IsInSyncUser { get; set; }
    public bool IsInAutoLogin { get; set; }
    public bool IsAutoLoginSocial { get; set; }
    public bool NeedShowLocalTimeAlert { get; set; }
    public bool IsFullLogin { get; set; }
    /// <summary>
    /// Set by onSyncUser when the reply carries dev_error; onSynFinish then skips the
    /// connection-failure message on logout.
    /// </summary>
    public bool IsChangeDevice { get; set; }
    /// <summary>
    /// Example: if the last sync reported 12:00:00 and systemTime has advanced by 90 since then,
    /// this returns 12:01:30; before any successful sync it falls back to the device's UTC clock.
    /// </summary>
    public DateTime ServerTime
    {
        get
        {
            if (m_isKiiLogin)
            {
                return m_syncTime.AddSeconds(PluginManager.systemTime() - m_syncStartTime);
            }
            else
            {
                return DateTime.UtcNow;
            }
        }
    }

    /// <summary>
    /// Takes milliseconds since 1970-01-01; it does not set m_isKiiLogin, so ServerTime ignores the
    /// value until a sync has succeeded.
    /// </summary>
    public void setServerTime(long ms)
    {
        m_hasSyncTime = true;
        m_syncStartTime = PluginManager.systemTime();
        m_syncTime = timeStampToDate(ms);
        Debug.Log(m_syncTime);
    }

    /// <summary>
    /// Returns whole milliseconds since 1970-01-01 00:00, ignoring DateTime.Kind and truncating
    /// fractions; one day after the epoch gives 86400000.
    /// </summary>
    public static long dateToTimeStamp(DateTime t)
    {
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        return (long)t.Subtract(startTime).TotalMilliseconds;
    }

    /// <summary>
    /// Inverse of dateToTimeStamp: 86400000 gives midnight of 1970-01-02, with an unspecified Kind.
    /// </summary>
    public static DateTime timeStampToDate(long t)
    {
        DateTime time = new System.DateTime(1970, 1, 1);
        time = time.AddMilliseconds(t);
        return time;
    }

    /// <summary>
    /// Returns false when the server-based clock and the device's UTC clock differ by more than 30
    /// × 60 = 1800 seconds; with no Kii login there is nothing to compare, so it passes.
    /// </summary>
    public bool checkLocalTime()
    {
        if (!IsKiiLogin)
        {
            return true;
        }

        TimeSpan ts = ServerTime - DateTime.UtcNow;
        double sec = ts.TotalSeconds;
        // Example: server 10:00 and device 10:45 gives ts = -2700 s, outside the ±1800 s window,
        // so the device clock is treated as altered.
        if (sec < -30 * 60 || sec > 30 * 60)
        {
            // The isCheat flag makes cheatN count only the first failed check in a run; it is
            // incremented again only after a passing check has reset the flag to 0.
            int cheat = 0;
            if (PlayerPrefs.HasKey("isCheat"))
            {
                cheat = PlayerPrefs.GetInt("isCheat");
            }

            if (cheat == 0)
            {
                SaveDataInJson.Instance.SetInt("cheatN", SaveDataInJson.Instance.GetInt("cheatN") + 1);
            }

            PlayerPrefs.SetInt("isCheat", 1);
            return false;
        }

        PlayerPrefs.SetInt("isCheat", 0);
        return true;
    }

    public bool IsKiiLogin
    {
        get
        {
            return m_isKiiLogin;
        }
    }

    public bool IsAnonymous
    {
        get
        {
            return m_anonymous;
        }
    }

    /// <summary>
    /// Seconds since the epoch, measured from the epoch converted to the device's local time zone;
    /// 3600 gives the local epoch plus one hour.
    /// </summary>
    public static DateTime ConvertIntDateTime(double d)
    {
        DateTime time = DateTime.MinValue;
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        time = startTime.AddSeconds(d);
        return time;
    }

    /// <summary>
    /// Inverse of ConvertIntDateTime: seconds between the given time and the local-time epoch.
    /// </summary>
    public static double ConvertDateTimeInt(DateTime time)
    {
        double intResult = 0;
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        intResult = (time - startTime).TotalSeconds;
        return intResult;
    }


    public string DisplayName
    {
        get
        {
            return m_displayName;
        }
    }

    /// <summary>
    /// These four request tables are rebuilt by refreshRequset from the platform's pending
    /// requests.
    /// </summary>
    public Dictionary<string, SocialRequest> AskHeartRequst
    {
        get
        {
            return m_requestHeart;
        }
    }

    public Dictionary<string, SocialRequest> AskKeyRequest
    {
        get
        {
            return m_receiveKeys;
        }
    }

    public Dictionary<string, SocialRequest> GiveKeyRequest
    {
        get
        {
            return m_givekeys;
        }
    }

    public Dictionary<string, SocialRequest> ReceiveHeart
    {
        get
        {
            return m_receiveHeart;
        }
    }

    public string UserName
    {
        get
        {
            return m_userName;
        }
    }

    /// <summary>
    /// Keyed by the sender id, so at most one ask-heart request per friend is kept.
    /// </summary>
    private Dictionary<string, SocialRequest> m_requestHeart = new Dictionary<string, SocialRequest>();
    private Dictionary<string, SocialRequest> m_receiveHeart = new Dictionary<string, SocialRequest>();
    /// <summary>
    /// Keyed by sender id plus request type, so one friend may ask for keys to several stages.
    /// </summary>
    private Dictionary<string, SocialRequest> m_receiveKeys = new Dictionary<string, SocialRequest>();
    private Dictionary<string, SocialRequest> m_givekeys = new Dictionary<string, SocialRequest>();

    /// <summary>
    /// Stage levels whose friend scores have been fetched successfully by getFriendsLevelData.
    /// </summary>
    private HashSet<int> m_savedFriendLevel = new HashSet<int>();
    /// <summary>
    /// Level whose friend scores were last requested; onGetFriendsLevelData keeps only rows for it
    /// in m_friendsLevel and resets it to -1 on failure.
    /// </summary>
    private int m_curretnFriendLevel = -1;

    /// <summary>
    /// Per-achievement progress indexed by casting AchievementType to int; its 10 slots are filled
    /// from the archive0 to archive9 reply keys.
    /// </summary>
    private int[] m_archiveLevel = new int[10];

    /// <summary>
    /// Social platform friends keyed by SocialUser.Id, rebuilt by onGetSocialFriends.
    /// </summary>
    private Dictionary<string, SocialUser> m_friends = new Dictionary<string, SocialUser>();
    private List<FriendLevelData> m_friendsLevel = new List<FriendLevelData>();
    /// <summary>
    /// Friends known to the server with their levels, sorted by descending total level.
    /// </summary>
    public List<FriendData> m_kiiFriends = new List<FriendData>();
    /// <summary>
    /// Friends already asked for a heart, given a heart, or asked for a key; they stay blocked
    /// until checkDay sees a new day, and are saved as comma-separated strings.
    /// </summary>
    private HashSet<string> m_askedFriends = new HashSet<string>();
    private HashSet<string> m_giveHeartFriends = new HashSet<string>();
    private HashSet<string> m_askKeyFriends = new HashSet<string>();

    private bool m_syncHeart = true;

    /// <summary>
    /// Restores the account id, heart sync setting, anonymous flag and the three per-day friend
    /// lists from storage; it also becomes the static Instance.
    /// </summary>
    public LoginManager(MonoBehaviour runner)
        : base(runner)
    {
        m_instance = this;
        IsInSyncUser = false;
        m_isLogin = false;
        m_displayName = Localization.Get("guest");
        if (SocialManager.Instance.IsEnable())
        {
            SocialManager.Instance.CurrentPlatform.Init();
        }

        if (SaveDataInJson.Instance.HasKeyInt("user_name"))
        {
            m_userName = SaveDataInJson.Instance.GetString("user_name");
        }
        else
        {
            // Without a saved account the device id is the account id, the same fallback used by
            // loginKii and autoLogin.
            m_userName = GlobalVars.GetDeviceID();
        }

        m_syncHeart = true;
        if (SaveDataInJson.Instance.HasKeyInt("syncHeart"))
        {
            m_syncHeart = SaveDataInJson.Instance.GetInt("syncHeart") == 1;
        }


        m_anonymous = true;
        if (PlayerPrefs.HasKey("anonymous"))
        {
            m_anonymous = PlayerPrefs.GetInt("anonymous") == 1;
        }

        Debug.Log("anoymous  " + m_anonymous);

        if (SaveDataInJson.Instance.HasKeyInt("ask_heart_friends"))
        {
            string askUserStr = SaveDataInJson.Instance.GetString("ask_heart_friends");
            // Saved lists end with a comma, so Split also yields an empty final entry, which is
            // added to the set as well.
            string[] friends = askUserStr.Split(',');
            for (int i = 0; i < friends.Length; i++)
            {
                m_askedFriends.Add(friends[i]);
            }
        }


        if (SaveDataInJson.Instance.HasKeyInt("ask_key_friends"))
        {
            string askUserStr = SaveDataInJson.Instance.GetString("ask_key_friends");
            string[] friends = askUserStr.Split(',');
            for (int i = 0; i < friends.Length; i++)
            {
                m_askKeyFriends.Add(friends[i]);
            }
        }

        if (SaveDataInJson.Instance.HasKeyInt("give_heart_friends"))
        {
            string giveHeartFriends = SaveDataInJson.Instance.GetString("give_heart_friends");
            string[] friends = giveHeartFriends.Split(',');
            for (int i = 0; i < friends.Length; i++)
            {
                m_giveHeartFriends.Add(friends[i]);
            }
        }
    }

    /// <summary>
    /// False once this friend was asked for a heart since the last day reset in checkDay.
    /// </summary>
    public bool canAskForHeart(SocialUser su)
    {
        return !m_askedFriends.Contains(su.Id);
    }

    public bool canGiveToFriend(SocialUser su)
    {
        return !m_giveHeartFriends.Contains(su.Id);
    }

    public bool canAskForKey(SocialUser su)
    {
        return !m_askKeyFriends.Contains(su.Id);
    }

    /// <summary>
    /// archive must be in 0..9, the length of m_archiveLevel.
    /// </summary>
    public int getArchiveLevel(int archive)
    {
        return m_archiveLevel[archive];
    }

    /// <summary>
    /// Returns null when the id is not among the current social friends.
    /// </summary>
    public SocialUser getFriendByID(string id)
    {
        SocialUser su = null;
        m_friends.TryGetValue(id, out su);
        return su;
    }

    public int getFriendCount()
    {
        return m_friends.Count;
    }
    /// <summary>
    /// Counts server friends whose total level has reached the player's available stage count; with
    /// friends at 12, 8 and 15 and 10 stages open the result is 2.
    /// </summary>
    public void setCheckRank()
    {
        m_lastCheckRank = 0;
        for (int i = 0; i < m_kiiFriends.Count; i++)
        {
            if (m_kiiFriends[i].m_totalLevel >= GlobalVars.AvailabeStageCount)
            {
                m_lastCheckRank += 1;
            }
        }
    }

    /// <summary>
    /// Lists the social friends whose cached level data (added by onGetFriendsLevelData) contains
    /// this level.
    /// </summary>
    public List<SocialUser> getFriendsInLevel(int level)
    {
        List<SocialUser> users = new List<SocialUser>();
        foreach (var it in m_friends.Values)
        {
            if (it.m_levelDict.ContainsKey(level))
            {
                users.Add(it);
            }
        }

        return users;
    }

    /// <summary>
    /// Write-only; the value is also persisted as 1 or 0 under syncHeart so the constructor can
    /// restore it.
    /// </summary>
    public bool SyncHeart
    {
        set
        {
            m_syncHeart = value;
            SaveDataInJson.Instance.SetInt("syncHeart", m_syncHeart ? 1 : 0);
        }
    }

    /// <summary>
    /// Asks the claim_vip entry to grant daily VIP items for the given tier; the result is
    /// delivered to the callback through onClaimVip.
    /// </summary>
    public void claimVip(int vip, Action<bool> callback)
    {
        m_vipCallBack = callback;
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("claim_vip");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        obj.Put("vip", vip);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);

        entry.Execute(arg, onClaimVip);
    }

    /// <summary>
    /// The entry's reply is a JSON string inside returnedValue; an err key means failure, otherwise
    /// the VIP tier and next claim time are saved and the callback gets true only when claim is
    /// above 0.
    /// </summary>
    private void onClaimVip(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("claim vip " + returnStr);

            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("claim vip: " + ht["err"].ToString());
                m_vipCallBack(false);
                return;
            }

            SaveDataInJson.Instance.SetInt("vip", (int)ht["vip"]);
            int claim = (int)ht["claim"];
            long t = Convert.ToInt64(ht["vipTime"].ToString());
            // The server's vipTime is in milliseconds; 8 hours are added before it is handed to
            // VIP.
            DateTime dt = timeStampToDate(t).AddHours(8);
            VIP.Singleton.SaveGettingVIPDailyItems(dt);
            m_vipCallBack(claim > 0);
        }
        else
        {
            Debug.Log("claim vip " + e.Message);
            m_vipCallBack(false);
        }
    }

    /// <summary>
    /// Sends the locally held moon coins alongside the cost so the server can check and apply the
    /// upgrade; the reply carries the resulting moon and level values.
    /// </summary>
    public void upgradeSkill(int skill, int level, int cost, Action<bool> callback)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("upgrade_skill");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        obj.Put("moon", SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));
        obj.Put("cost", cost);
        obj.Put("skill", skill);
        obj.Put("level", level);

        m_upgradeSkillCallback = callback;

        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onUpgradeSkill);
    }

    /// <summary>
    /// Server skill indexes are zero-based while SkillType values start one higher, so skill 0 in
    /// the reply maps to (SkillType)1.
    /// </summary>
    private void onUpgradeSkill(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("upgrade skill " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("upgrade skill: " + ht["err"].ToString());
                // Even on failure the server may return the real level, which replaces the local
                // one so both sides agree before the callback reports false.
                if (ht.ContainsKey("level"))
                {
                    int skill = ((int)ht["skill"]) + 1;
                    SkillStatus s = SkillManager.GetSkill((SkillType)skill);
                    s.m_curLevel = ((int)ht["level"]);
                    SkillManager.Singleton.SaveCurSkillsData();
                }
                m_upgradeSkillCallback(false);
                return;
            }

            // Moon coins are replaced by the server's total rather than reduced locally, so the
            // local value follows whatever the server charged.
            AntiCheat c = new AntiCheat(0);
            c.RealValue = (int)ht["moon"];
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", c);

            int skill1 = ((int)ht["skill"]) + 1;
            SkillStatus s1 = SkillManager.GetSkill((SkillType)skill1);
            s1.m_curLevel = (int)ht["level"];
            SkillManager.Singleton.SaveCurSkillsData();
            m_upgradeSkillCallback(true);
        }
        else
        {
            Debug.Log("upgrade skill fail " + e.Message);
            m_upgradeSkillCallback(false);
        }
    }

    /// <summary>
    /// Sends the current heart count and next heart time (as a millisecond string) along with cost
    /// so the server can recompute hearts after the ward level changes.
    /// </summary>
    public void upgradePlayer(DateTime heartTime, int cost, int time, Action<bool> callback)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("upgrade_player");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        obj.Put("moon", SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));
        obj.Put("heartTime", dateToTimeStamp(heartTime).ToString());
        obj.Put("heart", GlobalVars.HeartCount);
        obj.Put("cost", cost);
        obj.Put("time", time);
        obj.Put("level", GlobalVars.m_Player.m_curLevel);
        m_upgradePlayerCallback = callback;

        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onUpgradePlayer);
    }

    /// <summary>
    /// On success, and on failure when the reply carries ward, the server's ward level, heart count
    /// and heart time replace local values; the heart interval is then looked up in m_wardConfigs
    /// by that level.
    /// </summary>
    private void onUpgradePlayer(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("upgrade player " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("upgrade player: " + ht["err"].ToString());
                if (ht.ContainsKey("ward"))
                {
                    GlobalVars.m_Player.m_curLevel = (int)ht["ward"];
                    SaveDataInJson.Instance.SetInt("ward", GlobalVars.m_Player.m_curLevel);
                    // The ward level indexes m_wardConfigs directly, so it must be a valid index
                    // in that table.
                    CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;

                    Int64 t = Int64.Parse(ht["heartTime"].ToString());
                    GlobalVars.GetHeartTime = timeStampToDate(t);
                    SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
                    GlobalVars.HeartCount = (int)ht["heart"];
                    SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
                }
                m_upgradePlayerCallback(false);
                return;
            }

            GlobalVars.m_Player.m_curLevel = (int)ht["ward"];
            SaveDataInJson.Instance.SetInt("ward", GlobalVars.m_Player.m_curLevel);
            CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;

            AntiCheat c = new AntiCheat(0);
            c.RealValue = (int)ht["moon"];
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", c);

            Int64 t1 = Int64.Parse(ht["heartTime"].ToString());
            GlobalVars.GetHeartTime = timeStampToDate(t1);
            SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
            GlobalVars.HeartCount = (int)ht["heart"];
            SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);

            m_upgradePlayerCallback(true);

        }
        else
        {
            Debug.Log("upgrade fail " + e.Message);
            m_upgradePlayerCallback(false);
        }
    }

    /// <summary>
    /// Buys hearts up to a target: maxHeart normally, or at most five above the current count when
    /// isMax is false; with maxHeart 10, 2 hearts and isMax false the target is 7.
    /// </summary>
    public void buyHeart(Action<bool> callback, bool isDiscount, bool isSubGood = true, bool isMax = true)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("buy_heart");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("localGold", c);
        int to = SaveDataInJson.Instance.GetInt("maxHeart");
        if (!isMax)
        {
            to = Mathf.Min(to, GlobalVars.HeartCount + 5);
        }
        obj.Put("localGold", c.RealValue);
        obj.Put("time", dateToTimeStamp(ServerTime).ToString());
        obj.Put("maxHeart", SaveDataInJson.Instance.GetInt("maxHeart"));
        obj.Put("isDiscount", isDiscount);
        obj.Put("subGold", isSubGood ? 1 : 0);
        obj.Put("to", to);
        // The buyHeart flag is stored before the request, so a sync sent while the purchase is
        // unconfirmed reports subHeart; it is removed on success here and by any accepted sync
        // reply.
        SaveDataInJson.Instance.SetInt("buyHeart", 1);

        m_buyHeart = callback;
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onBuyHeart);
    }

    /// <summary>
    /// On success the server's max hearts, heart count, heart time and gold replace local values
    /// and the data file is saved before the caller is told.
    /// </summary>
    private void onBuyHeart(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("buy heart " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("buy heart: " + ht["err"].ToString());
                m_buyHeart(false);
                return;
            }

            int max = (int)ht["maxHeart"];
            SaveDataInJson.Instance.SetInt("maxHeart", max);
            SaveDataInJson.Instance.SetInt("firstHeart", 1);
            GlobalVars.MaxHeartCount = max;
            SaveDataInJson.Instance.DeleteKey("buyHeart");

            GlobalVars.GetHeartTime = timeStampToDate(long.Parse(ht["time"].ToString()));
            // A heart time later than the server clock is pulled back to ServerTime.
            if (GlobalVars.GetHeartTime > ServerTime)
            {
                GlobalVars.GetHeartTime = ServerTime;
            }

            SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());

            AntiCheat c = new AntiCheat(0);
            // localGold is saved while c still holds 0, then c is reused for the server's gold
            // total.
            SaveDataInJson.Instance.saveAntiCheat("localGold", c);
            c.RealValue = (int)ht["gold"];
            SaveDataInJson.Instance.saveAntiCheat("gold", c);
            GlobalVars.HeartCount = (int)ht["heart"];
            SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);

            SaveDataInJson.Instance.SaveFile("ArkEncodingData");

            if (m_buyHeart != null)
            {
                m_buyHeart(true);
            }



            // Clears the discount offer and lets the player model react after the caller's
            // callback has run.
            UINoMoreHearts.m_isDiscount = false;
            PlayerModel.mInstance.OnBuyHearts();
        }
        else
        {
            Debug.Log("buy heart fail " + e.Message);
            if (m_buyHeart != null)
            {
                m_buyHeart(false);
            }
        }
    }

    /// <summary>
    /// Sends the target level and local gold to buy_gold_key; on success the server's gold and
    /// unlocked stage replace local values.
    /// </summary>
    public void buyGoldKey(int level, Action<bool> callback)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("buy_gold_key");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("localGold", c);
        obj.Put("level", level);
        obj.Put("localGold", c.RealValue);
        m_buyGoldKey = callback;
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onBuyGoldFinish);
    }

    private void onBuyGoldFinish(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("buy ket " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("buy key: " + ht["err"].ToString());
                m_buyGoldKey(false);
                return;
            }

            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.saveAntiCheat("localGold", c);
            c.RealValue = (int)ht["gold"];
            SaveDataInJson.Instance.saveAntiCheat("gold", c);

            // The level returned by the server becomes unlockStageNum.
            int level = (int)ht["level"];
            SaveDataInJson.Instance.SetInt("unlockStageNum", level);
            m_buyGoldKey(true);

        }
        else
        {
            Debug.Log("buy key fail " + e.Message);
            m_buyGoldKey(false);
        }
    }

    /// <summary>
    /// Sends the current count of every item in m_useItems order; onCheckUnlockItem expects the
    /// reply's items in the same order.
    /// </summary>
    public void checkUnlcokItem(Action<bool> callback)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("check_give_item");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        JsonOrg.JsonArray arr = new JsonOrg.JsonArray();
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            arr.Put(DataManager.Instance.getItemNumber(DataManager.Instance.m_useItems[i]));
        }
        obj.Put("items", arr);
        m_unlockCallback = callback;
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onCheckUnlockItem);
    }

    private void onCheckUnlockItem(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("unlock " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("unlock: " + ht["err"].ToString());
                m_unlockCallback(false);
                return;
            }

            // Reply items are '|'-separated counts matched by position to m_useItems, so the reply
            // needs at least as many parts as there are items; with no items key the callback gets
            // false.
            if (ht.ContainsKey("items"))
            {
                string items = ht["items"].ToString();
                string[] sArr = items.Split('|');
                AntiCheat c = new AntiCheat(0);
                for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
                {
                    c.RealValue = Convert.ToInt32(sArr[i]);
                    SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], c);
                }
                m_unlockCallback(true);
            }
            else
            {
                m_unlockCallback(false);
            }


        }
        else
        {
            Debug.Log("unlock fail " + e.Message);
            m_unlockCallback(false);
        }
    }

    /// <summary>
    /// Replaces any queued steps with a single sync using the login action under flow id update;
    /// onSynFinish counts failures of this flow in UpdateFailCount instead of calling
    /// m_loginCallback.
    /// </summary>
    public void updateUser(bool silent = false)
    {
        m_currentLoginAction = LoginAction.login;
        if (!silent && UITip.Instance != null)
        {
            UITip.Instance.showLoad();
            m_hideLoadAfterSync = true;
        }
        m_isSubHeart = true;
        clearOp();
        addOp(syncUser);
        beginSyn("update");
    }

    /// <summary>
    /// Like updateUser, but op is queued after the sync and runs once the sync step moves the queue
    /// on.
    /// </summary>
    public void buyVipOrBigPackUpdateUser(Action op, bool silent = false)
    {
        m_currentLoginAction = LoginAction.login;
        if (!silent && UITip.Instance != null)
        {
            UITip.Instance.showLoad();
            m_hideLoadAfterSync = true;
        }
        m_isSubHeart = true;
        clearOp();
        addOp(syncUser);
        addOp(op);
        beginSyn("update");
    }

    /// <summary>
    /// Same queue as buyVipOrBigPackUpdateUser: sync first, then the given op.
    /// </summary>
    public void inGameBuyItemUpdateUser(Action op, bool silent = false)
    {
        m_currentLoginAction = LoginAction.login;
        if (!silent && UITip.Instance != null)
        {
            UITip.Instance.showLoad();
            m_hideLoadAfterSync = true;
        }
        m_isSubHeart = true;
        clearOp();
        addOp(syncUser);
        addOp(op);
        beginSyn("update");
    }

    /// <summary>
    /// Sends the item id, quantity, the item's pending local change and old count, local gold and
    /// moon coins, so the server can reconcile before charging.
    /// </summary>
    public void startBuy(string item, int num, Action<bool> callback, int extra = 0, bool needDiscount = false)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("buy_item_new");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("localGold", c);
        obj.Put("num", num);
        obj.Put("id", item);
        obj.Put("version", GlobalVars.m_VersionNum);
        obj.Put("change", DataManager.Instance.getItemChange(item));
        obj.Put("own", DataManager.Instance.getItemOldNumber(item));
        obj.Put("localGold", c.RealValue);
        obj.Put("extra", extra);
        obj.Put("needDiscount", needDiscount);
        c.RealValue = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0);
        obj.Put("moon", c.RealValue);
        m_buyCallback = callback;
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onBuyFinish);
    }

    /// <summary>
    /// On success the server's gold, moon coins and firstPlus5 flag replace local values; an item
    /// index of 0 or more also sets that item's count and clears its pending change.
    /// </summary>
    private void onBuyFinish(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("buy " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("buy: " + ht["err"].ToString());
                m_buyCallback(false);
                return;
            }

            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.saveAntiCheat("localGold", c);
            SaveDataInJson.Instance.SetInt("firstPlus5", (int)ht["firstPlus5"]);
            c.RealValue = (int)ht["gold"];
            SaveDataInJson.Instance.saveAntiCheat("gold", c);
            c.RealValue = (int)ht["moon"];
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", c);

            int index = (int)ht["item"];
            // A negative item index in the reply means no item count to update.
            if (index >= 0)
            {
                c.RealValue = (int)ht["num"];
                SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[index], c);
                DataManager.Instance.clearItemChange(DataManager.Instance.m_useItems[index]);
            }


            m_buyCallback(true);
        }
        else
        {
            Debug.Log("buy fail " + e.Message);
            m_buyCallback(false);
        }
    }

    /// <summary>
    /// Only sets the action for the next sync; no request is sent.
    /// </summary>
    public void autoSyncUser()
    {
        m_currentLoginAction = LoginAction.login;
    }

    /// <summary>
    /// Sends one sync_user_new request carrying the action, the subHeart flag, this request's
    /// sequence id and the full snapshot from addSyncData; onSyncUser handles the reply.
    /// </summary>
    public void syncUser()
    {
        m_isStopSync = false;

        // The new count goes out as id; onSyncUser accepts only a reply whose id still equals
        // m_syncCount.
        m_syncCount++;
        Debug.Log("old: " + m_oldName + "  new:" + m_userName + " action:" + m_currentLoginAction.ToString());
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("sync_user_new");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("action", m_currentLoginAction.ToString());
        obj.Put("subHeart", SaveDataInJson.Instance.HasKeyInt("buyHeart"));
        obj.Put("id", m_syncCount);
        addSyncData(obj);
        m_isSubHeart = false;


        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        IsInSyncUser = true;
        entry.Execute(arg, onSyncUser);
    }

    /// <summary>
    /// Stops the running queue, hides the loading tip if still shown, and bumps m_syncCount so the
    /// in-flight reply no longer matches.
    /// </summary>
    public void stopSyncUser()
    {
        stop();
        if (!UITip.Instance.IsFinishLoad)
        {
            UITip.Instance.hideLoad();
        }
        m_isStopSync = true;
        IsInSyncUser = false;
        m_syncCount += 1;
    }

    /// <summary>
    /// The whole handler runs inside try so a missing key or bad cast still ends with m_error set
    /// and moveNext called, letting the flow finish.
    /// </summary>
    private void onSyncUser(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        try
        {
            IsInSyncUser = false;

            if (e == null)
            {
                string returnStr = result.ReturnedValue.GetString("returnedValue");
                Debug.Log("login " + returnStr);
                Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
                // A server error ends this step; a failed account change also restores the
                // previous account id.
                if (ht.ContainsKey("err"))
                {
                    m_error = ht["err"].ToString();
                    if (m_currentLoginAction == LoginAction.change)
                    {
                        m_userName = m_oldName;
                    }
                    moveNext();
                    if (m_hideLoadAfterSync)
                    {
                        m_hideLoadAfterSync = false;
                        if (UITip.Instance != null)
                        {
                            UITip.Instance.hideLoad();
                        }

                    }
                    return;
                }

                // A reply to a stopped sync only resets localGold and returns without moveNext,
                // since the queue was already stopped.
                if (m_isStopSync)
                {
                    Debug.Log("sync is stoped");
                    m_isStopSync = false;
                    AntiCheat c = new AntiCheat(0);
                    SaveDataInJson.Instance.saveAntiCheat("localGold", c);
                    return;
                }


                // A reply whose id is not the latest request is dropped without calling moveNext.
                if (m_syncCount != (int)ht["id"])
                {
                    return;
                }
                m_deleteAccount = false;
                SaveDataInJson.Instance.DeleteKey("buyHeart");
                IsChangeDevice = false;
                // dev_error marks the account as bound to another device; no data is applied and
                // the flow ends with an error.
                if (ht.ContainsKey("dev_error"))
                {
                    IsChangeDevice = true;
                    m_error = "change device";
                }
                else
                {
                    // Any reply other than logout adopts the server clock and server data; a
                    // logout reply returns the manager to the device-id account.
                    if (ht["action"].ToString() != LoginAction.logout.ToString())
                    {
                        m_isKiiLogin = true;
                        m_syncStartTime = PluginManager.systemTime();
                        Int64 t = Int64.Parse(ht["time"].ToString());
                        m_syncTime = timeStampToDate(t);
                        Debug.Log("syncc " + m_syncTime);
                        PlayerModel.mInstance.OnServerTimeSync();

                        // The LMN refresh is forced when switching accounts, when binding to a
                        // different account, or when the server has more stages open than the
                        // device.
                        if (ht["action"].ToString() == LoginAction.change.ToString())
                        {
                            PlayerModel.mInstance.ForceRefreshLMN((int)ht["level"]);
                        }
                        else if (ht["action"].ToString() == LoginAction.bind.ToString() && UserName != m_oldName)
                        {
                            PlayerModel.mInstance.ForceRefreshLMN((int)ht["level"]);
                        }
                        else if (GlobalVars.AvailabeStageCount < (int)ht["level"])
                        {
                            PlayerModel.mInstance.ForceRefreshLMN((int)ht["level"]);
                        }

                        syncLocalData(ht);

                        DataManager.Instance.clearAllItemChange();
                        // After the server has applied them, pending local gold and moon amounts
                        // are zeroed so they are not counted twice by the next sync.
                        AntiCheat c = new AntiCheat(0);
                        SaveDataInJson.Instance.saveAntiCheat("localGold", c);
                        SaveDataInJson.Instance.saveAntiCheat("localMoon", c);

                        UICloudsDropItems.checkEveryDayGoldCloud();
                        SkillManager.Singleton.InitSkillStatusArray();

                        NeedShowLocalTimeAlert = false;

                        // When the server's device id differs from this device the bind window is
                        // shown; otherwise the local clock is checked, alerting at once during the
                        // first guide and later elsewhere via NeedShowLocalTimeAlert.
                        if (ht["device"].ToString() != GlobalVars.GetDeviceID())
                        {
                            if (UIFacebookBind.Instance != null)
                            {
                                UIFacebookBind.Instance.show();
                            }
                        }
                        else
                        {
                            if (!checkLocalTime())
                            {
                                if (GlobalVars.CurAppFlow == TAppFlow.FirstGuide)
                                {
                                    UICheckTime.Instance.show();
                                }
                                else
                                {
                                    NeedShowLocalTimeAlert = true;
                                }
                            }
                        }

                        // A bind reply without a true exists flag marks the device account for
                        // deletion by the queued deleteUser step.
                        if (ht["action"].ToString() == LoginAction.bind.ToString())
                        {
                            if (!ht.Contains("exists") || !(bool)ht["exists"])
                            {
                                m_deleteAccount = true;
                            }
                        }
                        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
                        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
                    }
                    else
                    {
                        m_isKiiLogin = false;
                        IsFullLogin = false;
                        m_userName = GlobalVars.GetDeviceID();
                    }
                }
            }
            else
            {
                Debug.Log(e.Message);
                m_error = e.Message;
                GlobalVars.UsingItem = PurchasedItem.None;
            }

            if (m_hideLoadAfterSync)
            {
                m_hideLoadAfterSync = false;
                if (UITip.Instance != null)
                {
                    UITip.Instance.hideLoad(e == null);
                }
            }

            moveNext();
        }
        catch (Exception er)
        {
            Debug.Log("synerr " + er.Message);
            m_error = er.Message;
            moveNext();
        }
    }

    /// <summary>
    /// Packs the whole local progress snapshot into obj: counters and flags, gold and moon values,
    /// item counts and pending changes, skill levels and slots, per-stage results, achievements,
    /// and several PlayerPrefs values.
    /// </summary>
    private void addSyncData(JsonOrg.JsonObject obj)
    {
        obj.Put("version", GlobalVars.m_VersionNum);
        obj.Put("firstCharge", SaveDataInJson.Instance.GetInt("firstCharge"));
        obj.Put("firstPlus5", SaveDataInJson.Instance.GetInt("firstPlus5"));
        obj.Put("firstHeart", SaveDataInJson.Instance.GetInt("firstHeart"));
        obj.Put("buyPack", SaveDataInJson.Instance.GetInt("buyPack"));
        obj.Put("device", GlobalVars.GetDeviceID());
        obj.Put("user", m_userName);
        obj.Put("oldUser", m_oldName);
        obj.Put("cLevel", GlobalVars.HeadStagePos);
        obj.Put("level", GlobalVars.AvailabeStageCount);
        obj.Put("heart", GlobalVars.HeartCount);
        obj.Put("ftue", GlobalVars.StageFTUEFinished);
        obj.Put("maxHeart", SaveDataInJson.Instance.GetInt("maxHeart"));
        obj.Put("firstLife", SaveDataInJson.Instance.GetInt("firstLife"));
        obj.Put("firstRevive", SaveDataInJson.Instance.GetInt("firstRevive"));

        Int64 heartTimeT = dateToTimeStamp(GlobalVars.GetHeartTime);
        obj.Put("heartTime", heartTimeT.ToString());
        obj.Put("skillFtue", SaveDataInJson.Instance.GetInt("skill_toturial"));
        obj.Put("skillFtue1", SaveDataInJson.Instance.GetInt("skillFtue"));
        int unlockStage = SaveDataInJson.Instance.GetInt("unlockStageNum");
        obj.Put("unlockStage", unlockStage);
        obj.Put("exp", GlobalVars.m_Player.m_TotalExp);
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("moonCoin", c);
        obj.Put("moon", c.RealValue);
        obj.Put("gold", DataManager.Instance.Gold);
        SaveDataInJson.Instance.readAntiCheat("localGold", c);
        obj.Put("localGold", c.RealValue);
        obj.Put("cheatN", SaveDataInJson.Instance.GetInt("cheatN"));
        obj.Put("vip", SaveDataInJson.Instance.GetInt("vip"));
        c.RealValue = 0;
        // items holds each item's old count and itemNums its pending change, both in m_useItems
        // order.
        JsonOrg.JsonArray arr = new JsonOrg.JsonArray();
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {

            int oldNum = DataManager.Instance.getItemOldNumber(DataManager.Instance.m_useItems[i]);
            arr.Put(oldNum);
        }
        obj.Put("items", arr);

        arr = new JsonOrg.JsonArray();
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            int change = DataManager.Instance.getItemChange(DataManager.Instance.m_useItems[i]);
            arr.Put(change);
        }
        obj.Put("itemNums", arr);

        // Slots are written as '|'-terminated numbers, so slots 2, 0 and 5 become "2|0|5|".
        string slot = string.Empty;
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            slot += ((int)GlobalVars.m_Player.m_SkillSlot[i]) + "|";
        }
        obj.Put("slot", slot);

        arr = new JsonOrg.JsonArray();
        // Stage arrays are copied and trimmed to the first AvailabeStageCount entries; with 35
        // stages open only indexes 0..34 are sent, and the count must not exceed the array length.
        List<int> stars = new List<int>(GlobalVars.StageStarArray);
        List<int> scores = new List<int>(GlobalVars.StageScoreArray);
        List<int> fails = new List<int>(GlobalVars.StageFailedArray);
        List<int> questStars = new List<int>(GlobalVars.StageQuestStarArray);

        int availableStageCount = GlobalVars.AvailabeStageCount;
        stars.RemoveRange(availableStageCount, stars.Count - availableStageCount);
        scores.RemoveRange(availableStageCount, scores.Count - availableStageCount);
        fails.RemoveRange(availableStageCount, fails.Count - availableStageCount);
        questStars.RemoveRange(availableStageCount, questStars.Count - availableStageCount);

        // arr now collects skill levels; it is put under skill only after the stage arrays are
        // added.
        for (int i = 0; i < SkillManager.SKILL_COUNT; i++)
        {
            arr.Put(SkillManager.m_Skills[i].m_curLevel);
        }

        JsonOrg.JsonArray scoreArr = new JsonOrg.JsonArray();
        for (int i = 0; i < scores.Count; i++)
        {
            scoreArr.Put(scores[i]);
        }
        obj.Put("scores", scoreArr);
        scoreArr = new JsonOrg.JsonArray();
        for (int i = 0; i < stars.Count; i++)
        {
            scoreArr.Put(stars[i]);
        }
        obj.Put("stars", scoreArr);
        scoreArr = new JsonOrg.JsonArray();
        for (int i = 0; i < fails.Count; i++)
        {
            scoreArr.Put(fails[i]);
        }
        obj.Put("fails", scoreArr);
        scoreArr = new JsonOrg.JsonArray();
        for (int i = 0; i < questStars.Count; i++)
        {
            scoreArr.Put(questStars[i]);
        }
        obj.Put("questStars", scoreArr);
        obj.Put("skill", arr);
        obj.Put("cloudNum", GlobalVars.CloudCollectNum);

        arr = new JsonOrg.JsonArray();

        // Achievement levels are sent in index order 0..9.
        for (int i = 0; i < m_archiveLevel.Length; i++)
        {
            arr.Put(m_archiveLevel[i]);
        }
        obj.Put("archive", arr);

        // The login and weichat claim times are sent only once a previous reply has provided them.
        if (!string.IsNullOrEmpty(m_loginTime))
        {
            obj.Put("loginTime", m_loginTime);
        }

        if (!string.IsNullOrEmpty(m_wxTime))
        {
            obj.Put("wxTime", m_wxTime);
        }

        if (SaveDataInJson.Instance.HasKeyInt("EveryDayGoldCloud"))
        {
            obj.Put("cloudTime", SaveDataInJson.Instance.GetString("EveryDayGoldCloud"));
        }
        obj.Put("LMNFx", PlayerPrefs.GetFloat("LMNFx").ToString());
        obj.Put("LMNEFx", PlayerPrefs.GetString("LMNEFx"));
        obj.Put("LMNFT", PlayerPrefs.GetString("LMNFT"));

        obj.Put("LMNPT", PlayerPrefs.GetString("LMNPT"));

        obj.Put("IsFirstPlay", PlayerPrefs.GetInt("IsFirstPlay"));

        obj.Put("FLog", PlayerPrefs.GetString("FLog"));

        obj.Put("FBCount", PlayerPrefs.GetInt("FBCount"));

        obj.Put("unlockLevelInGame", SaveDataInJson.Instance.GetInt("unlockLevelInGame"));
        obj.Put("unlockLevel", SaveDataInJson.Instance.GetInt("unlockLevel"));
        obj.Put("now", dateToTimeStamp(ServerTime));
        obj.Put("ward", SaveDataInJson.Instance.GetInt("ward"));
    }

    /// <summary>
    /// Joins values with ch and removes the trailing separator: [1, 2, 3] with "," gives "1,2,3",
    /// and an empty list gives an empty string.
    /// </summary>
    private string join(string ch, List<int> list)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < list.Count; i++)
        {
            sb.Append(list[i] + ch);
        }

        if (sb.Length > 0)
        {
            sb.Remove(sb.Length - ch.Length, ch.Length);
        }


        return sb.ToString();
    }

    private void clearArray(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = 0;
        }
    }

    /// <summary>
    /// Adds one heart per full heart interval elapsed since dt on the device's UTC clock; with a
    /// 600 s interval, 1500 s elapsed and 2 hearts it returns 4, and a dt in the future returns old
    /// unchanged.
    /// </summary>
    private int getExceptHeartCount(DateTime dt, int old)
    {
        float s = (float)(DateTime.UtcNow - dt).TotalSeconds;
        if (s <= 0)
        {
            return old;
        }

        int h = (int)(s / CapsConfig.Instance.GetHeartInterval);
        return old + h;
    }

    /// <summary>
    /// Overwrites local progress with the sync reply; every key read with a cast must be present,
    /// and a failure here is caught by onSyncUser's try block.
    /// </summary>
    public void syncLocalData(Hashtable ht)
    {
        for (int i = 0; i < m_archiveLevel.Length; i++)
        {
            m_archiveLevel[i] = (int)ht["archive" + i];
        }
        if (ht.Contains("vipTime"))
        {
            Int64 t = Convert.ToInt64(ht["vipTime"].ToString());
            DateTime dt = timeStampToDate(t).AddHours(8);
            VIP.Singleton.SaveGettingVIPDailyItems(dt);
        }
        else
        {
            SaveDataInJson.Instance.DeleteKey("vipTime");
        }


        // The login achievement is 1 only when the last claim falls on the same calendar day (year
        // and day of year) as ServerTime; a claim on day 100 checked on day 101 gives 0.
        if (ht.Contains("loginTime"))
        {
            m_loginTime = ht["loginTime"].ToString();
            long loginT = long.Parse(m_loginTime);
            DateTime lastLoginTime = timeStampToDate(loginT);
            if (lastLoginTime.Year != ServerTime.Year || lastLoginTime.DayOfYear != ServerTime.DayOfYear)
            {
                m_archiveLevel[(int)AchievementType.Login] = 0;
            }
            else
            {
                m_archiveLevel[(int)AchievementType.Login] = 1;
            }
        }
        else
        {
            m_archiveLevel[(int)AchievementType.Login] = 0;
        }

        if (ht.Contains("wxTime"))
        {
            m_wxTime = ht["wxTime"].ToString();
            long loginT = long.Parse(m_wxTime);
            DateTime lastLoginTime = timeStampToDate(loginT);
            AchiveState a = DataManager.Instance.getAchivementState(AchievementType.weichat);
            if (lastLoginTime.Year != ServerTime.Year || lastLoginTime.DayOfYear != ServerTime.DayOfYear)
            {
                m_archiveLevel[(int)AchievementType.weichat] = 0;
            }
            else
            {
                m_archiveLevel[(int)AchievementType.weichat] = 1;
            }
        }
        else
        {
            m_archiveLevel[(int)AchievementType.weichat] = 0;
        }


        // The weichat achievement target comes from the locally saved wxTime string, separate from
        // the server value handled just above.
        AchiveState ac = DataManager.Instance.getAchivementState(AchievementType.weichat);
        if (SaveDataInJson.Instance.HasKeyInt("wxTime"))
        {
            DateTime lastLoginTime = System.Convert.ToDateTime(SaveDataInJson.Instance.GetString("wxTime"));
            if (lastLoginTime.Year != ServerTime.Year || lastLoginTime.DayOfYear != ServerTime.DayOfYear)
            {
                ac.m_target = 0;
            }
            else
            {
                ac.m_target = 1;
            }
        }
        else
        {
            ac.m_target = 0;
        }

        AchiveState lc = DataManager.Instance.getAchivementState(AchievementType.Login);
        lc.m_target = 1;

        int max = (int)ht["maxHeart"];
        SaveDataInJson.Instance.SetInt("vip", (int)ht["vip"]);
        SaveDataInJson.Instance.SetInt("firstLife", (int)ht["firstLife"]);
        SaveDataInJson.Instance.SetInt("firstRevive", (int)ht["firstRevive"]);
        SaveDataInJson.Instance.SetInt("buyPack", (int)ht["buyPack"]);
        SaveDataInJson.Instance.SetInt("maxHeart", max);
        GlobalVars.MaxHeartCount = max;
        GlobalVars.AvailabeStageCount = (int)ht["level"];
        SaveDataInJson.Instance.SetInt("StageAvailableCount", GlobalVars.AvailabeStageCount);
        SaveDataInJson.Instance.SetInt("firstCharge", (int)ht["firstCharge"]);
        GlobalVars.HeadStagePos = (int)ht["cLevel"];
        GlobalVars.StageFTUEFinished = (int)ht["ftue"];
        SaveDataInJson.Instance.SetInt("StageFTUEFinished", GlobalVars.StageFTUEFinished);
        // c holds the server's gold here but is saved only further down, after the cloud
        // achievement refresh.
        AntiCheat c = new AntiCheat(0);
        c.RealValue = (int)ht["gold"];



        GlobalVars.CloudCollectNum = (int)ht["cloudNum"];

        AchiveState ar = DataManager.Instance.getAchivementState(AchievementType.CloudChaser);
        ar.m_target = GlobalVars.CloudCollectNum;

        DataManager.Instance.refreshAllAchive(false);
        UIMapHeart heart = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        if (heart != null)
        {
            heart.refreshAchiveNum();
        }


        SaveDataInJson.Instance.SetInt("CollectGoldCloudNum", GlobalVars.CloudCollectNum);
        SaveDataInJson.Instance.saveAntiCheat("gold", c);
        c.RealValue = (int)ht["moon"];
        SaveDataInJson.Instance.saveAntiCheat("moonCoin", c);

        if (ht.ContainsKey("cheatN"))
        {
            SaveDataInJson.Instance.SetInt("cheatN", (int)ht["cheatN"]);
        }

        // Item counts arrive '|'-separated in m_useItems order; positions missing from the reply
        // become 0, so with five items and "3|0|1" the last two are zeroed.
        string itemString = ht["items"].ToString();
        string[] items = ht["items"].ToString().Split('|');
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            if (i >= items.Length)
            {
                c.RealValue = 0;
            }
            else
            {
                c.RealValue = int.Parse(items[i]);
            }
            SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], c);
        }

        GlobalVars.HeartCount = (int)ht["heart"];
        SaveDataInJson.Instance.SetInt("unlockLevel", (int)ht["unlockLevel"]);
        SaveDataInJson.Instance.SetInt("unlockLevelInGame", (int)ht["unlockLevelInGame"]);
        Int64 hearT = Int64.Parse(ht["heartTime"].ToString());
        GlobalVars.GetHeartTime = timeStampToDate(hearT);
        SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
        // unlockStageNum keeps the larger of the local and server values, so a sync never lowers
        // it.
        SaveDataInJson.Instance.SetInt("unlockStageNum", Mathf.Max(SaveDataInJson.Instance.GetInt("unlockStageNum"), (int)ht["unlockStage"]));
        SaveDataInJson.Instance.SetInt("skill_toturial", (int)ht["skillFtue"]);
        SaveDataInJson.Instance.SetInt("skillFtue", (int)ht["skillFtue1"]);
        GlobalVars.m_Player.m_curLevel = (int)ht["ward"];
        SaveDataInJson.Instance.SetInt("ward", GlobalVars.m_Player.m_curLevel);
        CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;

        // Stars, scores and fails are restored only when scores is non-empty; positions after the
        // reply's entries are zeroed, and the three strings must have matching lengths.
        if (!string.IsNullOrEmpty(ht["scores"].ToString()))
        {
            string[] scores = ht["scores"].ToString().Split('|');
            string[] stars = ht["stars"].ToString().Split('|');
            string[] fails = ht["fails"].ToString().Split('|');
            int i = 0;
            for (; i < scores.Length; i++)
            {
                GlobalVars.StageStarArray[i] = int.Parse(stars[i]);
                GlobalVars.StageScoreArray[i] = int.Parse(scores[i]);
                GlobalVars.StageFailedArray[i] = int.Parse(fails[i]);
            }
            for (; i < GlobalVars.StageStarArray.Length; i++)
            {
                GlobalVars.StageStarArray[i] = 0;
                GlobalVars.StageScoreArray[i] = 0;
                GlobalVars.StageFailedArray[i] = 0;
            }
        }
        SaveDataInJson.Instance.SetIntArray("StageStars", GlobalVars.StageStarArray);
        SaveDataInJson.Instance.SetIntArray("StageScores", GlobalVars.StageScoreArray);
        SaveDataInJson.Instance.SetIntArray("StageFailed", GlobalVars.StageFailedArray);

        // Each skill keeps the higher of its local and server level before being saved.
        int[] skills = new int[SkillManager.SKILL_COUNT];
        string[] skillstr = ht["skill"].ToString().Split('|');
        for (int i = 0; i < SkillManager.SKILL_COUNT; i++)
        {
            int s1 = int.Parse(skillstr[i]);
            SkillManager.m_Skills[i].m_curLevel = Mathf.Max(SkillManager.m_Skills[i].m_curLevel, s1);
            skills[i] = SkillManager.m_Skills[i].m_curLevel;
        }
        SkillManager.Singleton.SaveToSkillData(skills);

        // Slot numbers come '|'-separated; at most 3 slots are saved, and the reply needs one
        // entry per player slot.
        int[] slots = new int[3];
        skillstr = ht["slot"].ToString().Split('|');
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            GlobalVars.m_Player.m_SkillSlot[i] = (SkillType)(int.Parse(skillstr[i]));
            slots[i] = int.Parse(skillstr[i]);
        }
        SaveDataInJson.Instance.SetIntArray("SkillSlot", slots);
    }

    /// <summary>
    /// Grows the list with zeros when index is past the end and stores v; otherwise keeps the
    /// larger value, so [4, 9] with index 3 and v 7 becomes [4, 9, 0, 7].
    /// </summary>
    private void insertToList(List<int> l, int index, int v)
    {
        if (index >= l.Count)
        {
            int[] arr = new int[index - l.Count + 1];
            l.AddRange(arr);
            l[index] = v;
        }
        else
        {
            l[index] = Mathf.Max(v, l[index]);
        }
    }


    /// <summary>
    /// Sends delete_user for the device-id account when a bind found no existing account; the queue
    /// moves on at once without waiting for the reply.
    /// </summary>
    private void deleteUser()
    {
        if (m_deleteAccount)
        {
            KiiServerCodeEntry entry = Kii.ServerCodeEntry("delete_user");
            JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
            obj.Put("user", GlobalVars.GetDeviceID());
            KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
            entry.Execute(arg, onDeleteUser);
        }
        moveNext();
    }


    /// <summary>
    /// The reply is only logged.
    /// </summary>
    private void onDeleteUser(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e != null)
        {
            Debug.Log("delete wrong");
        }
        else
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("delete user: " + returnStr);
        }
    }

    private void loginSocial()
    {
        m_isLoginingSocial = true;
        SocialManager.Instance.CurrentPlatform.Login(onLoginSocial);
    }

    /// <summary>
    /// Records an error when the platform is still not logged in; on success it remembers the
    /// social login so later auto logins include the social steps.
    /// </summary>
    private void onLoginSocial()
    {
        if (!SocialManager.Instance.CurrentPlatform.IsLogin)
        {
            m_error = "not login";
        }
        else
        {
            m_updateItemChange = false;
            IsAutoLoginSocial = true;
            Debug.Log("login socail success");
            SaveDataInJson.Instance.SetInt("socialSuccess", 1);
        }
        moveNext();
    }

    private void getSocialFriends()
    {
        SocialManager.Instance.CurrentPlatform.getFriends(onGetSocialFriends);
    }

    /// <summary>
    /// Rebuilds m_friends from the platform's friend list; a null list is recorded as an error,
    /// leaving the table empty.
    /// </summary>
    private void onGetSocialFriends()
    {
        m_friends.Clear();
        if (SocialManager.Instance.CurrentPlatform.Friends == null)
        {
            m_error = "friends wrong";
        }
        else
        {
            for (int i = 0; i < SocialManager.Instance.CurrentPlatform.Friends.Count; i++)
            {
                SocialUser su = SocialManager.Instance.CurrentPlatform.Friends[i];
                m_friends[su.Id] = su;
            }
        }
        moveNext();
    }

    /// <summary>
    /// Descending by total level: friends at 12 and 8 give 8 - 12 = -4, so the level-12 friend
    /// comes first.
    /// </summary>
    private int sortFriend(FriendData d1, FriendData d2)
    {
        return d2.m_totalLevel - d1.m_totalLevel;
    }

    /// <summary>
    /// The code is upper-cased before it is sent to reward_code.
    /// </summary>
    public void getRewardCode(string code, Action<RewardState, CloudReward> callback)
    {
        m_rewardCallback = callback;
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("reward_code");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("reward", code.ToUpper());
        obj.Put("user", m_userName);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onGetReward);
    }

    /// <summary>
    /// err or an exception maps to CodeNotExist, a used key to CodeHasBeenUsed; otherwise the
    /// reward is built from the reply, handed to the callback, and then marked finished on the
    /// server without waiting for a reply.
    /// </summary>
    private void onGetReward(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("get reward " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                m_rewardCallback(RewardState.CodeNotExist, null);
            }
            else
            {
                if (ht.ContainsKey("used"))
                {
                    m_rewardCallback(RewardState.CodeHasBeenUsed, null);
                    return;
                }


                CloudReward reward = new CloudReward();
                reward.RewardCode = ht["RewardCode"].ToString();
                reward.RewardTypeValue = (RewardType)Convert.ToInt32(ht["RewardType"]);
                reward.Name = ht["Name"].ToString();
                reward.Value1 = ht["Value1"].ToString();
                reward.Value2 = ht["Value2"].ToString();
                reward.StartTime = Convert.ToDateTime(ht["StartTime"]);
                reward.EndTime = Convert.ToDateTime(ht["EndTime"]);
                
                m_rewardCallback(RewardState.GetRewardSuccess, reward);
                entry = Kii.ServerCodeEntry("finish_reward");
                JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
                obj.Put("reward", reward.RewardCode);
                obj.Put("user", m_userName);
                arg = KiiServerCodeEntryArgument.NewArgument(obj);
                entry.Execute(arg, null);
            }

        }
        else
        {
            Debug.Log("get reward wrong");
            m_rewardCallback(RewardState.CodeNotExist, null);
        }
    }

    /// <summary>
    /// Sends the ids of all current social friends to get_friends; onGetFriends turns the reply
    /// into m_kiiFriends.
    /// </summary>
    private void getFriends()
    {
        Debug.Log("call get friend");
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("get_friends");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        JsonOrg.JsonArray ids = new JsonOrg.JsonArray();
        foreach (var it in m_friends.Keys)
        {
            ids.Put(it);
        }

        obj.Put("ids", ids);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onGetFriends);
    }

    /// <summary>
    /// Rebuilds m_kiiFriends from the reply, sorted by descending level; success marks the login as
    /// full and records the social login in GlobalVars.
    /// </summary>
    private void onGetFriends(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("get friend " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                m_error = "get frientd: " + ht["err"].ToString();
                moveNext();
                return;
            }

            ArrayList list = (ArrayList)ht["list"];
            m_kiiFriends.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                Hashtable h = (Hashtable)list[i];
                FriendData data = new FriendData();
                data.m_userId = h["id"].ToString();
                // Reply ids are matched against lower-cased platform ids and replaced by the
                // platform's original casing, so "abc" from the server becomes "AbC" when that
                // friend's id is "AbC".
                foreach (SocialUser su in SocialManager.Instance.CurrentPlatform.Friends)
                {
                    if (su.Id.ToLower() == data.m_userId)
                    {
                        data.m_userId = su.Id;
                        break;
                    }
                }
                data.m_totalLevel = (int)h["level"];
                data.m_currentLevel = (int)h["cLevel"];
                m_kiiFriends.Add(data);
            }

            m_kiiFriends.Sort(sortFriend);
            IsFullLogin = true;
            GlobalVars.FaceBookLogin = 1;
        }
        else
        {
            m_error = "get friend fail";
        }
        moveNext();
    }

    /// <summary>
    /// Drops friend data and icon callbacks held by views of the scene being unloaded.
    /// </summary>
    public void clearWhenUnloadScene()
    {
        m_friendsDataCallback = null;
        if (SocialManager.Instance.CurrentPlatform != null)
        {
            SocialManager.Instance.CurrentPlatform.clearIconCallback();
            foreach (var it in m_friends.Values)
            {
                it.clearCallback();
            }
        }
    }

    /// <summary>
    /// Requests every server friend's result for one stage; with no server friends the callback
    /// runs immediately. The server stage index is one lower, so level 5 is sent as stage 4.
    /// </summary>
    public void getFriendsLevelData(int level, Action callback)
    {
        if (m_kiiFriends.Count <= 0)
        {
            callback();
            return;
        }
        m_friendsDataCallback = callback;
        m_curretnFriendLevel = level;
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("get_friend_level");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        JsonOrg.JsonArray ids = new JsonOrg.JsonArray();
        for (int i = 0; i < m_kiiFriends.Count; i++)
        {
            ids.Put(m_kiiFriends[i].m_userId);
        }
        obj.Put("users", ids);
        obj.Put("stage", level - 1);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onGetFriendsLevelData);
    }

    /// <summary>
    /// Each row is added to the matching social friend's level data; only rows for the requested
    /// level go into m_friendsLevel, and a successful reply also records the level and recomputes
    /// the rank.
    /// </summary>
    private void onGetFriendsLevelData(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("get friend level  " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                m_error = "get frientd: " + ht["err"].ToString();
                if (m_friendsDataCallback != null)
                {
                    m_friendsDataCallback();
                }
                // After a server error the callback runs and the level is not recorded as fetched.
                return;
            }

            ArrayList list = (ArrayList)ht["list"];
            m_friendsLevel.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                Hashtable h = (Hashtable)list[i];
                FriendLevelData data = new FriendLevelData();
                SocialUser su = null;
                m_friends.TryGetValue(h["user"].ToString(), out su);

                data.m_score = (int)h["score"];
                data.m_star = (int)h["star"];
                data.m_id = h["user"].ToString();
                int level = (int)h["level"];
                if (level == m_curretnFriendLevel)
                {
                    m_friendsLevel.Add(data);
                }
                if (su != null)
                {
                    su.addLevelData(level, data);
                }
            }
            m_savedFriendLevel.Add(m_curretnFriendLevel);

            setCheckRank();
        }
        else
        {
            Debug.Log("get friend level wrong " + e.Message);
            // On an exception the requested level is cleared, but the callback still runs below.
            m_curretnFriendLevel = -1;
        }

        if (m_friendsDataCallback != null)
        {
            m_friendsDataCallback();
        }
    }

    /// <summary>
    /// Calls delete_user synchronously, waiting for the reply, then wipes saved data and
    /// PlayerPrefs; the application quits only if the reply contains success.
    /// </summary>
    public void clearAccount()
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("delete_user");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        KiiServerCodeExecResult result = entry.Execute(arg);
        Debug.Log(result.ReturnedValue);

        SaveDataInJson.Instance.clearData();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        if (((Hashtable)JSON.JsonDecode(result.ReturnedValue.GetString("returnedValue"))).ContainsKey("success"))
        {
            Application.Quit();
        }
    }

    public void getUser()
    {
        SocialManager.Instance.CurrentPlatform.getUser(onGetUser);
    }

    /// <summary>
    /// Takes the display name from the platform and lets the queue continue.
    /// </summary>
    private void onGetUser()
    {
        m_displayName = SocialManager.Instance.CurrentPlatform.UserName;
        moveNext();
    }

    /// <summary>
    /// Marks the friends as asked before the platform replies so they cannot be asked twice;
    /// onAskForHeart unmarks them on failure. An empty list returns without calling the callback.
    /// </summary>
    public void askForHeart(List<SocialUser> users, Action callback = null)
    {
        if (users.Count <= 0)
        {
            return;
        }

        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_AskHeart"), ASK_HEART, GAME_NAME, users, onAskForHeart);
        for (int i = 0; i < users.Count; i++)
        {
            m_askedFriends.Add(users[i].Id);
        }
        m_askHeartCallback = callback;
    }

    public void askForKey(List<SocialUser> users, Action callback = null)
    {
        if (users.Count <= 0)
        {
            return;
        }
        // The request type carries the current stage, so stage 12 sends "askKey_12".
        string d = ASK_KEY + GlobalVars.CurStageNum;
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_AskKey"), d, GAME_NAME, users, onAskForKey);
        for (int i = 0; i < users.Count; i++)
        {
            m_askKeyFriends.Add(users[i].Id);
        }
        // Key requests share m_askHeartCallback with heart requests, so a newer ask of either kind
        // replaces the pending callback.
        m_askHeartCallback = callback;
    }

    /// <summary>
    /// Failure unmarks the friends so they can be asked again; success persists the list.
    /// </summary>
    private void onAskForKey(bool success, List<SocialUser> user)
    {
        if (!success)
        {
            for (int i = 0; i < user.Count; i++)
            {
                m_askKeyFriends.Remove(user[i].Id);
            }
        }
        else
        {
            saveAskKeyFriends();
        }

        if (m_askHeartCallback != null)
        {
            m_askHeartCallback();
        }
    }

    private void onAskForHeart(bool success, List<SocialUser> user)
    {
        if (!success)
        {
            for (int i = 0; i < user.Count; i++)
            {
                if (m_askedFriends.Contains(user[i].Id))
                {
                    m_askedFriends.Remove(user[i].Id);
                }
            }
        }
        else
        {
            saveAskHeartFriends();
        }

        if (m_askHeartCallback != null)
        {
            m_askHeartCallback();
        }
    }

    /// <summary>
    /// The friend is marked and saved as given right after the request is handed to the platform;
    /// the callback below unmarks on failure.
    /// </summary>
    public void giveHeart(SocialUser user, SocialPlatform.AskFriendCallback callback = null)
    {
        if (user == null)
        {
            return;
        }
        List<SocialUser> list = new List<SocialUser>();
        list.Add(user);
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_SendHeart"), GIVE_HEART, GAME_NAME, list, delegate(bool success, List<SocialUser> users)
        {
            // A heart that could not be sent can be given again.
            if (!success)
            {
                m_giveHeartFriends.Remove(user.Id);
                saveGiveHeartFriends();
            }
            if (callback != null)
            {
                callback(success, users);
            }
        });
        m_giveHeartFriends.Add(user.Id);
        saveGiveHeartFriends();
    }

    /// <summary>
    /// Key gifts are not tracked per day; the request type is "giveKey_" followed by key.
    /// </summary>
    public void giveKey(SocialUser user, string key, SocialPlatform.AskFriendCallback callback = null)
    {
        if (user == null)
        {
            return;
        }
        List<SocialUser> list = new List<SocialUser>();
        list.Add(user);
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_SendKey"), GIVE_KEY + key, GAME_NAME, list, callback);
    }

    /// <summary>
    /// Clears and saves the three per-day friend lists when the UTC date differs from the last
    /// recorded day and time has moved forward; a clock moved back does not count as a new day.
    /// </summary>
    public void checkDay()
    {
        DateTime d = DateTime.UtcNow;
        bool isNewDay = true;
        if (SaveDataInJson.Instance.HasKeyInt("lastDayTime"))
        {
            string t = SaveDataInJson.Instance.GetString("lastDayTime");
            DateTime last = DateTime.Parse(t);
            isNewDay = d > last && (last.Year != d.Year || last.Month != d.Month || last.Day != d.Day);
        }

        if (isNewDay)
        {
            m_askedFriends.Clear();
            m_giveHeartFriends.Clear();
            m_askKeyFriends.Clear();
            saveAskHeartFriends();
            saveGiveHeartFriends();
            saveAskKeyFriends();
            SaveDataInJson.Instance.SetString("lastDayTime", d.ToString());
        }
    }

    /// <summary>
    /// Saved form is each id followed by a comma, e.g. {a, b} becomes "a,b,"; the constructor
    /// splits it back.
    /// </summary>
    private void saveGiveHeartFriends()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var it in m_giveHeartFriends)
        {
            sb.Append(it + ",");
        }

        SaveDataInJson.Instance.SetString("give_heart_friends", sb.ToString());
    }

    private void saveAskHeartFriends()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var it in m_askedFriends)
        {
            sb.Append(it + ",");
        }

        SaveDataInJson.Instance.SetString("ask_heart_friends", sb.ToString());
    }

    private void saveAskKeyFriends()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var it in m_askKeyFriends)
        {
            sb.Append(it + ",");
        }

        SaveDataInJson.Instance.SetString("ask_key_friends", sb.ToString());
    }

    /// <summary>
    /// Accepting a heart only deletes the request from the platform here.
    /// </summary>
    public void receiveHeart(SocialRequest request)
    {
        SocialManager.Instance.CurrentPlatform.deleteRequest(request);
    }

    /// <summary>
    /// Starts flow kii with a single login sync, using the saved account id or the device id when
    /// none is saved.
    /// </summary>
    public void loginKii(Action<bool> callback)
    {
        m_updateItemChange = true;
        clearOp();
        m_loginCallback = callback;
        if (SaveDataInJson.Instance.HasKeyInt("user_name"))
        {
            m_userName = SaveDataInJson.Instance.GetString("user_name");
        }
        else
        {
            m_userName = GlobalVars.GetDeviceID();
        }
        m_currentLoginAction = LoginAction.login;
        addOp(syncUser);
        beginSyn("kii");
    }

    /// <summary>
    /// Uploads json to a bucket under flow id bucket, preceded by a login sync when no Kii login
    /// exists; onSynFinish shows the result and calls the callback.
    /// </summary>
    public void addToBucket(string bucket, string json, Action<bool> callback)
    {
        m_addBucketCallback = callback;
        m_bucketName = bucket;
        m_jsonData = json;
        clearOp();
        if (!m_isKiiLogin)
        {
            m_currentLoginAction = LoginAction.login;
            addOp(syncUser);
        }
        addOp(doAddToBucket);
        beginSyn("bucket");
    }

    /// <summary>
    /// The stored JSON is cleared right after the request is sent.
    /// </summary>
    private void doAddToBucket()
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("add_bucket");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        obj.Put("bucket", m_bucketName);
        obj.Put("json", m_jsonData);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onAddToBucket);
        m_jsonData = string.Empty;
    }

    private void onAddToBucket(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e != null)
        {
            m_error = e.Message;
        }
        else
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("add bucket " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                m_error = "get frientd: " + ht["err"].ToString();
            }
        }

        moveNext();
    }

    /// <summary>
    /// Ignored while a manual login is running. Queues a sync with the saved or device account, and
    /// when a social login succeeded before and the account is linked, also the social login,
    /// account check, friend fetching and account cleanup steps.
    /// </summary>
    public void autoLogin(string udid, Action<bool> callback)
    {
        if (m_isInManuLogin)
        {
            return;
        }
        Debug.Log("auto login");
        IsInAutoLogin = true;
        m_isLoginingSocial = false;
        m_isKiiLogin = false;
        IsFullLogin = false;
        IsAutoLoginSocial = false;
        m_lastCheckRank = -1;
        if (UITip.Instance != null)
        {
            UITip.Instance.showLoad();
        }
        if (SaveDataInJson.Instance.HasKeyInt("socialSuccess") && SaveDataInJson.Instance.GetInt("socialSuccess") == 1)
        {
            IsAutoLoginSocial = true;
        }
        clearOp();
        m_loginCallback = callback;
        if (IsAutoLoginSocial)
        {
            addOp(showWatiting);
        }
        //login
        m_userName = GlobalVars.GetDeviceID();
        if (SaveDataInJson.Instance.HasKeyInt("user_name"))
        {
            m_userName = SaveDataInJson.Instance.GetString("user_name");
        }
        m_currentLoginAction = LoginAction.login;
        addOp(syncUser);

        if (SocialManager.Instance.IsEnable() && !m_anonymous && IsAutoLoginSocial)
        {
            addOp(hideWating);
            addOp(loginSocial);
            addOp(checkChangeUesr);
            addOp(showWatiting);
            addOp(getUser);
            addOp(getSocialFriends);
            addOp(getFriends);
            addOp(deleteUser);
            addOp(hideWating);
        }
        beginSyn("auto");
    }

    /// <summary>
    /// Only records the error; it is handed to the wait window as its timeout handler.
    /// </summary>
    private void loginTimeout()
    {
        m_error = "time out";
    }

    /// <summary>
    /// When the social account differs from a linked account, asks the player whether to switch and
    /// stops the queue; otherwise the social id becomes the saved account, anonymity is cleared,
    /// and the queue continues.
    /// </summary>
    private void checkChangeUesr()
    {
        if (m_userName != SocialManager.Instance.CurrentPlatform.UserId && !m_anonymous)
        {
            m_oldName = m_userName;
            UIPopup.Instance.show(string.Format(Localization.Get("change_user_alert"), SocialManager.Instance.CurrentPlatform.GetSocialName()), true, onChangeUserOk, onChangeUserCancel);
            stop();
        }
        else
        {
            m_userName = SocialManager.Instance.CurrentPlatform.UserId;
            SaveDataInJson.Instance.SetString("user_name", m_userName);
            m_anonymous = false;
            PlayerPrefs.SetInt("anonymous", 0);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            PlayerPrefs.Save();
            moveNext();
        }
    }

    /// <summary>
    /// Restarts as a manual login with the change action; changeAction is false, so manuLogin keeps
    /// LoginAction.change.
    /// </summary>
    private void onChangeUserOk()
    {
        IsInAutoLogin = false;
        m_userName = SocialManager.Instance.CurrentPlatform.UserId;
        m_currentLoginAction = LoginAction.change;
        m_userHeadPhoto = null;
        manuLogin(SocialManager.Instance.CurrentPlatform.UserId, m_loginCallback, false);
    }

    /// <summary>
    /// The queue was already stopped by checkChangeUesr, so this only records the error, logs out
    /// of the platform and hides the waiting UI.
    /// </summary>
    private void onChangeUserCancel()
    {
        m_error = "user cancel change user";
        SocialManager.Instance.CurrentPlatform.Logout(null);
        hideWating();
        if (UITip.Instance != null)
        {
            UITip.Instance.hideLoad(true);
        }
    }

    private void onWaitCancel()
    {
        m_error = "cancel";
        moveNext();
    }

    /// <summary>
    /// Set while a manual login runs; autoLogin refuses to start during it, and stop and
    /// onSynFinish clear it.
    /// </summary>
    private bool m_isInManuLogin = false;
    public override void stop()
    {
        m_isInManuLogin = false;
        base.stop();
    }

    /// <summary>
    /// Resets local progress to a new-player state: 5 max hearts, stage 1, no skills, slots or
    /// items, zeroed stage results, and 150 gold, then saves both data files.
    /// </summary>
    public void clearData()
    {
        GlobalVars.MaxHeartCount = 5;
        SaveDataInJson.Instance.SetInt("maxHeart", 5);
        GlobalVars.HeartCount = GlobalVars.MaxHeartCount;
        GlobalVars.StageFTUEFinished = 0;
        GlobalVars.AvailabeStageCount = 1;
        GlobalVars.HeadStagePos = 1;
        GlobalVars.m_Player.m_MoonScrap.RealValue = 0;
        GlobalVars.m_Player.m_curLevel = 1;
        GlobalVars.m_Player.m_curNeedExp = 100;
        GlobalVars.m_Player.m_TotalExp = 0;
        GlobalVars.CloudCollectNum = 0;
        GlobalVars.GetHeartTime = timeStampToDate(0);
        SaveDataInJson.Instance.SetInt("cheatN", 0);


        m_kiiFriends.Clear();
        m_friends.Clear();
        m_friendsLevel.Clear();
        for (int i = 0; i < SkillManager.SKILL_COUNT; i++)
        {
            SkillManager.m_Skills[i].m_curLevel = 0;
        }
        int[] skillSlot = new int[3];
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            GlobalVars.m_Player.m_SkillSlot[i] = SkillType.SK_Invalid;
        }
        for (int i = 0; i < GlobalVars.StageScoreArray.Length; i++)
        {
            GlobalVars.StageScoreArray[i] = 0;
            GlobalVars.StageStarArray[i] = 0;
            GlobalVars.StageFailedArray[i] = 0;
        }

        for (int i = 0; i < m_archiveLevel.Length; i++)
        {
            m_archiveLevel[i] = 0;
        }

        m_loginTime = string.Empty;

        SaveDataInJson.Instance.SetInt("unlockStageNum", 0);
        SaveDataInJson.Instance.SetInt("unlockLevel", 0);
        SaveDataInJson.Instance.SetInt("unlockLevelInGame", 0);
        SaveDataInJson.Instance.SetInt("CollectGoldCloudNum", 0);
        SaveDataInJson.Instance.SetInt("WindMillRotationSpeed", 0);
        SaveDataInJson.Instance.SetString("GetHeartTime", Convert.ToString(GlobalVars.GetHeartTime));
        SaveDataInJson.Instance.saveAntiCheat("PlayerMoonScrap", GlobalVars.m_Player.m_MoonScrap);
        SaveDataInJson.Instance.SetInt("ward", 0);
        SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
        SaveDataInJson.Instance.SetInt("StageFTUEFinished", GlobalVars.StageFTUEFinished);
        SaveDataInJson.Instance.SetInt("StageAvailableCount", GlobalVars.AvailabeStageCount);
        SaveDataInJson.Instance.SetInt("HeadStagePos", GlobalVars.HeadStagePos);
        SaveDataInJson.Instance.DeleteKey("moonCoin", true);
        int[] skillList = new int[SkillManager.SKILL_COUNT];
        for (int i = 0; i < SkillManager.SKILL_COUNT; i++)
        {
            skillList[i] = 0;
        }
        SkillManager.Singleton.SaveToSkillData(skillList);
        SaveDataInJson.Instance.SetIntArray("SkillSlot", skillSlot);
        SaveDataInJson.Instance.SetIntArray("StageScores", GlobalVars.StageScoreArray);
        SaveDataInJson.Instance.SetIntArray("StageStars", GlobalVars.StageStarArray);
        SaveDataInJson.Instance.SetIntArray("StageFailed", GlobalVars.StageFailedArray);
        AntiCheat c = new AntiCheat(0);

        SaveDataInJson.Instance.saveAntiCheat("localGold", c);
        SaveDataInJson.Instance.saveAntiCheat("localMoon", c);
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], c);
        }

        DataManager.Instance.clearAllItemChange();

        AchiveState a = DataManager.Instance.getAchivementState(AchievementType.FaceBook);
        a.m_target = 0;
        a.refreshState();

        c.RealValue = 150;
        SaveDataInJson.Instance.saveAntiCheat("gold", c);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        PlayerModel.mInstance.ForceRefreshLMN(1);
    }

    /// <summary>
    /// Sends a logout sync, then doLogout clears local data; onSynFinish either restarts an auto
    /// login or reports a connection failure.
    /// </summary>
    public void logout()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(-1, Localization.Get("login_wating"), null, null);
        m_error = string.Empty;
        GlobalVars.FaceBookLogin = 0;
        clearOp();
        m_currentLoginAction = LoginAction.logout;
        addOp(syncUser);
        addOp(doLogout);
        beginSyn("logout");
    }

    /// <summary>
    /// Wipes local progress, logs out of the platform, forgets the saved account and social login,
    /// and returns to anonymous before continuing the queue.
    /// </summary>
    public void doLogout()
    {
        clearWhenUnloadScene();
        clearData();
        SocialManager.Instance.CurrentPlatform.Logout(null);
        PlayerPrefs.DeleteKey("anonymous");
        SaveDataInJson.Instance.DeleteKey("user_name");
        SaveDataInJson.Instance.DeleteKey("socialSuccess");
        m_userHeadPhoto = null;
        m_kiiFriends.Clear();
        m_anonymous = true;
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        PlayerPrefs.Save();
        moveNext();
    }

    /// <summary>
    /// Claims an achievement level on update_archive_new, sending moon coins, hearts and the server
    /// clock; for the MI publisher, archives 3 and 7 add 5 and 300 to the local gold sent.
    /// </summary>
    public void updateArchive(int archive, int level, Action<bool> callback)
    {
        m_updateArchiveCallback = callback;
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("update_archive_new");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        obj.Put("archive", archive);
        obj.Put("level", level);
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("moonCoin", c);
        obj.Put("moon", c.RealValue);
        SaveDataInJson.Instance.readAntiCheat("localGold", c);
        if (Publisher.IsEnable())
        {
            if (ArkConfig.GetPublisher() == Publisher_Type.MI)
            {
                if (archive == 3)
                {
                    obj.Put("localGold", c.RealValue + 5);
                }
                else if (archive == 7)
                {
                    obj.Put("localGold", c.RealValue + 300);
                }
                else
                {
                    obj.Put("localGold", c.RealValue);
                }
            }
            else
            {
                obj.Put("localGold", c.RealValue);
            }
        }
        else
        {
            obj.Put("localGold", c.RealValue);
        }
        obj.Put("heart", GlobalVars.HeartCount);
        obj.Put("now", dateToTimeStamp(ServerTime));
        obj.Put("maxHeart", GlobalVars.MaxHeartCount);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onUpdateArchive);
    }

    /// <summary>
    /// On success the server's achievement level, gold and moon coins replace local values; the
    /// login and weichat achievements also store their claim times, and weichat adds one heart.
    /// </summary>
    private void onUpdateArchive(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("update archive  " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            if (ht.ContainsKey("err"))
            {
                Debug.Log("update archive error " + ht["err"].ToString());
                m_updateArchiveCallback(false);
                return;
            }

            int archive = (int)ht["archive"];
            m_archiveLevel[archive] = (int)ht["level"];

            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.saveAntiCheat("localGold", c);
            c.RealValue = (int)ht["gold"];
            SaveDataInJson.Instance.saveAntiCheat("gold", c);
            c.RealValue = (int)ht["moon"];
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", c);

            UINoMoreHearts.m_isDiscount = false;
            if (archive == (int)AchievementType.Login)
            {
                if (ht.ContainsKey("loginTime"))
                {
                    m_loginTime = ht["loginTime"].ToString();
                    long t2 = Convert.ToInt64(m_loginTime);
                    // Converts the millisecond claim time the same way as timeStampToDate before
                    // saving it as text.
                    DateTime d = new DateTime(1970, 1, 1);
                    d = d.AddMilliseconds(t2);
                    SaveDataInJson.Instance.SetString("LastCollectLoginArchivementTime", d.ToString());
                }
                else
                {
                    m_loginTime = string.Empty;
                    SaveDataInJson.Instance.DeleteKey("LastCollectLoginArchivementTime");
                }
            }

            if (archive == (int)AchievementType.weichat)
            {
                if (ht.ContainsKey("wxTime"))
                {
                    m_wxTime = ht["wxTime"].ToString();
                }
                else
                {
                    m_wxTime = string.Empty;
                }
                GlobalVars.AddHeart(1);
            }
            AchiveState s = DataManager.Instance.getAchivementState((AchievementType)archive);
            s.refreshState();
            m_updateArchiveCallback(true);
        }
        else
        {
            Debug.Log("update archive  " + e.Message);
            m_updateArchiveCallback(false);
        }
    }

    /// <summary>
    /// Opens the wait window with no fixed duration; cancelling sets an error and advances the
    /// queue, and the timeout only records an error.
    /// </summary>
    private void showWatiting()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().setCancel(onWaitCancel);
        UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(-1, Localization.Get("login_wating"), null, loginTimeout);
        moveNext();
    }

    private void hideWating()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        moveNext();
    }

    private void showTip()
    {
        UITip.Instance.show(Localization.Get("login_facebook"));
        moveNext();
    }

    /// <summary>
    /// A forced login uses LoginAction.force; if it fails, onSynFinish opens the change-device
    /// window instead of calling the callback.
    /// </summary>
    public void forceLogin(Action<bool> callback)
    {
        IsInAutoLogin = false;
        m_currentLoginAction = LoginAction.force;
        manuLogin(string.Empty, callback, false);
    }

    /// <summary>
    /// Starts flow manu: show waiting, social login, account check, display name, sync, friends,
    /// account cleanup and a tip. changeAction picks bind for anonymous players and change
    /// otherwise, keeping the previous account in m_oldName.
    /// </summary>
    public void manuLogin(string email, Action<bool> callback, bool changeAction)
    {
        m_isInManuLogin = true;
        m_isLoginingSocial = false;
        m_lastCheckRank = -1;
        m_loginCallback = callback;
        if (FacebookPanel.Instance != null)
        {
            FacebookPanel.Instance.hide();
        }

        UITip.Instance.showLoad();

        // During an auto login of a linked account the social steps are appended to the running
        // queue and no new flow starts; for an anonymous player the auto login is stopped and a
        // full manual flow begins.
        if (IsInAutoLogin)
        {
            if (m_anonymous)
            {
                hideWating();
                stop();
            }
            else
            {
                IsAutoLoginSocial = true;
                Debug.Log("manuLogin():IsAutoLoginSocial = " + IsAutoLoginSocial + "---------------");
                UIWindowManager.Singleton.GetUIWindow<UIWait>().setCancel(onWaitCancel);
                UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(30, Localization.Get("login_wating"), null, loginTimeout);
                addOp(hideWating);
                addOp(loginSocial);
                addOp(checkChangeUesr);
                addOp(showWatiting);
                addOp(getUser);
                addOp(getSocialFriends);
                addOp(getFriends);
                addOp(hideWating);
                addOp(showTip);

                return;
            }
        }

        if (!SaveDataInJson.Instance.HasKeyInt("FaceBookFirstLogin"))
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d["name"] = Instance.UserName;
            SaveDataInJson.Instance.SetInt("FaceBookFirstLogin", 1);
        }

        m_isKiiLogin = false;
        IsFullLogin = false;
        if (changeAction)
        {
            m_currentLoginAction = m_anonymous ? LoginAction.bind : LoginAction.change;
            m_oldName = m_userName;
        }

        // A bind always replaces the device-id account, so the device id becomes the old account
        // name.
        if (m_currentLoginAction == LoginAction.bind)
        {
            m_oldName = GlobalVars.GetDeviceID();
        }
        // Social login and account check run before syncUser, so the sync is sent under the social
        // account id.
        clearOp();
        addOp(showWatiting);
        addOp(loginSocial);
        addOp(checkChangeUesr);
        addOp(getUser);
        addOp(syncUser);
        addOp(getSocialFriends);
        addOp(getFriends);
        addOp(deleteUser);
        addOp(showTip);
        beginSyn("manu");
    }

    public int UpdateFailCount { get; set; }
    /// <summary>
    /// Runs when a queued flow ends: resets login flags, hides loading and waiting UI, refreshes
    /// the map, and then branches on the flow id given to beginSyn.
    /// </summary>
    protected override void onSynFinish(string id)
    {
        Debug.Log("sync " + id + (!IsError ? " success" : " fail"));
        m_isInManuLogin = false;
        IsInAutoLogin = false;

        if (UITip.Instance != null)
        {
            UITip.Instance.clearCount();
            UITip.Instance.hideLoad(!IsError);
        }

        if (MapController.Instance != null)
        {
            MapController.Instance.refresh();
            MapController.Instance.RefreshHeadIcons();
            // Opens the next-stage button when exactly one stage remains, e.g. head at 49 of 50
            // stages.
            if (GlobalVars.TotalStageCount - GlobalVars.HeadStagePos == 1)
            {
                MapController.Instance.OpenNewButton(GlobalVars.TotalStageCount);
            }
        }

        if (UIWindowManager.Singleton != null && UIWindowManager.Singleton.GetUIWindow<UIWait>() != null)
        {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        }


        if (id == "bucket")
        {
            UIMessageBox msg = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            msg.SetString(Localization.Get(IsError ? "SendReportFail" : "SendReportSuccess"));
            msg.ShowWindow();
            m_addBucketCallback(!IsError);
        }
        else if (id == "logout")
        {
            if (IsError)
            {
                if (!IsChangeDevice)
                {
                    //error on logout, maybe internet error
                    UIMessageBox msg = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
                    msg.setBtnNumber(1);
                    msg.SetString(Localization.Get("connect_Failure"));
                    msg.ShowWindow();
                }
            }
            else
            {
                if (GlobalVars.CurAppFlow == TAppFlow.Map)
                {
                    autoLogin(m_userName, null);
                    CapsAppLaugher.Instance.changeSceneToLogin();
                }
                else if (GlobalVars.CurAppFlow == TAppFlow.FirstGuide)
                {
                    UILogin loginWindow = UIWindowManager.Singleton.GetUIWindow<UILogin>();
                    loginWindow.showFacebookBtn();
                    autoLogin(m_userName, null);
                }
            }
        }
        else
        {
            SaveDataInJson.Instance.restoreIap();
            // A failed update is only counted; the login callback is not called.
            if (id == "update" && IsError)
            {
                UpdateFailCount++;
                return;
            }
            else if (!IsError)
            {
                if (m_currentLoginAction == LoginAction.change && UIPopup.Instance != null && !IsError)
                {
                    UIPopup.Instance.show(string.Format(Localization.Get("change_user_success"), SocialManager.Instance.CurrentPlatform.GetSocialName()), false, null, null);
                    string a = SocialManager.Instance.CurrentPlatform.GetSocialName();
                }
            }
            else
            {
                // Any other failed flow forgets the earlier social login success.
                SaveDataInJson.Instance.SetInt("socialSuccess", 0);
                Debug.Log(Error);
                // A bind refused by the server offers a logout and restores the previous account
                // id.
                if (Error == "_bind_error")
                {
                    UIMessageBox msg = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
                    msg.SetString(Localization.Get("bind_error"));
                    msg.setBtnNumber(2);
                    msg.SetFunc(logout, null);

                    msg.ShowWindow();
                    m_userName = m_oldName;
                }
                else
                {
                    if (m_currentLoginAction == LoginAction.force)
                    {
                        UIChangeDevice.Instance.show();
                        return;
                    }
                    else
                    {
                        // A failed bind to another account returns the player to the anonymous
                        // previous account and saves that state.
                        if (m_currentLoginAction == LoginAction.bind && m_oldName != m_userName)
                        {
                            m_anonymous = true;
                            m_userName = m_oldName;
                            PlayerPrefs.SetInt("anonymous", 1);
                            SaveDataInJson.Instance.SetString("user_name", m_userName);
                            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
                            PlayerPrefs.Save();
                        }
                    }
                }
            }
            // A successful manual login marks the player as linked and completes the
            // linked-account achievement.
            if (id == "manu" && !IsError)
            {
                m_anonymous = false;
                DataManager.Instance.addBanTip(1);
                AchiveState sr = DataManager.Instance.getAchivementState(AchievementType.FaceBook);
                sr.m_target = 1;
                sr.refreshState(true);
                PlayerPrefs.SetInt("anonymous", 0);
            }
            if (m_loginCallback != null)
            {
                m_loginCallback(!IsError);
                m_loginCallback = null;
            }
        }
    }

    /// <summary>
    /// Records a cancel error and advances the queue.
    /// </summary>
    public void cancelLoading()
    {
        m_error = "user cancel";
        moveNext();
    }

    /// <summary>
    /// Rebuilds the four request tables from the platform's pending requests; duplicate senders,
    /// key gifts for another stage, and unknown types are deleted from the platform after the scan.
    /// </summary>
    public void refreshRequset()
    {
        m_requestHeart.Clear();
        m_receiveHeart.Clear();
        m_receiveKeys.Clear();
        m_givekeys.Clear();
        List<SocialRequest> deletedRequest = new List<SocialRequest>();
        for (int i = 0; i < SocialManager.Instance.CurrentPlatform.AllRequest.Count; i++)
        {
            SocialRequest r = SocialManager.Instance.CurrentPlatform.AllRequest[i];
            if (r.m_idType == ASK_HEART)
            {
                if (m_requestHeart.ContainsKey(r.m_fromId))
                {
                    deletedRequest.Add(r);
                }
                else
                {
                    m_requestHeart[r.m_fromId] = r;
                }
            }
            else if (r.m_idType == GIVE_HEART)
            {
                if (m_receiveHeart.ContainsKey(r.m_fromId))
                {
                    deletedRequest.Add(r);
                }
                else
                {
                    m_receiveHeart[r.m_fromId] = r;
                }
            }
            else if (r.m_idType.Contains(ASK_KEY))
            {
                string uniqueName = r.m_fromId + r.m_idType;
                if (m_receiveKeys.ContainsKey(uniqueName))
                {
                    deletedRequest.Add(r);
                }
                else
                {
                    m_receiveKeys[uniqueName] = r;
                }
            }
            else if (r.m_idType.Contains(GIVE_KEY))
            {
                // The stage is the text after the first underscore, so "giveKey_12" is kept only
                // while 12 stages are open, unless the cheat flag is set; later gifts from the
                // same sender overwrite earlier ones.
                int p = r.m_idType.IndexOf("_");
                string level = r.m_idType.Substring(p + 1);
                int lvl = SaveDataInJson.Instance.GetInt("unlockStageNum");
                if (!CheatManager.Instance.m_cheatUnlockKey && level != GlobalVars.AvailabeStageCount.ToString())
                {
                    deletedRequest.Add(r);
                }
                else
                {
                    m_givekeys[r.m_fromId] = r;
                }
            }
            else
            {
                deletedRequest.Add(r);
            }
        }

        for (int i = 0; i < deletedRequest.Count; i++)
        {
            SocialManager.Instance.CurrentPlatform.deleteRequest(deletedRequest[i]);
        }
    }


    /// <summary>
    /// Returns the cached photo unless it is missing or force_update is set; otherwise
    /// OnGetMySelfHeadPhoto is chained after the caller's callback so the fetched image is cached
    /// as well.
    /// </summary>
    public void GetMySelfHeadPhoto(Action<Texture2D> callback, bool force_update = false)
    {
        bool needFetch = force_update || m_userHeadPhoto == null;
        if (!needFetch)
        {
            callback(m_userHeadPhoto);
            return;
        }
        callback = callback + OnGetMySelfHeadPhoto;
        SocialManager.Instance.CurrentPlatform.GetMyHeadPhoto(callback);
    }

    void OnGetMySelfHeadPhoto(Texture2D tex)
    {
        m_userHeadPhoto = tex;
    }

    /// <summary>
    /// Clears the static instance and the pending login callback.
    /// </summary>
    void OnDestroy()
    {
        m_instance = null;
        m_loginCallback = null;
    }

    /// <summary>
    /// Sends the player back to the login scene when the platform is logged out or its user id no
    /// longer matches the current account.
    /// </summary>
    public void CheckUserChanging()
    {
        if(!SocialManager.Instance.CurrentPlatform.IsLogin)
        {
            string sFirstKey = "[-KTPlayDebug-]1";
            KTInfoWindow.Info(sFirstKey);
            CapsAppLaugher.Instance.changeSceneToLogin();
            return;
        }

        // reinit social network platform
        SocialManager.Instance.CurrentPlatform.Login(null);

        // check userId
        if (m_userName != SocialManager.Instance.CurrentPlatform.UserId)
        {
            // userId different, login again
            string sSecondKey = "[-KTPlayDebug-]2";
            KTInfoWindow.Info(sSecondKey); 
            CapsAppLaugher.Instance.changeSceneToLogin();
            return;
        }
    }

    /// <summary>
    /// Sends a request of request_type to friends listed as a comma-joined string, so ["a", "b"]
    /// becomes "a,b"; the reply goes to the stored callback.
    /// </summary>
    public void AskFriendOnKii(string[] friend_ids, string request_type, Action<bool, List<SocialUser>> callback)
    {
        m_askFriendCallbackOnKii = callback;
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("send_request");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        string strFrdIds = string.Empty;
        for (int i = 0; i < friend_ids.Length;i++ )
        {
            strFrdIds += friend_ids[i];
            if (i < friend_ids.Length - 1)
            {
                strFrdIds += ",";
            }
        }
        obj.Put("to", strFrdIds);
        obj.Put("request_type", request_type);
        Debug.Log("AskFriendHeartOnKii:" + obj.ToString());
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onAskFriendOnKii);
    }

    private Action<bool, List<SocialUser>> m_askFriendCallbackOnKii;
    /// <summary>
    /// On success the reply's comma-separated result becomes SocialUser objects with only Id set; a
    /// server error gives an empty list and an exception gives null.
    /// </summary>
    private void onAskFriendOnKii(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e == null)
        {
            string returnStr = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("onAskFriendHeart " + returnStr);
            Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);
            List<SocialUser> lstFriends = new List<SocialUser>();
            if (ht.ContainsKey("err"))
            {
                Debug.Log("onAskFriendHeart: " + ht["err"].ToString());
                m_askFriendCallbackOnKii(false, lstFriends);
                return;
            }
            string[] strFriendArray = ht["result"].ToString().Split(',');
            for (int i = 0; i < strFriendArray.Length; i++ )
            {
                SocialUser su = new SocialUser();
                su.Id = strFriendArray[i];
                lstFriends.Add(su);
            }
            m_askFriendCallbackOnKii(true, lstFriends);
        }
        else
        {
            Debug.Log("onAskFriendHeart " + e.Message);
            m_askFriendCallbackOnKii(false, null);
            
        }
    }

    /// <summary>
    /// Fetches pending requests for this account; the callback fires once after any outcome and is
    /// then cleared.
    /// </summary>
    public void getFriendsRequestOnKii(Action callback)
    {
        m_getRequsetCallbackOnKii = callback;
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("get_request_list");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        Debug.Log("getFriendsRequestOnKii:" + obj.ToString());
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onGetFriendsRequestOnKii);
    }

    private Action m_getRequsetCallbackOnKii;
    private void onGetFriendsRequestOnKii(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e != null)
        {
            Debug.Log("onGetFriendsRequestOnKii:" + e.ToString());
            if (m_getRequsetCallbackOnKii != null)
            {
                m_getRequsetCallbackOnKii();
                m_getRequsetCallbackOnKii = null;
            }
            return;
        }
        // The list is cleared only after a reply arrives, so a failed call keeps the previous
        // requests.
        m_allRequestOnKii.Clear();

        string returnStr = result.ReturnedValue.GetString("returnedValue");
        Debug.Log("onGetFriendsRequestOnKii:" + returnStr);
        Hashtable ht = (Hashtable)JSON.JsonDecode(returnStr);

        if (ht.ContainsKey("err"))
        {
            Debug.Log("onGetFriendsRequestOnKii: " + ht["err"].ToString());
            if (m_getRequsetCallbackOnKii != null)
            {
                m_getRequsetCallbackOnKii();
                m_getRequsetCallbackOnKii = null;
            }
            return;
        }

        string time = ht["time"].ToString();
        ArrayList list = (ArrayList)ht["list"];

        foreach (Hashtable h in list)
        {
            SocialRequest request = new SocialRequest(h["fromuser"].ToString(), h["request_id"].ToString(), h["type"].ToString());
            m_allRequestOnKii.Add(request);
        }

        if (m_getRequsetCallbackOnKii != null)
        {
            m_getRequsetCallbackOnKii();
            m_getRequsetCallbackOnKii = null;
        }

    }

    /// <summary>
    /// Deletes one request by id on the server; the reply or exception is only logged.
    /// </summary>
    public void DeleteRequestOnKii(string request_id)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("delete_request");
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", m_userName);
        obj.Put("request_id",request_id);
        Debug.Log("DeleteRequestOnKii:" + obj.ToString());
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(obj);
        entry.Execute(arg, onDeleteRequestOnKii);
    }

    private void onDeleteRequestOnKii(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        if (e != null)
        {
            Debug.Log("onDeleteRequestOnKii:" + e.ToString());
            return;
        }
        string returnStr = result.ReturnedValue.GetString("returnedValue");
        Debug.Log("onDeleteRequestOnKii:" + returnStr);
    }
}
