using System;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

// The map's panels. The launcher brings up the login scene; the test then makes the map
// windows and panels a test needs, as the main scene does.
public class MapPanelTests
{
    int m_gold = 100;   // the server's record
    int m_clouds = 1;

    public MapPanelTests() { TestWorld.Fresh(); }

    // The server's sync_user_new: it keeps gold and the cloud count, and answers a known account.
    JsonObject SyncReply(JsonObject q)
    {
        m_gold += q.GetInt("localGold");
        m_clouds = Math.Max(m_clouds, q.GetInt("cloudNum"));
        return TestWorld.SyncUserReply(q, ",'level':12,'cLevel':12,'gold':" + m_gold + ",'cloudNum':" + m_clouds);
    }

    // The launcher to the login screen (logged in when online), then the map's windows.
    UIMapHeart StartMap(bool online)
    {
        if (online) Kii.SetServerCodeHandler("sync_user_new", SyncReply);
        Engine.LevelLoaded = Scenes.Build;
        Program.CreateGlobalObject();
        Engine.RunFrames(60);
        GlobalVars.CurAppFlow = TAppFlow.Map;
        UIWindowManager wm = UIWindowManager.Singleton;
        wm.CreateWindow<UIMainMenu>(UIWindowManager.Anchor.BottomLeft, false, true);
        wm.CreateWindow<UIStageInfo>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIFriendStageInfo>(UIWindowManager.Anchor.Bottom, false, true);
        return wm.CreateWindow<UIMapHeart>(UIWindowManager.Anchor.TopLeft, false, false);
    }

    static T Win<T>() where T : UIWindow { return UIWindowManager.Singleton.GetUIWindow<T>(); }
    static GameObject Panel(string name) { return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/" + name)); }
    static void Click(GameObject root, string path) { (path == "." ? root.transform : root.transform.Find(path)).GetComponent<UIButton>().OnClick(); }
    static void Click(UIWindow w, string name) { w.GetChildComponent<UIButton>(name).OnClick(); }
    static string Titles(UIAchiveCell[] cells)
    {
        string[] titles = new string[cells.Length];
        for (int i = 0; i < cells.Length; i++) titles[i] = cells[i].transform.Find("Title").GetComponent<UILabel>().text;
        return string.Join(",", titles);
    }
    static void Seconds(float s) { Engine.RunFrames((int)(s / Engine.FrameTime) + 1); }

    [Fact]
    public void CloudTapsCountAndTheGoldCloudPaysAndMovesOnceADay()
    {
        UIMapHeart heart = StartMap(true);
        GameObject plain = Panel("UICloudsDropItems");
        plain.GetComponent<UICloudsDropItems>().isGoldCloud = false;
        GameObject gold = Panel("UICloudsDropItems");
        Engine.RunFrames(1);

        Click(plain, ".");
        Click(gold, ".");
        // Each tap counts once toward CloudChaser (the server had 1).
        Assert.Equal(3, GlobalVars.CloudCollectNum);
        Assert.Equal(3, DataManager.Instance.getAchivementState(AchievementType.CloudChaser).m_target);
        Assert.False(gold.activeSelf);
        Assert.True(heart.cloudCoin.activeSelf);
        Assert.Equal(100, DataManager.Instance.Gold);
        // The 5 gold come once the coin has flown, and the sync hands them and the count on.
        Seconds(1.3f);
        Assert.Equal(105, DataManager.Instance.Gold);
        Assert.Equal(105, m_gold);
        Assert.Equal(3, m_clouds);

        UICloudsDropItems.vecArray.Add(new Vector3(10, 0, 0));
        UICloudsDropItems.vecArray.Add(new Vector3(20, 0, 0));
        Vector3 start = gold.transform.localPosition;
        UICloudsDropItems.checkEveryDayGoldCloud();
        Assert.Equal(start, gold.transform.localPosition);   // tapped today: it stays
        SaveDataInJson.Instance.SetString("EveryDayGoldCloud", LoginManager.Instance.ServerTime.AddDays(-1).ToString());
        UICloudsDropItems.checkEveryDayGoldCloud();
        Assert.Contains(gold.transform.localPosition, UICloudsDropItems.vecArray);
    }

    [Fact]
    public void UnlockSearchWaitsADayThenStartsTheUnlockStage()
    {
        StartMap(false);
        GameObject stage = Panel("UIUnlockStage");
        UIUnlockSearch search = UIUnlockStage.Instance.m_searchPanel;
        GlobalVars.m_unlockData.m_unlockItemNum = 1;
        SaveDataInJson.Instance.SetString("lastSearchTime", DateTime.Now.AddHours(-23).ToString());
        UIUnlockStage.Instance.show();
        Click(stage, "Anchor/SearchBtn");
        Assert.False(UIUnlockStage.Instance.m_isShow);
        Assert.True(search.m_isShow);
        // An hour left: the fill is 23/24 of the way from 0 to 0.5, one dot is lit.
        Assert.InRange(search.m_progress.fillAmount, 0.47f, 0.49f);
        Assert.Equal(search.m_unlockColor, search.m_dots[0].color);
        Assert.Equal(search.m_lockColor, search.m_dots[1].color);
        Assert.True(search.m_timerObj.activeSelf);
        string shown = search.m_timer.text;
        Assert.Contains(shown, new[] { "1:0:0", "0:59:59" });
        Seconds(1.1f);
        Assert.NotEqual(shown, search.m_timer.text);
        Click(stage, "SearchPanel/StartBtn");   // still waiting: nothing starts
        Assert.False(Win<UIStageInfo>().Visible);
        Click(stage, "SearchPanel/CloseBtn");
        Assert.True(UIUnlockStage.Instance.m_isShow);
        Assert.False(search.gameObject.activeSelf);

        SaveDataInJson.Instance.SetString("lastSearchTime", DateTime.Now.AddHours(-25).ToString());
        Click(stage, "Anchor/SearchBtn");
        Assert.False(search.m_timerObj.activeSelf);
        Click(stage, "SearchPanel/StartBtn");
        Assert.Equal(UnlockUseage.item, GlobalVars.m_unlockData.m_useage);
        Assert.Equal("Unlock2", GlobalVars.CurStageData.mConfigFile);
        Assert.True(Win<UIStageInfo>().Visible);
        Assert.True(Win<UIFriendStageInfo>().Visible);
        Assert.Equal(GlobalVars.CurStageNum, Win<UIFriendStageInfo>().mCurrentStage);
        Assert.False(search.m_isShow);
        // The next search waits a day again.
        UIUnlockStage.Instance.show();
        Click(stage, "Anchor/SearchBtn");
        Assert.True(search.m_timerObj.activeSelf);
    }

    [Fact]
    public void MemoryBoxTellsTheStoriesOfThreeStarStages()
    {
        StartMap(false);
        UIMemoryBox box = UIWindowManager.Singleton.CreateWindow<UIMemoryBox>(false, true);
        GlobalVars.CurStageNum = 10;
        GlobalVars.StageStarArray[0] = 3;
        GlobalVars.StageStarArray[1] = 2;
        GlobalVars.StageStarArray[2] = 3;
        box.ShowWindow();
        Engine.RunFrames(1);
        Assert.Equal("2/3", box.GetChildComponent<UILabel>("StarLabel").text);
        string story = box.GetChildComponent<UILabel>("StroyLabel").text;
        Assert.Contains("The first seed woke", story);
        Assert.DoesNotContain("Rain came", story);
        Assert.Contains("The garden had begun.", story);
        Assert.Contains("light.\nIt opened", story);
        // At the top only the down arrow shows; scrolled to the end only the up arrow.
        GameObject up = box.GetChildComponent<Transform>("UpArrow").gameObject, down = box.GetChildComponent<Transform>("DownArrow").gameObject;
        Assert.False(up.activeSelf);
        Assert.True(down.activeSelf);
        box.GetChildComponent<UIScrollView>("Scroll View").MoveRelative(new Vector3(0, 2000, 0));
        Engine.RunFrames(1);
        Assert.True(up.activeSelf);
        Assert.False(down.activeSelf);

        // Closed on the map, the menu comes back; closed from a game, the game ends.
        Click(box, "CloseBtn");
        Assert.False(box.Visible);
        Assert.True(Win<UIMainMenu>().Visible);
        Win<UIMainMenu>().HideWindow();
        box.ShowWindow();
        GlobalVars.CurAppFlow = TAppFlow.Game;
        Click(box, "CloseBtn");
        Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
        Assert.False(Win<UIMainMenu>().Visible);
        Assert.True(UILoading.Instance.gameObject.activeSelf);
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    [Fact]
    public void AchievementClaimSyncsFliesTheRewardAndReportsAFailedSync()
    {
        UIMapHeart heart = StartMap(false);
        GameObject go = Panel("UIAchivePanel");
        Engine.RunFrames(1);
        UIAchivePanel panel = UIAchivePanel.Instance;
        // Offline, the list shows its loading state while the login runs; the failure, a frame
        // later, offers a retry.
        Click(heart, "ArchivementBtn");
        Assert.True(panel.IsShow);
        Assert.True(panel.m_loading.activeSelf);
        Assert.False(panel.m_list.activeSelf);
        Engine.Step();
        Assert.True(panel.m_failAnchor.activeSelf);
        Kii.SetServerCodeHandler("sync_user_new", SyncReply);
        Click(go, "Anchor/FailAnchor/RetryBtn");
        Engine.Step();
        Assert.True(LoginManager.Instance.IsKiiLogin);
        Assert.True(panel.m_list.activeSelf);
        Assert.False(panel.m_loading.activeSelf);

        // The list follows the data's groups and order (weichat is off on this channel); Login (daily)
        // and CloudChaser (1 cloud) are ready, and the map counts them.
        UIAchiveCell[] cells = panel.m_grid.GetComponentsInChildren<UIAchiveCell>();
        Assert.Equal("Achive_Login,Achive_WindMill1,Achive_Cloud1,Achive_FaceBook", Titles(cells));
        Engine.RunFrames(1);
        Assert.Equal("2", heart.GetChildComponent<UILabel>("NumberToCollect").text);

        // The claim: the server grants the level and the gold; the reward flies to the store button.
        JsonObject asked = null;
        bool waiting = false;
        Kii.SetServerCodeHandler("update_archive_new", q =>
        {
            asked = q; waiting = Win<UIWait>().Visible;
            return new JsonObject("{\"archive\":3,\"level\":1,\"gold\":105,\"moon\":0}");
        });
        Transform store = heart.GetChildComponent<Transform>("StoreBtn");
        store.position = new Vector3(300, 200, 0);
        Click(cells[0].gameObject, "GetBtn");
        Engine.Step();
        Assert.Equal(3, asked.GetInt("archive"));
        Assert.Equal(1, asked.GetInt("level"));
        Assert.True(waiting);
        Assert.False(Win<UIWait>().Visible);
        Assert.Equal(105, DataManager.Instance.Gold);
        Assert.Equal(1, LoginManager.Instance.getArchiveLevel(3));
        // Sorted again: ready first, then by order, the claimed Login last and done.
        Assert.Equal("Achive_Cloud1,Achive_WindMill1,Achive_FaceBook,Achive_Login", Titles(cells));
        Assert.True(cells[3].transform.Find("Done").gameObject.activeSelf);
        Seconds(1.1f);
        Assert.Equal(store.position, panel.m_flyGold.transform.position);
        Assert.Equal("1", heart.GetChildComponent<UILabel>("NumberToCollect").text);

        // An error reply: the message tells of it and the achievement stays ready.
        Kii.SetServerCodeHandler("update_archive_new", q => new JsonObject("{\"err\":\"busy\"}"));
        Click(cells[0].gameObject, "GetBtn");
        Engine.Step();
        Assert.True(Win<UIMessageBox>().Visible);
        Assert.False(Win<UIWait>().Visible);
        Assert.Equal(AchiveState.Ready, DataManager.Instance.getAchivementState(AchievementType.CloudChaser).m_state);
        Assert.True(cells[0].transform.Find("GetBtn").gameObject.activeSelf);
    }

    [Fact]
    public void TipToastLastsThreeSecondsAndTheLoadingResultWaitsForTheLastHide()
    {
        StartMap(false);
        Seconds(3);
        UITip tip = UITip.Instance;
        tip.show("first");
        Seconds(2);
        tip.show("second");
        Seconds(2);   // the first toast's timer must not hide the second
        Assert.True(tip.m_tipAnchor.activeSelf);
        Assert.Equal("second", tip.m_tipText.text);
        Seconds(1.1f);
        Assert.False(tip.m_tipAnchor.activeSelf);

        tip.showLoad();
        tip.showLoad();
        tip.hideLoad();
        Assert.False(tip.IsFinishLoad);
        tip.hideLoad(true);
        Assert.True(tip.IsFinishLoad);
        Assert.Equal("Loadingsucceed", tip.m_loadResult.spriteName);
        Seconds(2.1f);
        Assert.False(tip.m_loadAnchor.activeSelf);
    }

    [Fact]
    public void FailedTutorialButtonsCallTheirCallbacks()
    {
        UIFailedFTUE popup = UIWindowManager.Singleton.CreateWindow<UIFailedFTUE>(false, false);
        int help = 0, again = 0;
        Click(popup, "NeedHelpBtn");   // no callbacks set: nothing happens
        popup.NeedHelpFunc = delegate { help++; };
        popup.RestartFunc = delegate { again++; };
        Click(popup, "NeedHelpBtn");
        Click(popup, "TryAgainBtn");
        Assert.Equal(1, help);
        Assert.Equal(1, again);
    }
}
