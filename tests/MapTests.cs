using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The launcher's scene changes, the map scene, the 3D map and the heart bar, each from
// the login screen's Play, with the main scene made by Scenes.Build as the engine would load it.
public class MapTests
{
    List<string> m_levels = new List<string>();

    public MapTests()
    {
        TestWorld.Fresh();
        Engine.LevelLoaded = delegate(string level) { m_levels.Add(level); Scenes.Build(level); };
        Program.CreateGlobalObject();
        // A new player's Play button shows after 5 s.
        Engine.RunFrames(180);
    }

    static T Window<T>() where T : UIWindow { return UIWindowManager.Singleton.GetUIWindow<T>(); }

    // Play on the login screen with this many stages open, then wait out the loading and the camera's arrival.
    void Play(int stages)
    {
        GlobalVars.AvailabeStageCount = stages;
        Window<UILogin>().GetChildComponent<UIButton>("PlayBtn").OnClick();
        Engine.RunFrames(90);
    }

    // Play with one stage open goes through "loading" to "main" and on into stage 1; the
    // level's end brings back the map, and a logout the login scene. Each change saves progress.
    [Fact]
    public void PlayLoadsTheMainSceneAndStartsTheLevel()
    {
        string data = Path.Combine(Application.persistentDataPath, "ArkEncodingData");
        File.Delete(data);
        Play(1);
        Assert.Equal(new string[] { "login", "loading", "main" }, m_levels.ToArray());
        Assert.True(File.Exists(data));
        Assert.Equal(TAppFlow.Game, GlobalVars.CurAppFlow);
        Assert.Equal(1, GlobalVars.CurStageNum);
        Assert.True(GameRay.Instance.gameObject.activeSelf);
        Assert.False(((MapImplement)MapController.Instance.Map).IsShown());
        Assert.True(Window<UIGameBottom>().Visible);
        Assert.False(Window<UIMainMenu>().Visible);
        Assert.False(UIStorePanel.Instance.gameObject.activeSelf);

        CapsApplication.Singleton.StartCoroutine(CapsAppLaugher.Instance.EndGame());
        Engine.RunFrames(30);
        Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
        Assert.False(GameRay.Instance.gameObject.activeSelf);
        Assert.True(((MapImplement)MapController.Instance.Map).IsShown());
        Assert.True(Window<UIMapHeart>().Visible);
        Assert.True(UIStorePanel.Instance.gameObject.activeSelf);

        CapsAppLaugher.Instance.changeSceneToLogin();
        Engine.RunFrames(30);
        Assert.Equal(new string[] { "login", "loading", "main", "loading", "login" }, m_levels.ToArray());
        Assert.True(Window<UILogin>().Visible);
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    // The map scene's windows; the back key closes the open stage info (and the friends'
    // board with it), then asks to quit, then takes the question back.
    [Fact]
    public void BackKeyClosesThePopupElseAsksToQuit()
    {
        Play(5);
        Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
        Assert.True(Window<UIStageInfo>().Visible);
        Assert.True(Window<UIFriendStageInfo>().Visible);
        Input.keysUp.Add(KeyCode.Escape);
        Engine.Step();
        Assert.False(Window<UIStageInfo>().Visible);
        Assert.False(Window<UIFriendStageInfo>().Visible);
        Assert.True(Window<UIMainMenu>().Visible);
        Assert.False(Window<UIQuitConfirm>().Visible);
        Input.keysUp.Add(KeyCode.Escape);
        Engine.Step();
        Assert.True(Window<UIQuitConfirm>().Visible);
        Input.keysUp.Add(KeyCode.Escape);
        Engine.Step();
        Assert.False(Window<UIQuitConfirm>().Visible);
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    // A tap on Stage3 opens stage 3; a locked stage has no collider; a drag stops at the map's end.
    [Fact]
    public void TapOpensTheStageAndDragIsClamped()
    {
        Play(3);
        Camera camera = GameObject.Find("Camera3D").GetComponent<Camera>();
        MapImplement map = MapController.Instance.Map;
        Vector3 stage3 = camera.WorldToScreenPoint(GameObject.Find("Stage3").transform.position);
        TestWorld.Tap(stage3, stage3);
        Assert.Equal(3, map.GetClickedStage());
        Assert.Equal(3, GlobalVars.CurStageNum);
        Assert.True(Window<UIStageInfo>().Visible);
        Vector3 stage4 = camera.WorldToScreenPoint(GameObject.Find("Stage4").transform.position);
        TestWorld.Tap(stage4, stage4);
        Assert.Equal(3, map.GetClickedStage());

        // Each tap speeds the windmill up; the fastest turn is kept for its achievement.
        for (int i = 0; i < 2; i++)
        {
            Vector3 mill = camera.WorldToScreenPoint(GameObject.Find("mission01_windmill1").transform.position);
            TestWorld.Tap(mill, mill);
        }
        Assert.Equal(2, SaveDataInJson.Instance.GetInt("WindMillRotationSpeed"));

        // The fog follows the camera along the map.
        float fogStart = RenderSettings.fogStartDistance, fogEnd = RenderSettings.fogEndDistance;
        TestWorld.Tap(new Vector3(320, 480, 0), new Vector3(320, -100000, 0));
        Engine.RunFrames(150);
        Assert.InRange(map.GetCameraTarget().localPosition.z, 3665f, 3666f);
        Assert.NotEqual(fogStart, RenderSettings.fogStartDistance);
        Assert.NotEqual(fogEnd, RenderSettings.fogEndDistance);
        Assert.True(RenderSettings.fogStartDistance < RenderSettings.fogEndDistance);
        Assert.Equal(3, map.GetClickedStage());
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }

    // 3 of 5 hearts, the last refill 10 minutes ago: 3 shown and the wait for the next on the
    // timer (30 min interval less 10, shown at 99.3% below player level 1); the heart button opens UINoMoreHearts.
    [Fact]
    public void HeartBarShowsHeartsAndRefillTimer()
    {
        Play(5);
        Window<UIStageInfo>().HideWindow();
        GlobalVars.MaxHeartCount = 5;
        GlobalVars.HeartCount = 3;
        GlobalVars.GetHeartTime = DateTime.UtcNow.AddMinutes(-10);
        Engine.Step();
        UIMapHeart bar = Window<UIMapHeart>();
        Assert.Equal("3", bar.GetChildComponent<UILabel>("HeartNum").text);
        Assert.Equal("19:52", bar.GetChildComponent<UILabel>("Time").text);
        bar.GetChildComponent<UIButton>("HeartBtn").OnClick();
        Assert.True(Window<UINoMoreHearts>().Visible);
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
    }
}
