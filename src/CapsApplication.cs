using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The app behind the launcher (CapsAppLaugher): start-up of the social platform and the login
/// manager, the per-frame ticks, play time and the "days away" count, and the login screen on
/// each arrival at the login scene.
/// </summary>
public class CapsApplication
{
    public static CapsApplication Singleton;
    // The launcher; coroutines run on it because it outlives every scene.
    public MonoBehaviour mCoroutineStarter;

    private const string PLAY_TIME = "PlayTime";
    private const string LAST_PLAY_TIME = "LastPlayTime";

    private bool m_blured = false;
    private float m_playTime = 0;

    public CapsApplication()
    {
        Singleton = this;
    }

    // A full-screen panel covers the game area; the map ignores taps and drags meanwhile.
    public bool Blured
    {
        get { return m_blured; }
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return mCoroutineStarter.StartCoroutine(routine);
    }

    /// <summary>
    /// Runs once from the launcher's Start, before the login scene is in. The social platform is
    /// the saved choice (KTPlay when none); the login manager runs its steps on the launcher's
    /// m_runner.
    /// </summary>
    public void Init()
    {
        m_playTime = PlayerPrefs.GetFloat(PLAY_TIME, 0);
        PluginManager.setOffsetTime();
        if (SocialManager.Instance == null)
        {
            new SocialManager();
            SocialManager.Instance.LoadLatestConnectPlatform();
        }
        CapsAppLaugher launcher = CapsAppLaugher.Instance;
        new LoginManager(launcher != null && launcher.m_runner != null ? launcher.m_runner : mCoroutineStarter);
        // The player model reads ComebackDays while it loads.
        RefreshCombackDays();
        PlayerModel.mInstance.Init();
    }

    public void Update()
    {
        m_playTime += Time.unscaledDeltaTime;
        Timer.Update();
        if (SocialManager.Instance.IsEnable())
        {
            SocialManager.Instance.Update();
        }
        // The launcher's own load of "login" has no onSceneChanged call; its arrival is seen here.
        if (GlobalVars.CurAppFlow == TAppFlow.StartScreen && Application.loadedLevelName == "login")
        {
            onChangeScene();
        }
    }

    // Nothing at app level runs on the fixed step; the level's state has its own.
    public void FixedUpdate()
    {
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Save();
        }
    }

    public void OnApplicationQuit()
    {
        Save();
    }

    // Play time, the moment of leaving (for ComebackDays next time) and the progress files.
    private void Save()
    {
        PlayerPrefs.SetFloat(PLAY_TIME, m_playTime);
        PlayerPrefs.SetString(LAST_PLAY_TIME, Now().Ticks.ToString());
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A scene has been loaded. The main scene builds its own windows (MainSceneState); the login
    /// scene gets the login screen and the windows the login flow uses. On the first arrival the
    /// player is also logged in automatically.
    /// </summary>
    public void onChangeScene()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.Map || GlobalVars.CurAppFlow == TAppFlow.Game)
        {
            return;
        }
        bool firstStart = GlobalVars.CurAppFlow == TAppFlow.StartScreen;
        GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
        UIWindowManager.Singleton.CreateWindow<UIMessageBox>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIServerNotice", UIWindowManager.Anchor.Center, false, true);
        UILogin login = UIWindowManager.Singleton.CreateWindow<UILogin>(UIWindowManager.Anchor.Center, false, true);
        login.ShowWindow();
        if (firstStart)
        {
            LoginManager.Instance.autoLogin(GlobalVars.GetDeviceID(), login.onLogin);
        }
    }

    public void BlurGameArea(bool blur)
    {
        m_blured = blur;
    }

    // Seconds played over all sessions.
    public float GetPlayTime()
    {
        return m_playTime;
    }

    /// <summary>
    /// Credits a store gold pack bought through a publisher: the gold of the pack with that
    /// product id. With addLocal it also counts as local gold for the server; with sync a silent
    /// user sync reports it at once.
    /// </summary>
    public void addMoney(string productId, bool addLocal, bool sync)
    {
        foreach (DataItem item in DataManager.Instance.m_storeItems)
        {
            if (item.m_productId != productId)
            {
                continue;
            }
            int gold = item.m_coinPriceSafe.RealValue;
            DataManager.Instance.addGold(gold);
            if (addLocal)
            {
                DataManager.Instance.addLocalGold(gold);
            }
            if (sync && LoginManager.Instance != null)
            {
                LoginManager.Instance.updateUser(true);
            }
            return;
        }
        Debug.LogError("addMoney: no store item for " + productId);
    }

    private static DateTime Now()
    {
        return LoginManager.Instance != null ? LoginManager.Instance.ServerTime : DateTime.UtcNow;
    }

    /// <summary>
    /// Days since the game was last left (0 before the first leave), from server time once it is
    /// synced. E.g. left 36 hours ago gives 1.5.
    /// </summary>
    public static void RefreshCombackDays()
    {
        if (!PlayerPrefs.HasKey(LAST_PLAY_TIME))
        {
            GlobalVars.ComebackDays = 0;
            return;
        }
        DateTime last = new DateTime(long.Parse(PlayerPrefs.GetString(LAST_PLAY_TIME)), DateTimeKind.Utc);
        GlobalVars.ComebackDays = Mathf.Max(0f, (float)(Now() - last).TotalDays);
    }
}
