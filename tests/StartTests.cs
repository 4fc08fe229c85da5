/*
 * Runs the launcher through its first 60 frames and checks that it reaches the login scene with
 * the shared windows created and no exceptions logged.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    public StartTests() { TestWorld.Fresh(); }

    [Fact]
    public void LauncherReachesTheLoginScreen()
    {
        // Scenes are built whenever a level loads, so the launcher's level change produces real
        // windows.
        Engine.LevelLoaded = Scenes.Build;
        Program.CreateGlobalObject();
        Engine.RunFrames(60);

        Assert.Equal("login", Application.loadedLevelName);
        Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
        UILogin login = UIWindowManager.Singleton.GetUIWindow<UILogin>();
        Assert.NotNull(login);
        Assert.True(login.Visible);
        Assert.NotNull(UIWindowManager.Singleton.GetUIWindow<UIMessageBox>());
        Assert.NotNull(UIWindowManager.Singleton.GetUIWindow<UIWait>());
        Assert.NotNull(UIWindowManager.Singleton.GetUIWindow("UIServerNotice"));
        Assert.Empty(Engine.Errors.FindAll(e => e.Contains("Exception")));
        // Offline, the automatic cloud login ends in its error path.
        Assert.False(LoginManager.Instance.IsFullLogin);
    }
}
