using System.Reflection;
using UnityEngine;
using Xunit;

// The in-game item bar, the pre-game buffs, layout and effect components, and the checked values.
public class GameBarTests
{
    public GameBarTests() { TestWorld.Fresh(); }

    // Stage 1 (20 steps, jelly, no chocolate) started as GameState starts a level, over the level
    // windows that MainSceneState creates; every item is unlocked, 1 time stopper in stock.
    static UIGameBottom StartLevel(int hammers, int seconds)
    {
        GlobalVars.AvailabeStageCount = 10;
        GlobalVars.CurStageNum = 1;
        GlobalVars.CurStageData = StageData.CreateStageData();
        GlobalVars.CurStageData.LoadStageData(1);
        GlobalVars.CurStageData.TimeLimit = seconds;
        SaveDataInJson.Instance.saveAntiCheat("item_ItemInGame_Hammer", new AntiCheat(hammers));
        SaveDataInJson.Instance.saveAntiCheat("item_ItemInGame_TimeStoper", new AntiCheat(1));
        new CapsApplication();
        PlayerModel.mInstance.Init();   // as the app's start does
        UIWindowManager wm = UIWindowManager.Singleton;
        wm.CreateWindow<UIWindow>("UIGameBackground", UIWindowManager.Anchor.Center, true, false);
        UIGameBottom bar = wm.CreateWindow<UIGameBottom>(UIWindowManager.Anchor.Bottom, false, true);
        wm.CreateWindow<UIGameHead>(UIWindowManager.Anchor.Top, false, true);
        wm.CreateWindow<UIGameEnd>(false, true);
        wm.CreateWindow<UIStageTarget>(false, true);
        wm.CreateWindow<UIPurchaseNoTarget>(UIWindowManager.Anchor.Bottom, false, true);
        wm.CreateWindow<UIPurchaseTarget>(UIWindowManager.Anchor.Bottom, false, true);
        new GameState().DoInitState();
        Engine.Step();
        return bar;
    }

    static T Window<T>() where T : UIWindow { return UIWindowManager.Singleton.GetUIWindow<T>(); }

    static T Child<T>(UIWindow w, string name) where T : Component { return w.GetChildComponent<T>(name); }

    // The hammer in stock waits in the target window; spending it on a cell (count down, cooldown)
    // is the game board's, which these files do not hold.
    [Fact]
    public void HammerInStockWaitsForItsTarget()
    {
        UIGameBottom bar = StartLevel(2, 0);
        Assert.Equal("2", Child<UILabel>(bar, "num2").text);
        Assert.False(bar.m_itemBtn[2].gameObject.activeSelf);   // neither a time limit nor chocolate

        bar.m_itemBtn[1].OnClick();

        Assert.True(Window<UIPurchaseTarget>().Visible);
        Assert.Equal(PurchasedItem.ItemInGame_Hammer, GlobalVars.UsingItem);
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("UIGameBottom")));
    }

    // The girl idles, yawns once 20 s have gone by, cheers at a combo of 3 and goes back to idle.
    // The wand shows the locked tip before the skills open, and afterwards the skill board.
    [Fact]
    public void GirlYawnsAndCheersAndTheWandShowsTheSkillBoard()
    {
        UIGameBottom bar = StartLevel(0, 0);
        SkeletonAnimation girl = Child<SkeletonAnimation>(bar, "girl");
        // A new one-shot restarts the skeleton (a new state), plays, and idle follows at once.
        Spine.AnimationState idle = girl.state;
        Engine.RunFrames(19 * 30);
        Assert.Same(idle, girl.state);
        Engine.RunFrames(40);
        Assert.NotSame(idle, girl.state);
        Assert.Equal("daiji", girl.state.GetCurrent(0).Animation.Name);
        bar.OnComboCountChange(3);
        Assert.Equal("new-huanhu", girl.state.GetCurrent(0).Animation.Name);
        Engine.Step();
        Assert.Equal("daiji", girl.state.GetCurrent(0).Animation.Name);

        GlobalVars.SkillToturialUI_m_upgradeLevel = 20;
        UIButton wand = Child<UIButton>(bar, "ZhangBtn");
        wand.OnClick();
        Assert.True(Child<Transform>(bar, "GameSkillTip").gameObject.activeSelf);
        Assert.False(Child<Transform>(bar, "ZhangBoardAnchor").gameObject.activeSelf);
        GlobalVars.SkillToturialUI_m_upgradeLevel = 5;
        wand.OnClick();
        Assert.True(Child<Transform>(bar, "ZhangBoardAnchor").gameObject.activeSelf);
        Assert.False(wand.isEnabled);
    }

    // From the login screen's Play into stage 1, as the program joins it: the quit button pauses
    // the level, items wait, and going on lets the empty Resort slot open the buy dialog.
    [Fact]
    public void QuitPausesTheLevelAndItemsWaitTillItGoesOn()
    {
        Engine.LevelLoaded = Scenes.Build;
        Program.CreateGlobalObject();
        Engine.RunFrames(180);
        GlobalVars.AvailabeStageCount = 1;
        Window<UILogin>().GetChildComponent<UIButton>("PlayBtn").OnClick();
        Engine.RunFrames(90);
        UIGameBottom bar = Window<UIGameBottom>();
        Assert.True(bar.Visible);

        Child<UIButton>(bar, "QuitBtn").OnClick();
        UIGameEnd end = Window<UIGameEnd>();
        Assert.True(end.Visible);
        Assert.False(end.isGameEndToBuy);
        Assert.False(GameLogic.Singleton.IsMoveAble());
        bar.m_itemBtn[0].OnClick();
        Assert.False(UIBuyItem.Instance.m_isShow);
        Assert.Equal(PurchasedItem.None, GlobalVars.UsingItem);

        Child<UIButton>(end, "ContinueBtn").OnClick();
        bar.m_itemBtn[0].OnClick();
        Assert.True(UIBuyItem.Instance.m_isShow);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Window<UIPurchaseNoTarget>().Visible);
    }

    [Fact]
    public void TimeStopperSlotCoolsDownWhileItRuns()
    {
        UIGameBottom bar = StartLevel(0, 60);
        Assert.True(bar.m_itemBtn[2].gameObject.activeSelf);
        Assert.Equal("ItemInGame_TimeStoper", Child<UISprite>(bar, "Item3Icon").spriteName);
        bar.m_itemBtn[2].OnClick();
        Assert.True(Window<UIPurchaseNoTarget>().Visible);
        Assert.Equal(PurchasedItem.ItemInGame_TimeStoper, GlobalVars.UsingItem);

        Window<UIPurchaseNoTarget>().HideWindow();
        GlobalVars.UsingItem = PurchasedItem.None;
        GameLogic.Singleton.IsUsingStopTimeItem = true;
        // Chocolate on the timed stage too: a press while the stopper runs uses nothing.
        ((System.Collections.IList)typeof(StageData).GetField("m_grids", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(GlobalVars.CurStageData)).Add(new int[] { 0, 0, (int)GridFlag.Chocolate, 0 });
        SaveDataInJson.Instance.saveAntiCheat("item_ItemInGame_ChocoStoper", new AntiCheat(1));
        bar.m_itemBtn[2].OnClick();
        Assert.Equal(PurchasedItem.None, GlobalVars.UsingItem);
        bar.UpdateItemButtons();
        UISprite coolDown = Child<UISprite>(bar, "CoolDown3");
        Assert.True(coolDown.gameObject.activeSelf);
        Assert.Equal(1f, coolDown.fillAmount);
        bar.UpdateCoolDown(0.25f);
        Assert.Equal(0.25f, coolDown.fillAmount);
        bar.m_itemBtn[2].OnClick();
        Assert.Equal(PurchasedItem.None, GlobalVars.UsingItem);
    }

    [Fact]
    public void CountdownItemLandingAddsStepsOrTime()
    {
        UIGameBottom bar = StartLevel(0, 0);
        GameLogic.Singleton.m_isLockQuit = true;
        bar.m_usedItem = PurchasedItem.ItemAfterGame_AddCountDownNumber;
        bar.startFly(bar.mUIObject.transform, "ItemAfterGame_AddCountDownNumber");
        Engine.RunFrames(20);
        Assert.Equal(20, GameLogic.Singleton.PlayingStageData.StepLimit);   // still flying

        Engine.RunFrames(20);
        Assert.Equal(25, GameLogic.Singleton.PlayingStageData.StepLimit);
        Assert.Equal("25", Child<UILabel>(Window<UIGameHead>(), "StepLabel").text);
        Assert.False(GameLogic.Singleton.m_isLockQuit);

        // A stage without a step limit gets 15 seconds instead.
        GlobalVars.CurStageData.StepLimit = 0;
        bar.startFly(bar.mUIObject.transform, "ItemAfterGame_AddCountDownNumber");
        Engine.RunFrames(40);
        Assert.Equal(15, GameLogic.Singleton.PlayingStageData.TimeLimit);
        Assert.Equal(25, GameLogic.Singleton.PlayingStageData.StepLimit);
    }

    [Fact]
    public void BuffsLandBeforeMovesAreFree()
    {
        StartLevel(0, 0);
        GlobalVars.StartStageItem[1] = PurchasedItem.ItemPreGame_AddStepLimit;
        UIBuff buff = ((GameObject)Object.Instantiate(Resources.Load("UI/UIBuff"))).GetComponent<UIBuff>();
        buff.setCanShowBuff(ShowBuffFlag.TargetShown);
        buff.setCanShowBuff(ShowBuffFlag.BoardReady);
        Engine.Step();
        Assert.True(GameLogic.Singleton.IsMoveAble());   // waits for all three

        buff.setCanShowBuff(ShowBuffFlag.HeadReady);
        Engine.RunFrames(27);
        Assert.False(GameLogic.Singleton.IsMoveAble());
        Assert.True(GameLogic.Singleton.PauseTime);
        Assert.Equal(20, GameLogic.Singleton.PlayingStageData.StepLimit);

        Engine.RunFrames(30);
        Assert.Equal(27, GameLogic.Singleton.PlayingStageData.StepLimit);
        Assert.Equal("27", Child<UILabel>(Window<UIGameHead>(), "StepLabel").text);
        Assert.True(GameLogic.Singleton.IsMoveAble());
        Assert.False(GameLogic.Singleton.PauseTime);

        // The next stage with colour in that slot and steps beside it: still 7 steps, not 14.
        buff.init();
        GlobalVars.StartStageItem[1] = PurchasedItem.ItemPreGame_AddEatColor;
        GlobalVars.StartStageItem[2] = PurchasedItem.ItemPreGame_AddStepLimit;
        foreach (ShowBuffFlag flag in System.Enum.GetValues(typeof(ShowBuffFlag)))
            buff.setCanShowBuff(flag);
        Engine.RunFrames(90);
        Assert.Equal(34, GameLogic.Singleton.PlayingStageData.StepLimit);
    }

    [Fact]
    public void ColumnLayoutAndStretchFollowTheirSizes()
    {
        GameObject root = new GameObject("Menu");
        AutoLayoutYUI column = root.AddComponent<AutoLayoutYUI>();
        column.m_Backgroud = new GameObject("Bg").AddComponent<UISprite>();
        column.m_Backgroud.width = 300;
        GameObject a = new GameObject("A");
        GameObject b = new GameObject("B");
        b.transform.localPosition = new Vector3(40, 0, 0);
        column.m_Items = new GameObject[] { a, b };
        Engine.Step();

        // 10 + 10 + 10 + 2 * 100 high, the width kept; items stacked from the top.
        Assert.Equal(300, column.m_Backgroud.width);
        Assert.Equal(230, column.m_Backgroud.height);
        Assert.Equal(new Vector3(0, -60, 0), a.transform.localPosition);
        Assert.Equal(new Vector3(40, -170, 0), b.transform.localPosition);

        GameObject bg = new GameObject("Background");
        UITexture tex = bg.AddComponent<UITexture>();
        UIStretch stretch = bg.AddComponent<UIStretch>();
        bg.AddComponent<AdjustStretchType>();
        Assert.Equal(UIStretch.Style.Horizontal, stretch.style);
        tex.SetDimensions(565, 0);
        Assert.Equal(1000, tex.height);
    }

    [Fact]
    public void FlyEffectsGoBackToThePool()
    {
        Transform root = new GameObject("Effects").transform;
        GameObject sample = (GameObject)Object.Instantiate(Resources.Load("FlyEffect"));
        sample.name = "FlyEffect";
        sample.transform.parent = root;
        new FlyEffectManager();

        FlyEffectManager.Singleton.AddFlyEffect(FlyEffectCase.OPEN_BALL_CONTAINER, "Ball1", Vector2.zero, new Vector2(100, 0), 0.5f);
        GameObject fly = root.GetChild(1).gameObject;
        Assert.True(fly.activeSelf);
        Assert.Equal("Ball1", fly.GetComponent<UISprite>().spriteName);

        Engine.RunFrames(20);
        FlyEffectManager.Singleton.Update();
        Assert.False(fly.activeSelf);

        FlyEffectManager.Singleton.AddFlyEffect(FlyEffectCase.OPEN_BALL_CONTAINER, "Ball2", Vector2.zero, new Vector2(100, 0), 0.5f);
        Assert.Equal(2, root.childCount);
        Assert.True(fly.activeSelf);
        Assert.Equal("Ball2", fly.GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void GoldAndPricesAreCheckedValuesKeptOnDisk()
    {
        Assert.Equal(150, DataManager.Instance.Gold);   // a new player
        DataManager.Instance.addGold(30);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");

        // The next start reads the file again.
        typeof(SaveDataInJson).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(DataManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal(180, DataManager.Instance.Gold);

        // Gold items cost gold; an item with a moon price costs moon.
        Assert.Equal(120, DataManager.Instance.getItemPrice(DataManager.Instance.getItemById("ItemInGame_Hammer"), 2));
        Assert.Equal(10, DataManager.Instance.getItemPrice(DataManager.Instance.getItemById("ItemPreGame_ExtraScore"), 2));
    }
}
