/*
 * Runs the login screen. OnCreate finds the camera, buttons and anchors, wires the click handlers,
 * and picks which login buttons show, based on play time, SocialManager, ZalsaRixSDK and the
 * publisher. OnPreShow and OnShow refresh those buttons, choose the logo and start the popup
 * chain. OnUpdate then hides buttons for whichever SDK is active and calls CheckPopup again each
 * time the popup stored in m_popWindow reaches the Hided state. The play button, the click button
 * and a successful manual LJSDK login all end in OnPlayBtnClick, which starts stage 1 for players
 * with at most one available stage and opens the map for everyone else.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILogin : UIWindow {
    private UIToggle m_developerMode;
    private GameObject m_debugBoard;

    private UILabel m_loginMessage;
    private UITexture m_logo;
    /// <summary>
    /// Counts DebugBtn clicks. Nothing here resets it, so from the third click on, every click
    /// opens the debug board.
    /// </summary>
    private int m_clickDebugCount;

    private Animation m_logoAnim;

    public Dictionary<string, string> m_versionContent = new Dictionary<string, string>();
    public Dictionary<string, string> m_NoticeContent = new Dictionary<string, string>();

    private ParticleSystem m_flowerParticle;
    private GameObject m_sunObj;
    private GameObject m_leoAnchor;
    private GameObject m_normalAnchor;
    private bool m_hasSyncProgressDialogPopup;

    private ShowSimpleUIEffect m_loginBtnEffect;
    /// <summary>
    /// Static, like m_facebookBtn, so every UILogin shares one reference and the static
    /// onHideFacebookBtn can reach it. Each OnCreate overwrites it.
    /// </summary>
    public static ShowSimpleUIEffect m_facebookBtnEffect;
    public ShowSimpleUIEffect m_blackBtnEffect;

    /// <summary>
    /// Holds the popup CheckPopup last showed. OnUpdate waits for it to reach Hided, then clears it
    /// and asks CheckPopup for the next one.
    /// </summary>
    private UIWindow m_popWindow;

    private UIButton m_loginBtn;
    private UIButton m_playBtn;
    private UIButton m_clickBtn;
    private static UIButton m_facebookBtn;
    private UIButton m_blackBtn;

    private Camera mCameraLens;
    /// <summary>
    /// Set only when total play time is under 10 s. It delays the entrance effects and queues the
    /// social panel.
    /// </summary>
    private bool m_isNewUser;
    /// <summary>
    /// True only while a channel login started by OnShow is pending, so OnLoginLJ does not jump
    /// into the game. OnLoginLJ clears it after every result.
    /// </summary>
    private bool mIsAutoLoginChannel;

    public override void OnCreate() {
        base.OnCreate();
        mCameraLens = GetChildComponent<Camera>("CameraLens");
        // Field of view grows linearly with the height/width ratio. At a ratio of 1.25 it is 63.
        // At 1.775 it is 63 + 8.629997 × 0.525 / 0.525 ≈ 71.63. Ratios below 1.25 give less than
        // 63.
        mCameraLens.fieldOfView = 63.0f + 8.629997f * ((float)Screen.height / Screen.width - 1.25f) / 0.525f;

        m_clickBtn = GetChildComponent<UIButton>("ClickBtn");
        m_loginBtn = GetChildComponent<UIButton>("LoginBtn");
        m_blackBtn = GetChildComponent<UIButton>("blackBtn");
        m_facebookBtn = GetChildComponent<UIButton>("FacebookBtn");
        m_playBtn = GetChildComponent<UIButton>("PlayBtn");
        m_loginBtnEffect = m_loginBtn.GetComponent<ShowSimpleUIEffect>();
        m_facebookBtnEffect = m_facebookBtn.GetComponent<ShowSimpleUIEffect>();

        m_logoAnim = UIToolkits.FindChild(mUIObject.transform, "Logo").GetComponent<Animation>();
        var tLogoEffect = m_logoAnim.gameObject.GetComponent<ShowSimpleUIEffect>();

        // PlayBtn and ClickBtn share one handler. OnUpdate hides ClickBtn unless ZalsaRixSDK is
        // enabled, and hides PlayBtn when it is.
        AddChildComponentMouseClick("PlayBtn", OnPlayBtnClick);
        AddChildComponentMouseClick("ClickBtn", OnPlayBtnClick);
        m_logo = GetChildComponent<UITexture>("Logo");

        m_blackBtnEffect = m_blackBtn.GetComponent<ShowSimpleUIEffect>();
        // A new user's buttons wait 5 s before their show effects and the logo waits 4 s, so the
        // logo enters one second before the buttons.
        if (CapsApplication.Singleton.GetPlayTime() < 10.0f) {
            m_isNewUser = true;
            var playEffect = GetChildComponent<ShowSimpleUIEffect>("PlayBtn");

            m_facebookBtnEffect.Delay = 5.0f;
            m_loginBtnEffect.Delay = 5.0f;

            m_blackBtnEffect.Delay = 5.0f;

            playEffect.Delay = 5.0f;
            tLogoEffect.Delay = 4.0f;
        }

        // The social panel opens at 7 s, after the delayed buttons, and only when neither payment
        // verification nor the ZalsaRix channel is active.
        if (m_isNewUser && !PayVerification.IsEnable() && !ZalsaRixSDK.IsEnable()) {
            Timer.AddDelayFunc(7.0f, () => {
                FacebookPanel.Instance.show();
            });
        }


        m_sunObj = UIToolkits.FindChild(mUIObject.transform, "Sun").gameObject;

        m_loginMessage = GetChildComponent<UILabel>("LoginMessage");
        m_leoAnchor = UIToolkits.FindChild(mUIObject.transform, "LeoAnchor").gameObject;
        m_normalAnchor = UIToolkits.FindChild(mUIObject.transform, "NormalAnchor").gameObject;

        // Debug builds only. ClearBtn deletes all PlayerPrefs and subtracts the whole gold
        // balance, leaving it at zero.
        if (Debug.isDebugBuild) {
            m_debugBoard = UIToolkits.FindChild(mUIObject.transform, "DebugBoard").gameObject;
            AddChildComponentMouseClick("ClearBtn", () => {
                PlayerPrefs.DeleteAll();
                DataManager.Instance.subGold(DataManager.Instance.Gold);
            });
            AddChildComponentMouseClick("RecoverHeartBtn", () => {
                GlobalVars.AddHeart(5);
            });
            AddChildComponentMouseClick("AddCoinBtn", () => {
                DataManager.Instance.addGold(100);
            });
            AddChildComponentMouseClick("DebugBtn", () => {
                m_clickDebugCount += 1;
                if (m_clickDebugCount >= 3) {
                    m_debugBoard.SetActive(true);
                }
            });
        }

        // Creates the download-progress and UIWait windows without showing them. UILoginWithEmail
        // later fetches UIWait through GetUIWindow.
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIDownloadProgress", UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIWait>(UIWindowManager.Anchor.Center, false, true);

        // GameObject.Find searches the whole scene, not just this window, by the exact name
        // "FlowerPartilce".
        m_flowerParticle = GameObject.Find("FlowerPartilce").GetComponent<ParticleSystem>();

        AddChildComponentMouseClick("LoginBtn", () => {
            UIWindow pWindow = UIWindowManager.Singleton.CreateWindow<UILoginWithEmail>(false, true);
            pWindow.ShowWindow();
        });

        AddChildComponentMouseClick("blackBtn", () => {
            OnClickChannelLoginBtn();
        });

        AddChildComponentMouseClick("FacebookBtn", () => {
            // Manual login with an empty string argument. onLogin receives the result and hides
            // the FacebookBtn once the login is full.
            LoginManager.Instance.manuLogin(string.Empty, onLogin, true);
        });
        m_hasSyncProgressDialogPopup = false;
        // Exactly one of LoginBtn and FacebookBtn starts active, depending on whether
        // SocialManager is enabled.
        m_loginBtn.gameObject.SetActive(!SocialManager.Instance.IsEnable());
        m_facebookBtn.gameObject.SetActive(SocialManager.Instance.IsEnable());

        if (ZalsaRixSDK.IsEnable()) {
            SetZalsarix360Login();
        }

        // For "LeoPublisher", auto-login keeps the normal anchor and hides the FacebookBtn.
        // Otherwise the screen switches to the Leo anchor with its own visitor and login buttons.
        if (Publisher.IsEnable() && Publisher.Instance.GetPublisherName().Equals("LeoPublisher")) {
            if (Publisher.Instance.PublisherAutoLogin()) {
                SetLeoPublishAutoLogin();
            } else {
                SetLeoPublisherLogin();
            }
        }
    }

    public void SetLeoPublishAutoLogin() {
        m_leoAnchor.SetActive(false);
        m_normalAnchor.SetActive(true);
        m_facebookBtn.gameObject.SetActive(false);

    }

    public void SetLeoPublisherLogin() {
        m_normalAnchor.SetActive(false);
        m_leoAnchor.SetActive(true);

        // These handlers are attached each time this method runs. In this file only OnCreate calls
        // it.
        AddChildComponentMouseClick("VisitorBtn", () => {
            Publisher.Instance.ShowPlatformLoginView();
        });

        AddChildComponentMouseClick("LeoLoginBtn", () => {
            Publisher.Instance.ShowFBLoginView();
        });
    }

    private void OnClickChannelLoginBtn() {
        // Starts an LJSDK login only when the SDK is enabled and not already logged in. OnLoginLJ
        // receives the result.
        if (LJSDK.IsEnable() && !LJSDK.IsLogin) {
            LJSDK.Singleton.OnLoginCallback = OnLoginLJ;
            LJSDK.Singleton.Login(string.Empty);
        }
    }

    public void onLogin(bool success) {
        // A successful but partial login leaves the button in place. After a full login the
        // button's effect hides, and its callback then deactivates the button.
        if (success && LoginManager.Instance.IsFullLogin) {
            m_facebookBtnEffect.HideEffect(onHideFacebookBtn);
        }
    }

    public void showFacebookBtn() {
        m_facebookBtnEffect.gameObject.SetActive(true);
        m_facebookBtnEffect.ShowEffect();
    }

    public void onHideBlackBtn() {
        m_blackBtn.gameObject.SetActive(false);
    }

    public static void onHideFacebookBtn() {
        m_facebookBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Once the show effect finishes, the play, Facebook and black buttons get white as their
    /// default color.
    /// </summary>
    public override void OnShowEffectPlayOver() {
        base.OnShowEffectPlayOver();
        m_playBtn.defaultColor = Color.white;
        m_facebookBtn.defaultColor = Color.white;
        m_blackBtn.defaultColor = Color.white;
    }

    /// <summary>
    /// Shows at most one popup per call and stores it in m_popWindow; OnUpdate calls again
    /// once it hides, so the chain goes expiry notice, then update prompt, then server
    /// notice.
    /// </summary>
    public void CheckPopup(bool bFirstLogin) {
        // The heart-expiry and version checks run only on first login. The server-notice check
        // below runs in both cases.
        if (bFirstLogin) {
            // A 6-heart cap lasts until the date stored in "6HeartTill". Once that date has
            // passed, the cap drops back to 5 and a message box is shown. A date string that
            // Convert.ToDateTime cannot parse throws, and OnShow swallows the exception.
            if (SaveDataInJson.Instance.GetInt("maxHeart") == 6 && SaveDataInJson.Instance.HasKeyInt("6HeartTill")) {
                DateTime tDate = Convert.ToDateTime(SaveDataInJson.Instance.GetString("6HeartTill"));
                if (tDate < DateTime.Now) {
                    SaveDataInJson.Instance.SetInt("maxHeart", 5);
                    m_popWindow = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
                    UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("Heart6Expired"));
                    UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
                    return;

                }
            }

            if (PlayerPrefs.HasKey("NewVersion")) {
                int curVersion = Convert.ToInt32(GlobalVars.version);
                int newVersion = Convert.ToInt32(PlayerPrefs.GetString("NewVersion"));
                string newVersionToShow = PlayerPrefs.GetString("NewVersionToShow");
                int lowVersion = Convert.ToInt32(PlayerPrefs.GetString("LowVersion"));

                // With no record, the last-shown date defaults to three days ago, so it never
                // matches today.
                DateTime LastShowVersionLogTime = DateTime.Today.AddDays(-3);

                if (PlayerPrefs.HasKey("LastShowNewVersionTime")) {
                    LastShowVersionLogTime = Convert.ToDateTime(PlayerPrefs.GetString("LastShowNewVersionTime"));
                }

                // The checks run in this order. A version that is not newer is never shown. Below
                // lowVersion, the prompt is forced even offline and even if already shown today.
                // Otherwise it is skipped when offline or when already shown today. Example: with
                // new 12 and low 11, current 10 is forced, while current 11 sees it at most once a
                // day.
                bool bShouldShow = true;
                if (newVersion <= curVersion) {
                    bShouldShow = false;
                }
                else if (curVersion < lowVersion) {
                    bShouldShow = true;
                }
                else if (Application.internetReachability == NetworkReachability.NotReachable) {
                    bShouldShow = false;
                }
                else if (LastShowVersionLogTime.Date == DateTime.Today) {
                    bShouldShow = false;
                }
                else {
                    bShouldShow = true;
                }


                // The content is base64 text of compressed UTF-8. It is decoded before bShouldShow
                // is tested, so bad data throws even when nothing would be shown.
                byte[] NewVersionContentEx = Convert.FromBase64String(PlayerPrefs.GetString("NewVersionContent"));
                string NewVersionContent = System.Text.Encoding.UTF8.GetString(ZipHelper.Decompress(NewVersionContentEx));

                if (bShouldShow) {

                    UIWindow pWindow = UIWindowManager.Singleton.CreateWindow<UIWindow>("UINewVersion", UIWindowManager.Anchor.Center, false, true);

                    // In the forced case the cancel label becomes the quit text and CancelBtn
                    // quits the application.
                    if(curVersion < lowVersion) {
                        pWindow.GetChildComponent<UILabel>("Title").text = Localization.Get("VersionTooLowTitle");
                        pWindow.GetChildComponent<UILabel>("MessageLabel").text = NewVersionContent;
                        pWindow.GetChildComponent<UILabel>("CancelLabel").text = Localization.Get("VersionTooLowQuit");
                    } else {
                        pWindow.GetChildComponent<UILabel>("Title").text = Localization.Get("NewUpdate");
                        pWindow.GetChildComponent<UILabel>("MessageLabel").text = NewVersionContent;
                        pWindow.GetChildComponent<UILabel>("CancelLabel").text = Localization.Get("UpdateCanel");
                    }

                    pWindow.GetChildComponent<UILabel>("VersionLabel").text = string.Format(Localization.Get("VersionCompare"), GlobalVars.versionToShow, newVersionToShow);

                    m_popWindow = pWindow;
                    pWindow.ShowWindow();
                    pWindow.AddChildComponentMouseClick("CancelBtn", () => {
                        if (curVersion < lowVersion) {
                            Application.Quit();
                        } else {
                            pWindow.HideWindow();
                        }
                    });
                    // The date is stored as soon as the prompt appears, before the player answers,
                    // so the optional prompt does not return that day.
                    PlayerPrefs.SetString("LastShowNewVersionTime", Convert.ToString(DateTime.Today));
                    // OKBtn hides the window only for an optional update. A forced prompt stays
                    // open, and either case opens "UpgradeUrl" when that key exists.
                    pWindow.AddChildComponentMouseClick("OKBtn", () => {
                        if (curVersion >= lowVersion) {
                            pWindow.HideWindow();
                        }
                        if (PlayerPrefs.HasKey("UpgradeUrl")) {
                            Application.OpenURL(PlayerPrefs.GetString("UpgradeUrl"));
                        }
                    });
                    return;
                }
            }
        }

        // Every notice key ends with GlobalVars.m_curServerNoticeIndex, so each index keeps its
        // own content, dates and button settings.
        if (PlayerPrefs.HasKey("ServerNoticeContent" + GlobalVars.m_curServerNoticeIndex.ToString())) {
            byte[] ServerNoticeContent = Convert.FromBase64String(PlayerPrefs.GetString("ServerNoticeContent" + GlobalVars.m_curServerNoticeIndex.ToString()));
            string sServerNoticeContent = System.Text.Encoding.UTF8.GetString(ZipHelper.Decompress(ServerNoticeContent));
            DateTime LastShowServerNoticeTime;
            if (!PlayerPrefs.HasKey("LastShowServerNoticeTime")) {
                // The default of 2000-01-01 keeps a first-ever check from counting as "already
                // shown today".
                LastShowServerNoticeTime = new DateTime(2000, 1, 1);
            } else {
                LastShowServerNoticeTime = Convert.ToDateTime(PlayerPrefs.GetString("LastShowServerNoticeTime"));
            }
            bool bShouldShow = false;
            if (LastShowServerNoticeTime.Date == DateTime.Today) {
                bShouldShow = false;
            } else {
                DateTime start = Convert.ToDateTime(PlayerPrefs.GetString("ServerNoticeStartDate" + GlobalVars.m_curServerNoticeIndex.ToString()));
                DateTime end = Convert.ToDateTime(PlayerPrefs.GetString("ServerNoticeEndDate" + GlobalVars.m_curServerNoticeIndex.ToString()));
                // All three comparisons are strict. If the start date is today's midnight, Today
                // equals start and the notice waits until tomorrow. It also needs the notice's low
                // version to be below the current version, so 5 against 5 does not show.
                if (DateTime.Today > start && DateTime.Today < end && Convert.ToInt32(PlayerPrefs.GetString("ServerNoticeLowVersion" + GlobalVars.m_curServerNoticeIndex.ToString())) < Convert.ToInt32(GlobalVars.version)) {
                    bShouldShow = true;
                }
            }

            if (bShouldShow) {

                // Recording today before showing limits each notice to once a day.
                PlayerPrefs.SetString("LastShowServerNoticeTime", Convert.ToString(DateTime.Today));
                UIWindow pWindow = UIWindowManager.Singleton.GetUIWindow("UIServerNotice");
                pWindow.ShowWindow();
                m_popWindow = pWindow;


                pWindow.GetChildComponent<UILabel>("MessageLabel").text = sServerNoticeContent;

                pWindow.AddChildComponentMouseClick("CloseBtn", () => {
                    pWindow.HideWindow();
                });
                string OKContent = PlayerPrefs.GetString("ServerNoticeOKContent" + GlobalVars.m_curServerNoticeIndex.ToString());
                string OKType = PlayerPrefs.GetString("ServerNoticeOKType" + GlobalVars.m_curServerNoticeIndex.ToString());

                pWindow.AddChildComponentMouseClick("OKBtn", () => {
                    // "url" opens OKContent. "ui" with "UIStore" opens the store unless the
                    // publisher hides its payment view, and logs a GA event when GA is enabled.
                    // Any other type just closes the window.
                    if (OKType.Equals("url")) {
                        Application.OpenURL(OKContent);
                    }
                    else if (OKType.Equals("ui")) {
                        if (OKContent.Equals("UIStore")) {
                            if (!Publisher.IsEnable() || Publisher.Instance.IsShowGamePayView()) {
                                UIStorePanel.Instance.show();
                            }
                            if (CapsConfig.EnableGA) {
                                GA.API.Design.NewEvent("OpenShop:Notice");
                            }
                        }
                    }
                    pWindow.HideWindow();
                });
            }
        }
    }
    public override void OnUpdate() {
        base.OnUpdate();
        // Runs on every update after RefreshLoginUI, so these hides override any button
        // RefreshLoginUI turned on. LJSDK decides between FacebookBtn and blackBtn, AlipaySDK
        // hides both, and ZalsaRixSDK swaps PlayBtn and LoginBtn for ClickBtn.
        if (LJSDK.IsEnable()) {
            m_facebookBtn.gameObject.SetActive(false);
        } else {
            m_blackBtn.gameObject.SetActive(false);
        }

        if (AlipaySDK.IsEnable()) {
            m_facebookBtn.gameObject.SetActive(false);
            m_blackBtn.gameObject.SetActive(false);
        }

        if (ZalsaRixSDK.IsEnable()) {
            m_playBtn.gameObject.SetActive(false);
            m_loginBtn.gameObject.SetActive(false);
            m_facebookBtn.gameObject.SetActive(false);
        } else {
            m_clickBtn.gameObject.SetActive(false);
        }


        // The flag is cleared so the alert opens once. The return delays popup chaining and the
        // device-change check to a later update.
        if (LoginManager.Instance.NeedShowLocalTimeAlert) {
            LoginManager.Instance.NeedShowLocalTimeAlert = false;
            UICheckTime.Instance.show();
            return;
        }
        if (m_popWindow != null && m_popWindow.uiWindowState == UIWindow.UIWindowState.Hided) {
            // 等待心跳窗口关闭后才看是否要弹出新版本通知
            this.m_popWindow = null;
            this.CheckPopup(true);
        }


        // Logs out, opens the change-device dialog, and then clears the flag so this happens once
        // per change.
        if (LoginManager.Instance.IsChangeDevice) {
            LoginManager.Instance.doLogout();
            UIChangeDevice.Instance.show();
            LoginManager.Instance.IsChangeDevice = false;
        }

    }

    /// <summary>
    /// Restores a 1 s delay on the play button's effect, replacing the 5 s new-user delay for later
    /// shows.
    /// </summary>
    public override void OnHide() {
        base.OnHide();
        m_sunObj.SetActive(false);
        var playEffect = this.GetChildComponent<ShowSimpleUIEffect>("PlayBtn");
        playEffect.Delay = 1.0f;
    }

    /// <summary>
    /// Sets which login buttons and effects are on from SocialManager, full-login and LJSDK state.
    /// OnPreShow, OnShow and UILoginWithEmail call it.
    /// </summary>
    public void RefreshLoginUI() {
        if (SocialManager.Instance.IsEnable()) {
            m_loginBtn.gameObject.SetActive(false);

            m_loginBtnEffect.enabled = false;
            // With the social manager on, the FacebookBtn effect plays until the login is full,
            // and after that the button is deactivated.
            if (!LoginManager.Instance.IsFullLogin) {
                m_facebookBtnEffect.enabled = true;
                m_facebookBtnEffect.ShowEffect();
            } else {
                m_facebookBtn.gameObject.SetActive(false);

                m_facebookBtnEffect.enabled = false;
                m_facebookBtnEffect.HideEffect(null);
            }
            // The blackBtn and its effect are turned off once LJSDK reports a login. Otherwise its
            // effect plays.
            if(LJSDK.IsLogin) {
                m_blackBtn.gameObject.SetActive(false);
                m_blackBtnEffect.enabled = false;
                m_blackBtnEffect.HideEffect(null);
            } else {
                m_blackBtnEffect.enabled = true;
                m_blackBtnEffect.ShowEffect();
            }
        } else {
            m_facebookBtnEffect.enabled = false;
            m_facebookBtn.gameObject.SetActive(false);

            // Without the social manager, the login button effect is enabled only after a full
            // login. Before that, the login button is hidden.
            if (LoginManager.Instance.IsFullLogin) {
                m_loginBtnEffect.enabled = true;
                Debug.Log("Show login Btn");
            } else {
                m_loginBtn.gameObject.SetActive(false);
                m_loginBtnEffect.enabled = false;
                Debug.Log("Hide login Btn");
            }


        }
    }


    public override void OnPreShow() {
        base.OnPreShow();
        RefreshLoginUI();
    }

    public override void OnShow() {
        // The play button is disabled for 2 s after each show.
        m_playBtn.isEnabled = false;
        Timer.AddDelayFunc(2.0f, () => {
            m_playBtn.isEnabled = true;
        });
        base.OnShow();
        if (!SaveDataInJson.Instance.HasKeyInt("EnterGameSplashFirstTime")) {
            SaveDataInJson.Instance.SetInt("EnterGameSplashFirstTime", 1);
        }
        RefreshLoginUI();

        // The flower particles are off under ZalsaRixSDK. Play is still called either way.
        m_flowerParticle.gameObject.SetActive(!ZalsaRixSDK.IsEnable());
        m_flowerParticle.Play();
        m_logoAnim.Play();

        // The logo resource is "Zalsarixlogo" at 400×393 under ZalsaRixSDK, "logo_en" for English,
        // and "logo" otherwise.
        var logoFileName = "logo";
        if (ZalsaRixSDK.IsEnable()) {
            logoFileName = "Zalsarix" + logoFileName;
            m_logo.SetDimensions(400, 393);
        } else if (CapsAppLaugher.Instance.CurLanguage == Language.English) {
            logoFileName += "_en";
        }

        m_logo.mainTexture = Resources.Load(logoFileName, typeof(Texture2D)) as Texture2D;

        // While the "ForbidTestVersion" activity is on, a message box quits on confirm. The return
        // skips the popups and the auto channel login.
        if (GlobalVars.CheckActivity("ForbidTestVersion")) {
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("VersionFailed"));
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetFunc(() => {
                Application.Quit();
            }, null);
            return;
        }
        // The flag is cleared so the first-login checks run once. Exceptions from CheckPopup are
        // swallowed so bad saved data cannot stop OnShow. The heart cap is read only afterwards,
        // so it picks up a drop from 6 to 5.
        if (GlobalVars.m_bFirstLogin) {
            GlobalVars.m_bFirstLogin = false;
            m_popWindow = null;
            try {
                this.CheckPopup(true);
            }
            catch (Exception) {
            }
            var maxHeart = SaveDataInJson.Instance.GetInt("maxHeart");
            GlobalVars.MaxHeartCount = maxHeart;
            GlobalVars.ReadHeart();
        } else {
            try {
                this.CheckPopup(false);
            }
            catch (Exception) {
            }
        }

        if (!GlobalVars.UseKiiCloud && !GlobalVars.UseKiiSaveProgress) {
            m_loginMessage.gameObject.SetActive(false);
        }

        // Auto-login runs when the device is online and the "ChannelLogined" pref is 1. The flag
        // stops a successful result from starting the game.
        if(Application.internetReachability != NetworkReachability.NotReachable && Utils.GetPlayerPrefs("ChannelLogined") == 1) {
            mIsAutoLoginChannel = true;
            OnClickChannelLoginBtn();
        }

    }


    /// <summary>
    /// A manual success goes straight to OnPlayBtnClick, and an auto-login success does not. Either
    /// way, if LJSDK now reports a login, the blackBtn effect hides and onHideBlackBtn deactivates
    /// the button.
    /// </summary>
    void OnLoginLJ(bool is_login_success) {
        if (is_login_success) {
            if(!mIsAutoLoginChannel) {
                OnPlayBtnClick();
            }
            if (LJSDK.IsLogin) {
                m_blackBtnEffect.HideEffect(onHideBlackBtn);
            }
        }
        mIsAutoLoginChannel = false;
    }

    public void OnPlayBtnClick() {
        m_logoAnim.Stop();
        // A count of 1 or less, including 0 or negatives, is clamped to 1. Stage 1 then loads, the
        // three start items are cleared and the main scene opens in game mode. Any higher count
        // opens the map with m_isPressPlay set.
        if (GlobalVars.AvailabeStageCount <= 1) {
            GlobalVars.AvailabeStageCount = 1;
            GlobalVars.CurStageNum = 1;
            GlobalVars.CurStageData = StageData.CreateStageData();
            GlobalVars.LastStage = GlobalVars.CurStageNum;
            GlobalVars.CurStageData.LoadStageData(GlobalVars.CurStageNum);
            GlobalVars.CurAppFlow = TAppFlow.Game;
            for (int i = 0; i < 3; i++) {
                GlobalVars.StartStageItem[i] = PurchasedItem.None;
            }
            GlobalVars.m_isWinNewLevel = true;
            LoginManager.Instance.stopSyncUser();
            GlobalVars.CurAppFlow = TAppFlow.Game;
            CapsAppLaugher.Instance.changeSceneToMain(true);
        } else {
            GlobalVars.CurAppFlow = TAppFlow.Map;
            CapsAppLaugher.Instance.changeSceneToMain(false);
            MapController.m_isPressPlay = true;
        }
    }

    /// <summary>
    /// Shows the connect window only for the "360" channel while online. It reuses an existing
    /// UIZalsarix360Login window or creates one, and ConnectBtn calls Login before hiding it.
    /// </summary>
    private void SetZalsarix360Login() {
        if (ZalsaRixSDK.IsEnable() && ZalsaRixSDK.Singleton.GetChannelName() == "360"
            && Application.internetReachability != NetworkReachability.NotReachable) {
            UIWindow pWindowPanel = UIWindowManager.Singleton.GetUIWindow("UIZalsarix360Login");
            if (pWindowPanel == null) {
                pWindowPanel = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIZalsarix360Login", UIWindowManager.Anchor.Center, false, true);
            }
            pWindowPanel.ShowWindow();
            pWindowPanel.AddChildComponentMouseClick("CloseBtn", () => {
                pWindowPanel.HideWindow();
            });

            pWindowPanel.AddChildComponentMouseClick("ConnectBtn", () => {
                ZalsaRixSDK.Singleton.Login();
                pWindowPanel.HideWindow();
            });
        }
    }
    
    
}
