using System;
using System.Globalization;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

// The player model on the shipped data in src/Resources: TacticConfig (TestTactic1..4), LMNList
// (Level0..Level3), DVList, PlayerModelConfig/*, LevelsExpSP and StageConfig/Level1.
public class PlayerModelTests
{
    public PlayerModelTests() { TestWorld.Fresh(); }

    // The launcher up to the login screen: CapsApplication.Init runs PlayerModel.Init.
    static void Launch()
    {
        Engine.LevelLoaded = Scenes.Build;
        Program.CreateGlobalObject();
        Engine.RunFrames(60);
        new GameObject("GameBackground").AddComponent<GameBgController>();
        UIWindowManager.Singleton.CreateWindow<UIGameBottom>(UIWindowManager.Anchor.Bottom, false, true);
        UIWindowManager.Singleton.CreateWindow<UIGameHead>(UIWindowManager.Anchor.Top, false, true);
    }

    // Saved LMN state: progress fx, targets, fail and pass tactic numbers.
    static void SaveLMN(float fx, string efx, string fail, string pass)
    {
        PlayerPrefs.SetFloat("LMNFx", fx);
        PlayerPrefs.SetString("LMNEFx", efx);
        PlayerPrefs.SetString("LMNFT", fail);
        PlayerPrefs.SetString("LMNPT", pass);
    }

    // The level starts on a stage as MainSceneState.StartGame does it.
    static void Enter(int stage)
    {
        GlobalVars.CurStageNum = stage;
        GlobalVars.CurStageData = StageData.CreateStageData();
        GlobalVars.CurStageData.LoadStageData(stage);
        new GameState().DoInitState();
    }

    static string Tactic()
    {
        return PlayerModel.mInstance.mTactic.mName;
    }

    [Fact]
    public void StartUpLoadsTacticsAndSavedLMN()
    {
        SaveLMN(1f, "3,4", "3", "4");
        PlayerPrefs.SetString("LastPlayTime", DateTime.UtcNow.AddHours(-1).Ticks.ToString());
        Launch();

        Assert.Equal(new[] { "TestTactic1", "TestTactic2", "TestTactic3", "TestTactic4" }, TacticReader.GetTacticNames());
        Assert.True(LMN.Singleton().IsFailTactic());
        Assert.Equal("3,4", PlayerPrefs.GetString("LMNEFx"));
        Assert.True(PlayerPrefs.HasKey("FirstPlayTime"));
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    // While LMN's fail quota (target 3) is unmet, the farthest stage gets its fail tactic; three
    // fails (1.3 each) meet it and the next entry gets the pass tactic.
    [Fact]
    public void EnteringTheFarthestStageChoosesFailThenPassTactic()
    {
        SaveLMN(0f, "3,4", "2", "4");
        Launch();
        for (int i = 0; i < 3; i++)
        {
            Enter(1);
            Assert.Equal("TestTactic2", Tactic());
            PlayerModel.mInstance.OnStageFail();
            PlayerModel.mInstance.OnExitStage();
        }
        Enter(1);
        Assert.Equal("TestTactic4", Tactic());
        Assert.Equal(DifficultyType.Hard, PlayerModel.mInstance.mDifficultyType);
        Assert.Equal(3.9f, PlayerPrefs.GetFloat("LMNFx"), 3);
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    // TestTactic2 starts Normal: weights 1.2,1,1,0.5 over Level1's 4 colours give the bounds
    // 3243, 5945, 8648, 10000 for a random 0..9999; outside a stage colours go by modulo.
    [Fact]
    public void NewPiecesTakeTheTacticsColourWeights()
    {
        SaveLMN(0f, "3,4", "2", "4");
        Launch();
        Enter(1);
        PlayerModel pm = PlayerModel.mInstance;
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { pm.GetColorIndex(3243), pm.GetColorIndex(3244), pm.GetColorIndex(8000), pm.GetColorIndex(9999) });
        pm.OnExitStage();
        Assert.Equal(1, pm.GetColorIndex(9));
    }

    // Half the steps used with all the jelly left: the detector reads -0.5, under Normal's range,
    // so the item bar's refresh makes it Easy, whose colours are even.
    [Fact]
    public void PlayBehindTheStepsMakesTheStageEasier()
    {
        SaveLMN(0f, "3,4", "2", "4");
        Launch();
        Enter(1);
        GameLogic.Singleton.PlayingStageData.StepLimit = 10;
        UIGameBottom bottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
        bottom.HideWindow();
        bottom.ShowWindow();
        Assert.Equal(DifficultyType.Easy, PlayerModel.mInstance.mDifficultyType);
        Assert.Equal(1, PlayerModel.mInstance.GetColorIndex(3000));
    }

    // Three breakpoints: at 0.75 of the steps, halfway through the second segment, Normal's min
    // is halfway from -1 to -0.6, so -0.75 behind stays Normal.
    [Fact]
    public void RangesBlendByThePlaceInsideTheirSegment()
    {
        SaveLMN(0f, "3,4", "2", "4");
        Launch();
        Enter(1);
        PlayerModel.mInstance.mTactic.ReadRange("NaN", "NaN", "NaN", "-1,-1,-0.6", "NaN", "NaN", "NaN", "NaN", "0,0.5,1");
        GameLogic.Singleton.PlayingStageData.StepLimit = 5;
        PlayerModel.mInstance.mTactic.RefreshDifficultyType();
        Assert.Equal(DifficultyType.Normal, PlayerModel.mInstance.mDifficultyType);
    }

    // A fail with 75% of the steps used counts for its tactic and in LMN; the first clear of the
    // farthest stage moves LMN on to Level2 (its lists 4 and 3), folds this level's spend into the
    // history and starts the tactic figures over.
    [Fact]
    public void StageResultsUpdateLMNAndTheFailLog()
    {
        SaveLMN(0f, "1,4", "2", "4");
        Launch();
        Enter(1);
        GameLogic.Singleton.PlayingStageData.StepLimit = 5;
        PlayerModel.mInstance.OnStageFail();
        Assert.Equal(1.3f, PlayerPrefs.GetFloat("LMNFx"), 3);
        Assert.EndsWith(",1", PlayerPrefs.GetString("FLog"));
        Assert.Equal("2,1,1,1", PlayerPrefs.GetString("GA_TACTIC_FAILCOUNT"));
        // A near miss (over half the steps used, target left): the next layout is the mood one.
        Assert.True(PlayerModel.mInstance.IsUseMoodLayout());
        PlayerModel.mInstance.OnExitStage();

        Enter(1);
        Assert.Equal("TestTactic4", Tactic());
        Assert.False(PlayerModel.mInstance.IsUseMoodLayout());
        PlayerModel.mInstance.AddPaidInThisLevel();
        PlayerModel.mInstance.OnStagePass();
        Assert.Equal("4", PlayerPrefs.GetString("LMNEFx"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("LMNFx"));
        Assert.Equal("4", PlayerPrefs.GetString("LMNFT"));
        Assert.Equal("3", PlayerPrefs.GetString("LMNPT"));
        Assert.Equal("2,0,0,0", PlayerPrefs.GetString("GA_TACTIC_FAILCOUNT"));
        Assert.Equal(1, PlayerPrefs.GetInt("PayHistory"));
        Assert.Equal(0, PlayerPrefs.GetInt("PaidInThisLevel"));
    }

    // On a device whose decimals take a comma the fail mean is kept with a point and read back
    // whole: a mean of 0.5 and a fail with all the jelly left give 0.75.
    [Fact]
    public void FailMeansKeepTheirFractionsOnACommaDevice()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            SaveLMN(0f, "3,4", "2", "4");
            PlayerPrefs.SetString("GA_TACTIC_FAILCOUNT", "2,1,1,0.5");
            Launch();
            Enter(1);
            GameLogic.Singleton.PlayingStageData.StepLimit = 5;
            PlayerModel.mInstance.OnStageFail();
            Assert.Equal("2,2,2,0.75", PlayerPrefs.GetString("GA_TACTIC_FAILCOUNT"));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // A heart bought from the server is a valid buy: on Level2 (N 2) the target drops to 2 - 3N
    // and the next one grows by 2.1N. Opening the store counts an intent; a bought item moves the
    // stage's fail count by +5 (moon) or -3, not under 0.
    [Fact]
    public void PurchasesLowerTheFailTarget()
    {
        SaveLMN(2f, "3,4", "2", "4");
        Launch();
        GlobalVars.AvailabeStageCount = 2;
        Kii.SetServerCodeHandler("buy_heart", arg => new JsonObject().Put("maxHeart", 5).Put("time", "0").Put("gold", 100).Put("heart", 5));
        bool bought = false;
        LoginManager.Instance.buyHeart(ok => bought = ok, false);
        Engine.Step();
        Assert.True(bought);
        Assert.Equal("-4,8", PlayerPrefs.GetString("LMNEFx"));
        Assert.Equal(1, PlayerPrefs.GetInt("ValidBuyCount"));

        UnityEngine.Object.Instantiate(Resources.Load("UI/UIStorePanel"));
        Engine.Step();
        UIStorePanel.Instance.show();
        Assert.Equal(1, PlayerPrefs.GetInt("WantToPurchaseCount"));

        PlayerModel.mInstance.OnBuyItem(1);
        PlayerModel.mInstance.OnBuyItem(-1);
        Assert.Equal(2, StageData.GetFailCount(1));
        PlayerModel.mInstance.OnBuyItem(-1);
        Assert.Equal(0, SaveDataInJson.Instance.GetIntArray("StageFailed")[0]);
    }

    // After 8 days away (by the synced clock) LMN is rebuilt from the farthest stage, once per
    // session; clearing the account rebuilds it from Level1 (pass list 2,3).
    [Fact]
    public void ComebackAndAccountClearRebuildLMN()
    {
        SaveLMN(0f, "5,6", "4", "2,3");
        Launch();
        GlobalVars.AvailabeStageCount = 2;
        PlayerPrefs.SetString("LastPlayTime", DateTime.UtcNow.AddDays(-8).Ticks.ToString());
        PlayerModel.mInstance.OnServerTimeSync();
        Assert.Equal(8f, GlobalVars.ComebackDays, 1);
        Assert.Equal("3", PlayerPrefs.GetString("LMNPT"));
        Assert.False(LMN.Singleton().IsFailTactic());

        LoginManager.Instance.clearData();
        Assert.Equal("2,3", PlayerPrefs.GetString("LMNPT"));
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    // Level2's chooser file moves the first comeback rule to 2..7 days (3 uses) and the fail
    // rules to 0..4 and 5+.
    [Fact]
    public void StageChooserPicksByComebackDaysAndFails()
    {
        Launch();
        StageChooserList list = new StageChooserList();
        Assert.Equal("TestTactic3", list.GetTactic("Level1", 3, 0).mName);
        Assert.Equal("TestTactic2", list.GetTactic("Level2", 1, 4).mName);
        Assert.Equal("TestTactic3", list.GetTactic("Level2", 0, 5).mName);
        Assert.Null(list.GetTactic("Level3", 3, 0));
    }

    [Fact]
    public void ConfigTablesReadThroughResourceManager()
    {
        LevelsExpSPConfig c = LevelsExpSPConfig.GetConfig(2);
        Assert.Equal(250, c.exp);
        Assert.Equal(new[] { 2, 3, 4 }, c.moonScrapFields);
        Assert.Null(LevelsExpSPConfig.GetConfig(9));

        TextTable table = new TextTable();
        table.AddTextMap("LevelsExpSP");
        Assert.Equal("450 3,4,5", table.GetString("3"));
        Assert.Equal(new[] { "1=100", "1,2,3" }, table.GetList("LevelsExpSP")[0]);
    }

    // The last LMNList stage and a stage LMNList does not name (read as Level0, with no next
    // row) both end LMN's targets on a clear; a heart buy or a comeback after that does no harm.
    [Fact]
    public void FinalOrUnlistedStageClearsTargetsSafely()
    {
        Launch();
        foreach (int stage in new[] { 3, 9 })
        {
            GlobalVars.AvailabeStageCount = stage;
            PlayerModel.mInstance.ForceRefreshLMN(stage);
            Enter(stage);
            PlayerModel.mInstance.OnStageFail();
            PlayerModel.mInstance.OnStagePass();
            Assert.False(LMN.Singleton().IsFailTactic());
            PlayerModel.mInstance.OnBuyHearts();
            GlobalVars.ComebackDays = 3;
            PlayerModel.mInstance.Check2or3Comeback();
            PlayerModel.mInstance.OnExitStage();
            Enter(stage);
            Assert.NotNull(PlayerModel.mInstance.mTactic);
            PlayerModel.mInstance.OnExitStage();
        }
    }
}
