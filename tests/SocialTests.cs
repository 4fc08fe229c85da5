using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

// Social platform, friends, hearts and keys between friends. The KTPlay stand-in plays
// the user and friend list; Kii handlers play the server, which answers on a later frame.
public class SocialTests
{
    List<string> m_sent = new List<string>();
    int m_iconStage = 0;
    bool m_loginResult;

    public SocialTests()
    {
        TestWorld.Fresh();
        Engine.LevelLoaded = Scenes.Build;
        Program.CreateGlobalObject();
        Engine.RunFrames(60);
    }

    static KTUser User(int id)
    {
        KTUser u = new KTUser();
        u.userId = id.ToString();
        u.nickname = "n" + id;
        u.headerUrl = "http://avatar.example/" + id;
        return u;
    }

    static JsonObject J(string json) { return new JsonObject(json.Replace('\'', '"')); }

    static LoginManager LM { get { return LoginManager.Instance; } }

    // Friend k (k = 1, 2, 3) has reached level 5, 9, 2 (others 4) and stands one stage lower or on
    // m_iconStage; on stage 2 friends 1..3 scored 300, 900 and 100. The player has 500 there.
    void Server()
    {
        Kii.SetServerCodeHandler("sync_user_new", delegate(JsonObject a)
        {
            string now = LoginManager.dateToTimeStamp(DateTime.UtcNow).ToString();
            return TestWorld.SyncUserReply(a, ",'device':'" + GlobalVars.GetDeviceID() + "','time':'" + now + "','heartTime':'" + now +
                "','exists':true,'level':3,'cLevel':3,'ftue':1,'heart':2,'scores':'10|500','stars':'1|2','fails':'0|0'");
        });
        Kii.SetServerCodeHandler("get_friends", delegate(JsonObject a)
        {
            JsonArray ids = a.GetJsonArray("ids");
            string list = "";
            for (int i = 0; i < ids.Length(); i++)
            {
                int k = int.Parse(ids.GetString(i).Substring(6));
                int level = k <= 3 ? new int[] { 5, 9, 2 }[k - 1] : 4;
                list += ",{'id':'ktplay" + k + "','level':" + level + ",'cLevel':" + (m_iconStage > 0 ? m_iconStage : level - 1) + "}";
            }
            return J("{'list':[" + list.Substring(1) + "]}");
        });
        Kii.SetServerCodeHandler("get_friend_level", delegate(JsonObject a)
        {
            m_sent.Add("level " + a.GetString("users") + " " + a.GetInt("stage"));
            string list = "";
            for (int k = 1; k <= 3; k++)
                list += ",{'user':'ktplay" + k + "','score':" + new int[] { 300, 900, 100 }[k - 1] + ",'star':1,'level':" + a.GetInt("stage") + "}";
            return J("{'list':[" + list.Substring(1) + "]}");
        });
        Kii.SetServerCodeHandler("send_request", delegate(JsonObject a)
        {
            m_sent.Add(a.GetString("request_type") + " " + a.GetString("to"));
            return J("{'result':'" + a.GetString("to") + "'}");
        });
    }

    // KTPlay user 42 with friends 1..count (-1: the list fails); the map's gold cloud moved today.
    void Ready(int count)
    {
        Server();
        KTAccountManager.SetLoggedInUser(User(42));
        ArrayList friends = new ArrayList();
        for (int i = 1; i <= count; i++)
            friends.Add(User(i));
        KTFriendship.SetFriendList(count < 0 ? null : friends);
        SaveDataInJson.Instance.SetString("EveryDayGoldCloud", DateTime.UtcNow.ToString());
    }

    // The player logs in from the login screen (UILogin's social button).
    void LogIn()
    {
        LM.manuLogin(string.Empty, delegate(bool ok) { m_loginResult = ok; }, true);
        Engine.RunFrames(10);
    }

    // Play from the login screen to the map.
    static void Map()
    {
        GlobalVars.AvailabeStageCount = 3;
        UIWindowManager.Singleton.GetUIWindow<UILogin>().OnPlayBtnClick();
        Engine.RunFrames(90);
    }

    static string Text(Transform row, string child) { return row.Find(child).GetComponent<UILabel>().text; }
    static bool Shown(Transform row, string child) { return row.Find(child).gameObject.activeSelf; }

    [Fact]
    public void SocialPlatformLogsInOnlyWhenTheServiceHasAUser()
    {
        SocialManager sm = SocialManager.Instance;
        Assert.True(sm.IsPlateform(SocialPlatformEnum.KTPlay));
        SocialPlatform kt = sm.CurrentPlatform;
        int calls = 0;
        kt.Login(delegate { calls++; });
        kt.ShowSocialUI();
        Assert.Equal(0, calls);
        Assert.False(kt.IsLogin);
        Assert.Equal("", kt.UserId + kt.UserName);

        KTAccountManager.SetLoggedInUser(User(42));
        kt.Login(delegate { calls++; });
        Assert.Equal(1, calls);
        Assert.Equal("ktplay42 n42", kt.UserId + " " + kt.UserName);
        // The avatar: one fetch for both callers; the network is unreachable, so no picture.
        SocialUser me = new SocialUser();
        me.Id = kt.UserId;
        for (int i = 0; i < 2; i++)
            me.attachIcon(delegate(Texture2D t) { calls += t == null ? 10 : 100; });
        Engine.RunFrames(3);
        Assert.Equal(21, calls);
        kt.Logout(null);
        Assert.False(kt.IsLogin);

        // Facebook, once chosen, is the saved platform; nobody is logged in there.
        sm.ChangePlatform(SocialPlatformEnum.Facebook);
        sm.CurrentPlatform.Login(delegate { calls++; });
        Assert.Equal(22, calls);
        Assert.False(sm.CurrentPlatform.IsLogin);
        SocialManager.Instance = null;
        new SocialManager().LoadLatestConnectPlatform();
        Assert.Equal("Facebook", SocialManager.Instance.CurrentPlatform.GetSocialName());
        // A saved platform that has no implementation here leaves social login off.
        PlayerPrefs.SetInt("socialplateform", (int)SocialPlatformEnum.Twitter);
        SocialManager.Instance = null;
        new SocialManager().LoadLatestConnectPlatform();
        Assert.False(SocialManager.Instance.IsEnable());
        // KTPlay already holds a session when the platform starts: its user is known before Login.
        KTAccountManager.SetLoggedInUser(User(7));
        SocialManager.Instance.ChangePlatform(SocialPlatformEnum.KTPlay);
        Assert.Equal("n7", SocialManager.Instance.CurrentPlatform.UserName);
    }

    // Only the player and loaded friends have a picture to fetch: for anyone else, even an id
    // that holds a friend's id, the icon comes back empty at once.
    [Fact]
    public void IconOfSomeoneNotAFriendIsEmpty()
    {
        Ready(1);
        SocialPlatform kt = SocialManager.Instance.CurrentPlatform;
        kt.Login(null);
        kt.getFriends(delegate { });
        int empty = 0;
        foreach (string id in new[] { "ktplay99", "ktplay12" })
        {
            SocialUser u = new SocialUser();
            u.Id = id;
            u.attachIcon(delegate(Texture2D t) { empty += t == null ? 1 : 0; });
        }
        Assert.Equal(2, empty);
    }

    [Fact]
    public void FriendsProgressFillsFromTheServer()
    {
        Ready(3);
        LogIn();
        Assert.True(m_loginResult && LM.IsFullLogin);
        Assert.Equal(new[] { "ktplay1", "ktplay2", "ktplay3" }, new List<string>(LM.SocialFriends.Keys).ToArray());
        List<FriendData> kii = LM.m_kiiFriends;
        Assert.Equal("ktplay2 9 8 ktplay3 2 1", kii[0].m_userId + " " + kii[0].m_totalLevel + " " + kii[0].m_currentLevel + " " +
            kii[2].m_userId + " " + kii[2].m_totalLevel + " " + kii[2].m_currentLevel);
    }

    [Fact]
    public void FriendListThatFailsToLoadEndsTheLogin()
    {
        // KTPlay cannot give the list: the login fails with no friends.
        Ready(-1);
        LogIn();
        Assert.False(m_loginResult);
        Assert.Empty(LM.SocialFriends);
        // Again with the list, but get_friends unreachable.
        KTFriendship.SetFriendList(new ArrayList { User(1) });
        Kii.SetServerCodeHandler("get_friends", null);
        m_loginResult = true;
        LogIn();
        Assert.False(m_loginResult || LM.IsFullLogin);
        Assert.Equal("get friend fail", LM.Error);
        Assert.Single(LM.SocialFriends);
    }

    [Fact]
    public void StageFriendScoresListFriendsAndPlayerByScore()
    {
        Map();
        Ready(3);
        // As UIUnlockSearch opens it; not logged in yet, the player logs in from here.
        GlobalVars.CurStageNum = 2;
        UIFriendStageInfo win = UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>();
        win.mCurrentStage = 2;
        win.ShowWindow();
        win.GetChildComponent<UIButton>("LoginBtn").OnClick();
        Engine.RunFrames(10);
        Assert.False(win.Visible);
        Assert.True(LM.IsFullLogin);
        win.ShowWindow();
        Engine.RunFrames(2);
        Assert.Equal("level [\"ktplay2\",\"ktplay1\",\"ktplay3\"] 1", m_sent[m_sent.Count - 1]);
        Transform grid = win.GetChildComponent<UIGrid>("grid").transform;
        string rows = "";
        for (int i = 0; i < grid.childCount; i++)
        {
            Transform row = grid.GetChild(i);
            rows += Text(row, "index_number") + Text(row, "name") + Text(row, "score_number") + (Shown(row, "status_btn") ? "+ " : " ");
        }
        Assert.Equal("1n2900+ 2n42500 3n1300+ 4n3100+ ", rows);
        Assert.False(win.GetChildComponent<UIButton>("LoginBtn").gameObject.activeSelf);

        // MeBtn scrolls the list to the player's row.
        UIScrollView list = win.GetChildComponent<UIScrollView>("list");
        win.GetChildComponent<UIButton>("MeBtn").OnClick();
        Assert.Equal(-grid.GetChild(1).localPosition + new Vector3(0, -140, 0), list.transform.localPosition);

        // A heart for friend 1: the request goes out, once a day; once answered the row shows it given.
        Transform first = grid.GetChild(2);
        first.Find("status_btn").GetComponent<UIButton>().OnClick();
        Engine.Step();
        Assert.Equal("giveheart ktplay1", m_sent[m_sent.Count - 1]);
        Assert.True(Shown(first, "already_give") && !Shown(first, "status_btn"));
        Assert.False(LM.canGiveToFriend(LM.getFriendByID("ktplay1")));
    }

    [Fact]
    public void AskingAndGivingIsOncePerFriendAndDay()
    {
        Ready(3);
        LogIn();
        SocialUser f1 = LM.getFriendByID("ktplay1"), f2 = LM.getFriendByID("ktplay2"), f3 = LM.getFriendByID("ktplay3");
        LM.checkDay();
        GlobalVars.CurStageNum = 3;
        // One ask at a time waits for its answer; the last three are refused (server unreachable).
        LM.askForHeart(new List<SocialUser> { f1, f2 });
        Engine.Step();
        LM.askForKey(new List<SocialUser> { f1 });
        Engine.Step();
        LM.giveHeart(f3);
        LM.giveKey(f2, "3");
        Engine.Step();
        Kii.SetServerCodeHandler("send_request", null);
        LM.askForHeart(new List<SocialUser> { f3 });
        Engine.Step();
        LM.askForKey(new List<SocialUser> { f2 });
        Engine.Step();
        LM.giveHeart(f1);
        Engine.Step();
        Assert.Equal(new[] { "askheart ktplay1,ktplay2", "askKey_3 ktplay1", "giveheart ktplay3", "giveKey_3 ktplay2" }, m_sent.ToArray());
        // The answered asks are saved for the day.
        Assert.Equal("ktplay1,ktplay2, ktplay1,", SaveDataInJson.Instance.GetString("ask_heart_friends") + " " + SaveDataInJson.Instance.GetString("ask_key_friends"));
        LM.checkDay();
        Assert.False(LM.canAskForHeart(f1) || LM.canAskForKey(f1) || LM.canGiveToFriend(f3));
        Assert.True(LM.canAskForHeart(f3) && LM.canAskForKey(f2) && LM.canGiveToFriend(f1));
        // Next day everything is open again.
        SaveDataInJson.Instance.SetString("lastDayTime", DateTime.UtcNow.AddDays(-1).ToString());
        LM.checkDay();
        Assert.True(LM.canAskForHeart(f1) && LM.canAskForKey(f1) && LM.canGiveToFriend(f3));
    }

    [Fact]
    public void InboxTurnsFriendsHeartsIntoHearts()
    {
        Ready(3);
        LogIn();
        string[] inbox = { "ktplay1 giveheart", "ktplay2 askheart", "ktplay1 giveheart", "ktplay3 askKey_3", "ktplay2 giveKey_3", "ktplay2 giveKey_9", "ktplay3 spam" };
        Kii.SetServerCodeHandler("get_request_list", delegate(JsonObject a)
        {
            string list = "";
            for (int i = 0; i < inbox.Length; i++)
                list += ",{'fromuser':'" + inbox[i].Split(' ')[0] + "','request_id':'r" + (i + 1) + "','type':'" + inbox[i].Split(' ')[1] + "'}";
            return J("{'time':'0','list':[" + list.Substring(1) + "]}");
        });
        Kii.SetServerCodeHandler("delete_request", delegate(JsonObject a) { m_sent.Add("delete " + a.GetString("request_id")); return J("{}"); });
        Map();
        // The map's heart bar fetches the requests once: doubles and stale or unknown ones are deleted.
        UIMapHeart bar = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        Assert.Equal("3", bar.GetChildComponent<UILabel>("mailnum").text);
        Assert.Equal(new[] { "delete r3", "delete r6", "delete r7" }, m_sent.FindAll(x => x.StartsWith("delete")).ToArray());
        Assert.Equal("r1 r2 r4 r5", LM.ReceiveHeart["ktplay1"].m_requestId + " " + LM.AskHeartRequst["ktplay2"].m_requestId + " " +
            LM.AskKeyRequest["ktplay3askKey_3"].m_requestId + " " + LM.GiveKeyRequest["ktplay2"].m_requestId);

        // Accept: friend 1's heart is taken, friend 2 gets one back, friend 3 gets the key to stage
        // 3, and the three requests go.
        m_sent.Clear();
        int hearts = GlobalVars.HeartCount;
        bar.GetChildComponent<UIButton>("mailBtn").OnClick();
        bar.GetChildComponent<UIButton>("AcceptBtn").OnClick();
        Engine.Step();
        Assert.Equal(hearts + 1, GlobalVars.HeartCount);
        Assert.Equal(new[] { "delete r1", "giveheart ktplay2", "delete r2", "giveKey_3 ktplay3", "delete r4" }, m_sent.ToArray());
        Assert.Empty(LM.ReceiveHeart);
        Assert.Empty(LM.AskHeartRequst);
        Assert.Empty(LM.AskKeyRequest);
        Assert.Equal("0", bar.GetChildComponent<UILabel>("mailnum").text);
    }

    // The request list cannot be fetched (no server answer): the mail shows none.
    [Fact]
    public void InboxThatCannotBeFetchedShowsNoMail()
    {
        Ready(3);
        LogIn();
        Map();
        UILabel mail = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().GetChildComponent<UILabel>("mailnum");
        Assert.True(mail.gameObject.activeSelf);
        Assert.Equal("0", mail.text);
    }

    // Out of hearts, two friends are asked at once from the ask panel, and are grey for the day;
    // keys are asked from the unlock panel. (A friend's key ask is answered from the mail above.)
    [Fact]
    public void FriendsAreAskedForHeartsAndKeys()
    {
        Ready(3);
        LogIn();
        Map();
        UIMapHeart bar = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        m_sent.Clear();

        UINoMoreHearts noHearts = UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>();
        UIAskFriends ask = UIAskFriends.Instance;
        bar.GetChildComponent<UIButton>("HeartBtn").OnClick();
        noHearts.GetChildComponent<UIButton>("AskBtn").OnClick();
        Assert.False(noHearts.Visible);
        UIFriendCell[] cells = ask.m_grid.GetComponentsInChildren<UIFriendCell>();
        Assert.Equal("n1 n2 n3", cells[0].m_name.text + " " + cells[1].m_name.text + " " + cells[2].m_name.text);
        cells[0].m_button.OnClick();
        cells[1].m_button.OnClick();
        ask.m_sendBtn.OnClick();
        Engine.RunFrames(5);
        Assert.Equal(new[] { "askheart ktplay1,ktplay2" }, m_sent.ToArray());
        Assert.False(ask.IsShow);
        Assert.True(noHearts.Visible);

        noHearts.GetChildComponent<UIButton>("AskBtn").OnClick();
        Engine.Step();
        cells = ask.m_grid.GetComponentsInChildren<UIFriendCell>();
        Assert.Equal(3, cells.Length);
        cells[0].m_button.OnClick();
        Assert.Equal("MailBoard_b", cells[0].m_bg.spriteName);
        Assert.False(cells[0].m_checkObj.activeSelf);
        ask.m_closeBtn.OnClick();
        Assert.True(noHearts.Visible);

        m_sent.Clear();
        UIUnlockStage.Instance.show();
        UIUnlockStage.Instance.transform.Find("Anchor/AskBtn").GetComponent<UIButton>().OnClick();
        ask.m_selectAllBtn.OnClick();
        ask.m_sendBtn.OnClick();
        Engine.RunFrames(5);
        Assert.Equal(new[] { "askKey_" + GlobalVars.CurStageNum + " ktplay1,ktplay2,ktplay3" }, m_sent.ToArray());
        Assert.True(UIUnlockStage.Instance.IsShow);
    }

    [Fact]
    public void FriendIconsStackOnTheirStageAndFanOut()
    {
        m_iconStage = 2;
        Ready(9);
        LogIn();
        Map();
        Transform list = GameObject.Find("Friendlist").transform;
        Assert.Equal("Stage2", list.parent.name);
        // Seven icons and a "more" icon; only the first takes taps.
        Assert.Equal(8, list.childCount);
        Assert.Equal("FirstFriendIcon3D0", list.GetChild(0).GetChild(0).name);
        Assert.NotNull(list.GetChild(0).GetChild(0).GetComponent<BoxCollider>());
        Assert.Equal(new Vector3(0.9f, 0.9f, 1.5f), list.GetChild(3).localPosition);
        // No avatar could be fetched: the icons leave the loading state.
        Assert.True(Shown(list.GetChild(1), "Icon") && !Shown(list.GetChild(1), "loading"));

        UIFriendIconList3DModule icons = list.GetComponent<UIFriendIconList3DModule>();
        // A tap on the first head, through the map, fans the icons out.
        Vector3 head = GameObject.Find("Camera3D").GetComponent<Camera>().WorldToScreenPoint(list.GetChild(0).GetChild(0).position);
        TestWorld.Tap(head, head);
        Engine.RunFrames(90);
        Assert.Equal(new Vector3(13f, 0f, 1.5f), list.GetChild(3).localPosition);
        Assert.Equal(new Vector3(0f, 13f, 2f), list.GetChild(4).localPosition);
        icons.OnClickFirstHead();
        Engine.RunFrames(90);
        Assert.Equal(new Vector3(0.9f, 0.9f, 1.5f), list.GetChild(3).localPosition);

        // The heads stand beside the stage: a tap on the stage opens its info.
        Vector3 stage = GameObject.Find("Camera3D").GetComponent<Camera>().WorldToScreenPoint(list.parent.position);
        TestWorld.Tap(stage, stage);
        Assert.Equal(2, GlobalVars.CurStageNum);
        Assert.True(UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().Visible);
    }

    // The invite goes to a full login on the map once every 7 days, the first time once more than
    // 5 stages are open.
    [Fact]
    public void InviteIsOfferedOnceAWeek()
    {
        Ready(1);
        LogIn();
        Map();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        CapsAppLaugher launcher = CapsAppLaugher.Instance;
        Assert.False(launcher.checkInvite());
        GlobalVars.AvailabeStageCount = 6;
        Assert.True(launcher.checkInvite());
        Assert.False(launcher.checkInvite());
        PlayerPrefs.SetString("fbInvite", DateTime.UtcNow.AddDays(-7).ToString());
        Assert.True(launcher.checkInvite());
    }

    // When the community view closes on the map, another KTPlay user takes the game back to the
    // login scene; the same user stays.
    [Fact]
    public void CommunityUserChangeGoesBackToLogin()
    {
        Ready(1);
        LogIn();
        Map();
        KTPlayPlatform kt = (KTPlayPlatform)SocialManager.Instance.CurrentPlatform;
        kt.OnResponse("{\"event\":\"DID_DISAPPEAR\"}");
        Engine.RunFrames(60);
        Assert.Equal("main", Application.loadedLevelName);
        KTAccountManager.SetLoggedInUser(User(43));
        kt.OnResponse("{\"event\":\"DID_DISAPPEAR\"}");
        Engine.RunFrames(60);
        Assert.Equal("login", Application.loadedLevelName);
    }

    [Fact]
    public void DebugToolsSimulateLoginAndShowTheLog()
    {
        KTAccountManager.SetLoggedInUser(User(42));
        SocialManager.Instance.CurrentPlatform.Login(null);
        UIKTPlaySimulator sim = UIWindowManager.Singleton.CreateWindow<UIKTPlaySimulator>(false, true);
        UILabel status = sim.GetChildComponent<UILabel>("MessageLabel");
        int closed = 0;
        sim.SetFuns(delegate { closed++; });
        sim.ShowWindow();
        Assert.Equal("status:Login as n42", status.text);
        sim.GetChildComponent<UIButton>("Login3Btn").OnClick();
        Assert.Equal("False ktplayeditor3", sim.IsShow + " " + SocialManager.Instance.CurrentPlatform.UserId);
        sim.ShowWindow();
        Assert.Equal("status:Login as editor3", status.text);
        sim.GetChildComponent<UIButton>("CancelBtn").OnClick();
        Assert.Equal(1, closed);
        KTAccountManager.SetLoggedInUser(null);
        SaveDataInJson.Instance.SetString("user_name", "ktplay42");
        sim.ShowWindow();
        Assert.Equal("status:Not login. \nolder user:ktplay42", status.text);

        // The log window collects log lines (and their stack, empty here) only while shown.
        new GameObject("info").AddComponent<KTInfoWindow>();
        Engine.Step();
        Debug.Log("hidden");
        KTInfoWindow.SetVisible(true);
        Engine.Step();
        Debug.Log("shown");
        string info = (string)typeof(KTInfoWindow).GetField("s_info", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal("\nshown\nThe info display here!", info);
        // Its window's X button hides it.
        GUI.pressed.Add("X");
        Engine.Step();
        Assert.False(KTInfoWindow.m_isVisible);
    }
}
