/*
 * Drives the app's top-level flow: it picks backend credentials and the UI language at startup,
 * moves between the login, main and game scenes, and forwards Unity's frame and lifecycle
 * callbacks to a CapsApplication. Each scene change records the previous and target scene names,
 * sets the loading text for that pair, then runs a coroutine. The coroutine shows the loading UI,
 * passes through a "loading" scene, tears down the old state in onSceneUnload and adds the target
 * scene. m_isChangingScene is true while a change runs, and Update checks it before forcing a
 * return to login. Entering and leaving a level from the map is done inside the main scene by
 * StartGame and EndGame, which load no scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using KiiCorp.Cloud.Unity;
using KiiCorp.Cloud.Storage;

/// <summary>
/// Pairs an atlas with an English variant so that the English sprite list and texture can be put
/// into the atlas the UI uses.
/// </summary>
[System.Serializable]
public class AtlasSwitch
{
    public UIAtlas m_atlas;
    public UIAtlas m_enAtlas;

    /// <summary>
    /// Copies only when lang is English, then drops the English reference for every language, so
    /// m_enAtlas is null after any call.
    /// </summary>
    public void switchTex(Language lang)
    {
        if (lang == Language.English)
        {
            m_atlas.spriteList = m_enAtlas.spriteList;
            m_atlas.spriteMaterial.mainTexture = m_enAtlas.spriteMaterial.mainTexture;
        }

        m_enAtlas = null;
    }

    /// <summary>
    /// Swaps sprite lists and textures between the two atlases instead of copying, so a second
    /// English call puts both back as they were.
    /// </summary>
    public void switchBack(Language lang)
    {
        if (lang == Language.English)
        {
            List<UISpriteData> t = m_atlas.spriteList;
            Texture tex = m_atlas.spriteMaterial.mainTexture;

            m_atlas.spriteList = m_enAtlas.spriteList;
            m_atlas.spriteMaterial.mainTexture = m_enAtlas.spriteMaterial.mainTexture;

            m_enAtlas.spriteList = t;
            m_enAtlas.spriteMaterial.mainTexture = tex;
        }
    }
}

public class CapsAppLaugher : MonoBehaviour
{
    public CapsApplication mApp = null;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after this object
    /// is destroyed.
    /// </summary>
    public static CapsAppLaugher Instance
    {
        get { return CapsAppLaugher.m_instance; }
    }
    public bool IsChangingScene { get { return m_isChangingScene; } }

    private string m_currentScene = string.Empty;
    public string m_preScene = string.Empty;
    private static CapsAppLaugher m_instance = null;
    public MonoBehaviour m_runner = null;
    public bool m_usArkProductId;
    public Language CurLanguage;
    public float m_loadingTime = 0.5f;
    public Language[] TypeStyleOnceOneWord;
    /// <summary>
    /// True only when CurLanguage appears in TypeStyleOnceOneWord; a null or empty array gives
    /// false.
    /// </summary>
    [HideInInspector]
    public bool mIsLanguageSplitBySpace
    {
        get
        {
            if (TypeStyleOnceOneWord == null)
                return false;
            foreach (Language lang in TypeStyleOnceOneWord)
            {
                if (CurLanguage == lang)
                    return true;
            }
            return false;
        }
    }
    public SocialPlatformEnum m_social;
    public AtlasSwitch[] m_atlas;
    public KiiInitializeBehaviour m_kiiInit;
    private string m_versionString;
    private DateTime m_date;
    private double m_time;
    private string m_text = string.Empty;
    /// <summary>
    /// Maps a (from, to) scene pair to a localization key; main→login and game→login share one key,
    /// and any other pair, including the empty name used before the first scene, gives an empty
    /// string.
    /// </summary>
    private string getLoadingIconString(string from, string to)
    {
        if (from == "login" && to == "main")
        {
            return "UiText_loading_login_map";

        }
        else if (from == "main" && to == "game")
        {
            return "UiText_loading_map_stage";

        }
        else if (from == "game" && to == "main")
        {
            return "UiText_loading_stage_map";

        }
        else if (from == "main" && to == "login")
        {
            return "UiText_loading_maplogin_stagelogin";

        }
        else if (from == "game" && to == "login")
        {
            return "UiText_loading_maplogin_stagelogin";

        }
        else if (from == "login" && to == "game")
        {
            return "UiText_loading_login_start";
        }
        return string.Empty;

    }
    /// <summary>
    /// Same pairs and keys as getLoadingIconString, but returns the text Localization.Get finds for
    /// the key rather than the key itself.
    /// </summary>
    private string getLoadingString(string from, string to)
    {
        if (from == "login" && to == "main")
        {
            return Localization.Get("UiText_loading_login_map");

        }
        else if (from == "main" && to == "game")
        {
            return Localization.Get("UiText_loading_map_stage");

        }
        else if (from == "game" && to == "main")
        {
            return Localization.Get("UiText_loading_stage_map");

        }
        else if (from == "main" && to == "login")
        {
            return Localization.Get("UiText_loading_maplogin_stagelogin");

        }
        else if (from == "game" && to == "login")
        {
            return Localization.Get("UiText_loading_maplogin_stagelogin");

        }
        else if (from == "login" && to == "game")
        {
            return Localization.Get("UiText_loading_login_start");
        }
        return string.Empty;

    }
    /// <summary>
    /// Returns at once if main is already current; otherwise the loading strings are built while
    /// m_currentScene still holds the old scene, so the "from" half of the pair is correct.
    /// </summary>
    public void changeSceneToMain(bool isStartGame = true)
    {
        //確認場景是否為該場景，是則不進行切換
        if (m_currentScene != "main")
        {
            // Coming from game makes startToChangeToMain pass false as the first argument of
            // UILoading.show.
            bool isAfterGame = false;
            if (m_currentScene == "game")
                isAfterGame = true;
            UILoading.m_loadingString = getLoadingString(m_currentScene, "main");
            UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "main");
            m_preScene = m_currentScene;
            m_currentScene = "main";
            base.StartCoroutine(startToChangeToMain(isStartGame, isAfterGame));
        }
    }
    /// <summary>
    /// Same guard and order as changeSceneToMain: strings first, then the scene names, then the
    /// coroutine.
    /// </summary>
    public void changeSceneToGame(bool showIcon = true)
    {
        if (m_currentScene != "game")
        {
            UILoading.m_loadingString = getLoadingString(m_currentScene, "game");
            UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "game");
            m_preScene = m_currentScene;
            m_currentScene = "game";
            base.StartCoroutine(startToChangeToGame(showIcon));
        }
    }
    private bool m_isChangingScene = false;
    /// <summary>
    /// LoadLevelAsync("loading") replaces every open scene before onSceneUnload runs, and the game
    /// scene is then added on top of the loading scene; showIcon is not read here.
    /// </summary>
    private IEnumerator startToChangeToGame(bool showIcon)
    {
        m_isChangingScene = true;
        UILoading.Instance.show(true, true, true);
        yield return new WaitForSeconds(m_loadingTime);
        yield return Application.LoadLevelAsync("loading");
        onSceneUnload();
        yield return Application.LoadLevelAdditiveAsync("game");
        UIDrawer.Singleton.init();
        onSceneChanged();
        yield return null;
        LoadingState.hide();

        m_isChangingScene = false;
    }
    /// <summary>
    /// Enters a level without loading a scene: the map is hidden and the game UI set up inside the
    /// main scene, and only m_currentScene changes, not m_preScene.
    /// </summary>
    public IEnumerator StartGame()
    {
        UILoading.m_loadingString = getLoadingString(m_currentScene, "game");
        UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "game");
        UILoading.Instance.show(true, true, true);
        yield return new WaitForSeconds(m_loadingTime);
        // Both data files are saved before play starts, after the loading UI has been shown for
        // m_loadingTime seconds.
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        UILoading.Instance.hide();
        m_currentScene = "game";
        MapController.Instance.HideMap();
        UIDrawer.Singleton.init();
        MainSceneState.Instance.StartGame();
    }
    /// <summary>
    /// Leaves a level inside the main scene: it saves, ends the game, shows the map again and
    /// replays the camera's start move on the object named camera3DAnchor.
    /// </summary>
    public IEnumerator EndGame()
    {
        UILoading.m_loadingString = getLoadingString(m_currentScene, "main");
        UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "main");
        UILoading.Instance.show(true, true, true);
        yield return new WaitForSeconds(m_loadingTime);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        MainSceneState.Instance.EndGame();
        UILoading.Instance.hide();
        m_currentScene = "main";
        MapController.Instance.ShowMap();
        CameraAttach camera_attach = GameObject.Find("camera3DAnchor").GetComponent<CameraAttach>();
        camera_attach.PlayStartMove();
    }

    public void changeSceneToLogin()
    {
        if (m_currentScene != "login")
        {
            UILoading.m_loadingString = getLoadingString(m_currentScene, "login");
            UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "login");
            m_preScene = m_currentScene;
            m_currentScene = "login";
            base.StartCoroutine(startToChangeToLogin());
        }
    }
    /// <summary>
    /// After the login scene is added, the flow is set to LoginScreen and GameLogic is destroyed a
    /// second time, then the login state is redone.
    /// </summary>
    private IEnumerator startToChangeToLogin()
    {
        m_isChangingScene = true;
        UILoading.Instance.show(true, true, true);
        yield return new WaitForSeconds(m_loadingTime);
        yield return Application.LoadLevelAsync("loading");
        onSceneUnload();
        yield return Application.LoadLevelAdditiveAsync("login");
        GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
        onSceneChanged();
        yield return null;

        LoadingState.hide();
        m_isChangingScene = false;

        GameLogic.destroy();
        // With a publisher named "LeoPublisher" nothing more is done; in every other case a
        // logged-in social platform triggers a login with UILogin's onLogin callback, and
        // otherwise the user is logged out.
        if (Publisher.IsEnable())
        {
            if (Publisher.Instance.GetPublisherName().Equals("LeoPublisher"))
            {
            }
            else if (SocialManager.Instance.IsEnable() && SocialManager.Instance.CurrentPlatform.IsLogin)
            {
                LoginManager.Instance.manuLogin(string.Empty, UIWindowManager.Singleton.GetUIWindow<UILogin>().onLogin, true);
            }
            else
            {
                LoginManager.Instance.logout();
            }
        }
        else if (SocialManager.Instance.IsEnable() && SocialManager.Instance.CurrentPlatform.IsLogin)
        {
            LoginManager.Instance.manuLogin(string.Empty, UIWindowManager.Singleton.GetUIWindow<UILogin>().onLogin, true);
        }
        else
        {
            LoginManager.Instance.logout();
        }

    }
    /// <summary>
    /// Runs once the "loading" scene has replaced the old one: timers and per-scene login data are
    /// cleared, unused assets freed, both data files saved and GameLogic destroyed.
    /// </summary>
    private void onSceneUnload()
    {
        Timer.clear();
        LoginManager.Instance.clearWhenUnloadScene();
        Resources.UnloadUnusedAssets();
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        GameLogic.destroy();
    }
    public void onSceneChanged()
    {
        mApp.onChangeScene();
    }

    /// <summary>
    /// Decides whether to offer the friend invite; it needs the Map flow, a logged-in social
    /// platform, network access and a full login. A stored "fbInvite" time gates it weekly: stamped
    /// 8 days ago gives true and a new stamp, 3 days ago gives false.
    /// </summary>
    public bool checkInvite()
    {
        if (GlobalVars.CurAppFlow != TAppFlow.Map)
            return false;
        if (SocialManager.Instance.CurrentPlatform == null || !SocialManager.Instance.CurrentPlatform.IsLogin || Application.internetReachability == NetworkReachability.NotReachable)
            return false;
        if (!LoginManager.Instance.IsFullLogin)
            return false;
        if (PlayerPrefs.HasKey("fbInvite"))
        {
            DateTime t = DateTime.Parse(PlayerPrefs.GetString("fbInvite"));
            TimeSpan span = System.DateTime.UtcNow.Subtract(t);
            if (span.TotalDays >= 7)
            {
                PlayerPrefs.SetString("fbInvite", DateTime.UtcNow.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            // With no stamp yet, true only once more than 5 stages are available (6 passes, 5 does
            // not), and the first stamp is written then.
            if (GlobalVars.AvailabeStageCount > 5)
            {
                PlayerPrefs.SetString("fbInvite", DateTime.UtcNow.ToString());
                return true;
            }
            else
                return false;
        }
    }

    private void onDoInvite()
    {
        SocialManager.Instance.CurrentPlatform.inviteFriends();
    }
    /// <summary>
    /// Same scene sequence as the other changers, then the blur and drawer are cleared, the camera
    /// start move is replayed and the invite popup may open.
    /// </summary>
    private IEnumerator startToChangeToMain( bool is_start_game, bool isAfterGame)
    {
        m_isChangingScene = true;
        UILoading.Instance.show(!isAfterGame, true, true);
        yield return new WaitForSeconds(m_loadingTime);
        yield return Application.LoadLevelAsync("loading");
        onSceneUnload();
        float begin = Time.realtimeSinceStartup;
        yield return Application.LoadLevelAdditiveAsync("main");
        CapsApplication.Singleton.BlurGameArea(false);
        UIDrawer.Singleton.clear();
        onSceneChanged();
        yield return null;

        LoadingState.hide();
        CameraAttach camera_attach = GameObject.Find("camera3DAnchor").GetComponent<CameraAttach>();
        camera_attach.PlayStartMove();
        // checkInvite is evaluated first, so it may write the "fbInvite" stamp even when a later
        // condition keeps the popup from showing.
        if (Instance.checkInvite() && SocialManager.Instance.IsEnable() && SocialManager.Instance.CurrentPlatform.IsCanInvite() && UIInvitePopup.Instance != null)
        {
            UIInvitePopup.Instance.show();
        }

        m_isChangingScene = false;
        // This flag is changeSceneToMain's isStartGame argument. When it is true, the map scene goes
        // straight on into a level through StartGame.
        if (is_start_game)
        {
            GlobalVars.CurAppFlow = TAppFlow.Game;
            base.StartCoroutine(StartGame());
        }
        else
        {
            GameRay.Instance.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Only errors and exceptions are sent, as one string holding the message, the stack trace and
    /// the log type.
    /// </summary>
    private void onLog(string con, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            GA.API.Error.NewEvent(GA_Error.SeverityType.error, "con:  " + con + "   |stack:" + stack + "  |type:" + type);
        }

    }

    /// <summary>
    /// Picks credentials for KiiInitializeBehaviour: debug builds use one fixed set, and release
    /// builds apply the checks below in order, so a later match overwrites an earlier one.
    /// </summary>
    void Awake()
    {
        if (Debug.isDebugBuild)
        {
            // Setup Platform/Core
            m_kiiInit.AppID = "<KII_APP_ID_DEBUG>";
            m_kiiInit.AppKey = "<KII_APP_KEY_DEBUG>";
            m_kiiInit.Site = Kii.Site.CN3;
        }
        else
        {
            if (PayVerification.IsEnable())
            {
                m_kiiInit.AppID = "<KII_APP_ID_PAY>";
                m_kiiInit.AppKey = "<KII_APP_KEY_PAY>";
                m_kiiInit.Site = Kii.Site.CN3;
            }
            if (ZalsaRixSDK.IsEnable())
            {
                m_kiiInit.AppID = "<KII_APP_ID_SDK>";
                m_kiiInit.AppKey = "<KII_APP_KEY_SDK>";
                m_kiiInit.Site = Kii.Site.CN3;
            }
            // MI and LEO overwrite any credentials set above; any other publisher logs an error
            // and keeps what was already set.
            switch (ArkConfig.GetPublisher())
            {
                case Publisher_Type.MI:
                    m_kiiInit.AppID = "<KII_APP_ID_MI>";
                    m_kiiInit.AppKey = "<KII_APP_KEY_MI>";
                    m_kiiInit.Site = Kii.Site.SG;
                    break;
                case Publisher_Type.LEO:
                    m_kiiInit.AppID = "<KII_APP_ID_LEO>";
                    m_kiiInit.AppKey = "<KII_APP_KEY_LEO>";
                    m_kiiInit.Site = Kii.Site.JP;
                    break;
                default:
                    Debug.LogError("Invalid publisher type when create platform");
                    break;
            }
        }

        // The instance is set here, and login is loaded and recorded as the current scene, with
        // the previous scene left empty.
        m_instance = this;
        useGUILayout = false;
        Application.LoadLevel("login");

        m_preScene = m_currentScene;
        m_currentScene = "login";

        // A "zh" system language gives Chinese_th when the country is "TW" and Chinese otherwise;
        // any other language gives English.
        if (PluginManager.SystemLanguage == "zh")
        {
            if (PluginManager.SystemCountry == "TW")
            {
                CurLanguage = Language.Chinese_th;
            }
            else
            {
                CurLanguage = Language.Chinese;
            }
        }
        else
        {
            CurLanguage = Language.English;
        }
        // Every atlas is switched for the chosen language before unused assets are unloaded.
        foreach (AtlasSwitch atlas in m_atlas)
        {
            atlas.switchTex(CurLanguage);
            atlas.m_enAtlas = null;
        }
        Resources.UnloadUnusedAssets();

        Unibiller.restoreTransactions();

    }

    // Use this for initialization
    public void Start()
    {
        // Unity calls Start before the first Update or FixedUpdate, so mApp is created before
        // those two use it without a null check.
        mApp = new CapsApplication();
        mApp.mCoroutineStarter = this;
        DontDestroyOnLoad(GameObject.Find("GlobalObject"));
        mApp.Init();
        if (Publisher.IsEnable())
        {
            Publisher.Instance.Initialize();

        }
        // The language picked in Awake is copied to GlobalVars here, once at startup.
        GlobalVars.CurLanguage = CurLanguage;
        if (Debug.isDebugBuild)
            m_versionString = Resources.Load<TextAsset>("version").text;

        Notify.mInstance.Init();
        PlayerModel.SetFirstPlayTime();
    }

    // Update is called once per frame
    void Update()
    {
        mApp.Update();
        // Once a device change is reported outside the start screen, this asks for the login
        // scene; later frames do nothing because changeSceneToLogin returns when login is already
        // current and this check skips while a change runs.
        if (LoginManager.Instance != null && LoginManager.Instance.IsChangeDevice && GlobalVars.CurAppFlow != TAppFlow.StartScreen && !m_isChangingScene)
        {
            changeSceneToLogin();
        }

        // A fail count of exactly 1 is raised to 2 before the single retry, so updateUser runs
        // only once for that count.
        if (GlobalVars.CurAppFlow == TAppFlow.Map && LoginManager.Instance.UpdateFailCount == 1)
        {
            LoginManager.Instance.UpdateFailCount++;
            LoginManager.Instance.updateUser(false);
        }
    }
    void FixedUpdate()
    {
        mApp.FixedUpdate();
    }
    // Called when load new scene
    void OnLevelWasLoaded(int level)
    {
    }
    void OnApplicationQuit()
    {
        if (null != mApp)
        {
            mApp.OnApplicationQuit();
        }
    }
    /// <summary>
    /// The call to mApp is skipped while mApp is null; on resume (pause false)
    /// PluginManager.setOffsetTime is called as well.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (null != mApp)
        {
            mApp.OnApplicationPause(pause);
        }

        if (!pause)
        {
            PluginManager.setOffsetTime();
        }
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Debug builds draw the version text in a 300×20 box at the bottom-left, at y = Screen.height
    /// - 20 (700 on a 720-pixel screen).
    /// </summary>
    void OnGUI()
    {
        if (Debug.isDebugBuild)
        {
            GUI.contentColor = Color.black;
            GUI.Label(new Rect(0, Screen.height - 20, 300, 20), m_versionString);
        }

    }
}
