/*
 * Runs the map screen's top-bar HUD: heart count and refill timer, gold, VIP level, achievement
 * and mail badges, the skill red point, and buttons that open the store, bag, mail, VIP,
 * achievement, gift, social and publisher panels. OnCreate finds each child widget by name and
 * wires the click handlers. OnShow refreshes all values once, and OnUpdate re-polls VIP, skills,
 * promo visibility, pending achievement tips, mail login and the heart timer every frame. Most
 * panel-opening handlers return early while MapController blocks UI, then slide the side buttons
 * away with HideStoreAndMailBtn; OnHide slides them back through ShowStoreAndMailBtn. Static
 * fields such as the pending achievement, the skill tip count and the last stage count keep state
 * across instances.
 */
using UnityEngine;
using System;

public class UIMapHeart : UIWindow
{
    /// <summary>
    /// Refill-timer group, shown while hearts are below max or unlimited and hidden when hearts are
    /// full.
    /// </summary>
    GameObject m_timeNumber = null;
    UILabel m_coinNumber = null;
    GameObject m_collectNumber = null;
    UINumWithBg m_collectText = null;
    GameObject m_skillNum = null;
    UILabel m_timerText = null;
    UILabel m_fullTextObj = null;
    UILabel m_VIPLevel = null;
    GameObject m_vipobj = null;
    TweenAlpha m_tweenAlpha;

    private GameObject m_mailBtn;

    // heart num
    GameObject m_heartFull = null;
    UIButton m_giftBtn;

    TweenScale m_heartTween = null;
    UIButton m_socialBtn = null;
    GameObject m_Sign = null;
    GameObject m_TopRight = null;

    UIButton m_jOYBtn = null;
    UIButton m_jiFenQiangBtn = null;

    public UIButton m_promoBtn = null;

    public GameObject archiButton;
    public GameObject cloudCoin;

    public Transform m_flyHeartAnchor = null;

    public GameObject particleContainer = null;
    public GameObject achieveCompleteTip = null;
    public UILabel m_achieveDsc;

    public SkillToturialUI m_stUI;

    public TweenPosition tweenPosAchievementBtn;
    public TweenPosition tweenPosBagBtn;
    public TweenPosition tweenPosMailBtn;
    public TweenPosition tweenPosVIPBtn;
    public TweenPosition tweenPosSocialBtn;
    public TweenPosition  tweenPosJOYBtn;

    /// <summary>
    /// Bounds of the promo window; isPromoActive compares against them with strict inequalities, so
    /// both ends are excluded.
    /// </summary>
    static DateTime m_promoStart = new DateTime( 2016, 3, 14 );
    static DateTime m_promoEnd = new DateTime ( 2016, 3, 21 );

    public TweenAlpha m_skillTipTween;
    public UILabel    m_skillTipText;
    int               m_lastSkillTipNum = -1;

    /// <summary>
    /// Persisted under the PlayerPrefs key "skillTipNum". OnCreate loads it, refreshSkillNumber
    /// adds to it, and opening the skill panel resets it to 0.
    /// </summary>
    public static int m_skillTipNum = 0;
    /// <summary>
    /// A value of -1 means not yet seeded. OnCreate seeds it with the current stage count, so
    /// stages that are already unlocked add no skill alerts.
    /// </summary>
    static int m_lastAvaliableStage = -1;

    public FlyIcon m_flyStarHammer;

    private FlyIcon m_fillHeartFly;

    private UIButton m_skillBtn = null;

    public UIMapHeart()
    {
    }

    /// <summary>
    /// Plays the side-button tweens forward to slide them away and hides the main menu. With
    /// keepInventory true, the bag button stays in place. ShowStoreAndMailBtn reverses every step.
    /// </summary>
    public void HideStoreAndMailBtn(bool keepInventory=false)
    {
        if( !keepInventory )
            tweenPosBagBtn.Play(true);
        tweenPosMailBtn.Play(true);
        tweenPosVIPBtn.Play(true);
        tweenPosJOYBtn.Play(true);
        tweenPosSocialBtn.Play(true);
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().HideWindow();
    }

    public void ShowStoreAndMailBtn()
    {
        tweenPosBagBtn.PlayReverse();
        tweenPosMailBtn.PlayReverse();
        tweenPosVIPBtn.PlayReverse();
        tweenPosJOYBtn.PlayReverse();
        tweenPosSocialBtn.PlayReverse();
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
    }

    /// <summary>
    /// The icon is deactivated in OnCreate, so it must be activated before startFly runs.
    /// </summary>
    public void flyHammer()
    {
        m_flyStarHammer.gameObject.SetActive( true );
        m_flyStarHammer.startFly();
    }

    /// <summary>
    /// Must run before OnShow and OnUpdate, because both dereference the widgets and tweens
    /// assigned here and would throw on null otherwise.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        if( m_lastAvaliableStage < 0 )
        {
            m_lastAvaliableStage = GlobalVars.AvailabeStageCount;
        }

        // Restores the count saved earlier; the skill button handler writes 0 under the same key.
        if( PlayerPrefs.HasKey( "skillTipNum" ) )
        {
            m_skillTipNum = PlayerPrefs.GetInt( "skillTipNum" );
        }

        archiButton = UIToolkits.FindChild(mUIObject.transform, "ArchivementBtn").gameObject;
        tweenPosAchievementBtn = UIToolkits.FindChild(mUIObject.transform, "ArchivementBtn").gameObject.GetComponent<TweenPosition>();
        tweenPosVIPBtn = UIToolkits.FindChild(mUIObject.transform, "VIPBtn").gameObject.GetComponent<TweenPosition>();
        tweenPosJOYBtn = UIToolkits.FindChild(mUIObject.transform,"JOYBtn").gameObject.GetComponent<TweenPosition>();
        tweenPosSocialBtn = UIToolkits.FindChild(mUIObject.transform, "SocialBtn").gameObject.GetComponent<TweenPosition>();
        tweenPosBagBtn  = UIToolkits.FindChild(mUIObject.transform, "bagBtn").gameObject.GetComponent<TweenPosition>();
        // The mail button's slide tween sits on the "PosAnim" child, not on "mailBtn" itself.
        tweenPosMailBtn = UIToolkits.FindChild(mUIObject.transform, "PosAnim").gameObject.GetComponent<TweenPosition>();


        m_vipobj = GetChildComponent<Transform>("VIPBtn").gameObject;

        m_timeNumber = UIToolkits.FindChild( mUIObject.transform, "TimeNumber" ).gameObject;
        m_skillNum = UIToolkits.FindChild( mUIObject.transform, "skillNum" ).gameObject;
        m_skillNum.SetActive( false );
        m_skillTipTween = GetChildComponent<TweenAlpha>( "NewSkillTip" );

        cloudCoin = UIToolkits.FindChild( mUIObject.transform, "CloudCoin" ).gameObject;
        cloudCoin.SetActive( false );

        m_timeNumber.SetActive( false );
        m_timerText = GetChildComponent<UILabel>( "Time" );
        m_VIPLevel = GetChildComponent<UILabel>( "VIPLevel" );

        m_collectNumber = UIToolkits.FindChild( mUIObject.transform, "NumberToCollect" ).gameObject;
        m_collectText = GetChildComponent<UINumWithBg> ( "NumberToCollect" );
        // The badge starts at 0 until refreshAchiveNum runs in OnShow or OnUpdate.
        m_collectText.setNum( 0 );

        m_fullTextObj = GetChildComponent<UILabel> ( "FullText" );

        m_mailPanel = GetChildComponent<UIMailPanel>( "mail" );
        m_mailBtn = UIToolkits.FindChild( mUIObject.transform, "mailBtn" ).gameObject;
        m_TopRight = UIToolkits.FindChild(mUIObject.transform, "TopRight").gameObject;
        m_Sign = UIToolkits.FindChild(m_TopRight.transform, "Sign").gameObject;
        m_mailNum = GetChildComponent<UINumWithBg>( "mailnum" );

        m_heartTween = GetChildComponent<TweenScale> ( "heartAnchor" );
        particleContainer = UIToolkits.FindChild(mUIObject.transform, "Premiumlizi").gameObject;
        achieveCompleteTip = UIToolkits.FindChild(mUIObject.transform, "achieveCompleteTip").gameObject;
        m_tweenAlpha = GetChildComponent<TweenAlpha>("achieveCompleteTip");
        m_achieveDsc = GetChildComponent<UILabel>("Tips");

        // For archive
        m_achiveTipTween = GetChildComponent<TweenAlpha>( "ArchivementBoard" );
        m_achiveTipTween.gameObject.SetActive( false );
        // When the board's fade finishes, doHideTip deactivates it so it won't stay visible at
        // zero alpha.
        m_achiveTipTween.AddOnFinished( doHideTip );

        //For skill fte
        m_stUI = GetChildComponent<SkillToturialUI>( "toturial" );
        m_skillTipText = GetChildComponent<UILabel>( "skillTips" );

        m_flyStarHammer = GetChildComponent<FlyIcon>( "nomflyItem" );
        m_flyStarHammer.gameObject.SetActive( false );

        m_promoBtn = GetChildComponent<UIButton>( "TaskBtn" );
        // The promo button starts hidden; OnUpdate sets its visibility each frame from
        // isPromoActive.
        m_promoBtn.transform.parent.gameObject.SetActive(false);

        EventDelegate.Set( m_promoBtn.onClick,
        delegate()
        {
            onClickPromo();
        }
        );

        m_mailNum.gameObject.SetActive( false );

        m_bagEffect = UIToolkits.FindChild(mUIObject.transform,"UIhualan").gameObject;
        m_bagEffect.SetActive( false );

        m_giftBtn = GetChildComponent<UIButton>("GiftBtn");

        UIButton heartBtn = GetChildComponent<UIButton>( "HeartBtn" );
        m_flyHeartAnchor = UIToolkits.FindChild( mUIObject.transform, "hearfly" );
        m_uiPanel = mUIObject.GetComponent<UIPanel> ();

        m_socialBtn = GetChildComponent<UIButton>("SocialBtn");
        // The social group is visible only when the social manager is enabled and the current
        // platform allows social UI.
        m_socialBtn.transform.parent.gameObject.SetActive( SocialManager.Instance.IsEnable() && SocialManager.Instance.CurrentPlatform.IsSocialUIEnable() );

        m_jOYBtn = GetChildComponent<UIButton>("JOYBtn");
        m_jOYBtn.transform.parent.gameObject.SetActive( false );
        m_jiFenQiangBtn = GetChildComponent<UIButton>("FreeBtn");
        m_jiFenQiangBtn.gameObject.SetActive(false);

        // Under this one publisher, the user-center button is shown only if the publisher asks for
        // it, while the "FreeBtn" button is shown unconditionally.
        if( Publisher.IsEnable() && Publisher.Instance.GetPublisherName().Equals( "LeoPublisher" ) )
        {
            
            if (Publisher.Instance.IsShowUserCenter()) {
                m_jOYBtn.transform.parent.gameObject.SetActive(true);
            }

            m_jiFenQiangBtn.gameObject.SetActive(true);
        }

        heartUnlimted = GetChildComponent<Transform>("OneHour").gameObject;

        m_fillHeartFly = GetChildComponent<FlyIcon>( "flyHeart" );

        // Ignored while UI is blocked, when hearts are already at max, or when VIP gives unlimited
        // hearts. Otherwise it closes stage info if open, and opens the no-more-hearts window with
        // NeedOpenStageInfoAfterClose false so closing it won't reopen stage info.
        EventDelegate.Set( heartBtn.onClick,
            delegate()
            {
                if( MapController.Instance != null && MapController.Instance.BlockUI )
                {
                    return;
                }

                if( GlobalVars.HeartCount == GlobalVars.MaxHeartCount )
                    return;

                if( VIP.Singleton.IsHeartUnlimited() )
                {
                    return ;
                }

                HideStoreAndMailBtn();

                UINoMoreHearts noHeartsUI = UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>();
                UIStageInfo stageInfoUI = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
                if( stageInfoUI.Visible )
                    stageInfoUI.HideWindow();
                noHeartsUI.NeedOpenStageInfoAfterClose = false;
                noHeartsUI.ShowWindow();
            }
        );

        UIButton backpackBtn = GetChildComponent<UIButton>( "bagBtn" );
        EventDelegate.Set( backpackBtn.onClick,
            delegate()
            {
                onClickBag();
            }
        );

        m_coinNumber = GetChildComponent<UILabel>( "MoneyNumber" );

        UIButton mailBtn = GetChildComponent<UIButton>( "mailBtn" );
        EventDelegate.Set( mailBtn.onClick,
            delegate()
            {
                onClickMail();
            }
        );

        UIButton storeBtn = GetChildComponent<UIButton>( "StoreBtn" );
        // With a publisher enabled, the store handler is set only when the publisher reports
        // IsShowGamePayView; otherwise the button keeps whatever onClick it already had. Without a
        // publisher, the same handler is always set.
        if( Publisher.IsEnable() )
        {
            if( !Publisher.Instance.IsShowGamePayView() )
            {
            }
            else
            {
                EventDelegate.Set( storeBtn.onClick,
                    delegate()
                    {
                        if (MapController.Instance != null && MapController.Instance.BlockUI)
                        {
                            return;
                        }

                        HideStoreAndMailBtn();

                        UIStorePanel.Instance.m_isCloseWhenPurchase = false;
                        UIStageInfo stageInfoUI = UIWindowManager.Singleton.GetUIWindow<UIStageInfo> ();
                        UIStorePanel.Instance.show();

                        // Clears the global purchase and cancel callbacks so a callback left by an
                        // earlier flow doesn't fire during this store visit.
                        GlobalVars.OnCancelFunc = null;
                        GlobalVars.OnPurchaseFunc = null;

                        if( CapsConfig.EnableGA ) GA.API.Design.NewEvent( "OpenShop:CoinBtn" );
                    }
                );
            }
        }
        else
        {
            EventDelegate.Set( storeBtn.onClick,
                delegate()
                {
                    if (MapController.Instance != null && MapController.Instance.BlockUI)
                    {
                        return;
                    }

                    HideStoreAndMailBtn();

                    UIStorePanel.Instance.m_isCloseWhenPurchase = false;
                    UIStageInfo stageInfoUI = UIWindowManager.Singleton.GetUIWindow<UIStageInfo> ();
                    UIStorePanel.Instance.show();

                    GlobalVars.OnCancelFunc = null;
                    GlobalVars.OnPurchaseFunc = null;

                    if( CapsConfig.EnableGA ) GA.API.Design.NewEvent( "OpenShop:CoinBtn" );
                }
            );
        }

        // UI skill button
        m_skillBtn = GetChildComponent<UIButton> ( "MainSkillBtn" );
        // Copies the skill unlock level into a global so other code can read it without this
        // window.
        GlobalVars.SkillToturialUI_m_upgradeLevel = m_stUI.m_upgradeLevel;
        EventDelegate.Set( m_skillBtn.onClick,
                           delegate() 
            {
                // The skill panel opens once the unlock level is within reach. For example, with
                // m_upgradeLevel 10 and 9 stages available, 10 <= 9 fails and the locked tip fades
                // in instead.
                if ( m_stUI.m_upgradeLevel <= GlobalVars.AvailabeStageCount ) 
                {
                    UISkill.Instance.show( m_skillBtn.transform );
					m_skillTipNum = 0;
					PlayerPrefs.SetInt( "skillTipNum", 0 );
                    GlobalVars.OnCancelFunc = null;
                    GlobalVars.OnPurchaseFunc = null;

                }
                else //locked
                {
                    m_skillTipText.text = Localization.Get( "Locked_wand" );
                    m_skillTipTween.gameObject.SetActive( true );
                    // Resetting before PlayForward makes repeated taps restart the fade from full
                    // alpha instead of continuing a finished tween.
                    m_skillTipTween.ResetToBeginning();
                    m_skillTipTween.PlayForward();
                }
            }
        );

        UIButton archiBtn = GetChildComponent<UIButton>("ArchivementBtn");
        EventDelegate.Set( archiBtn.onClick, onClickAchive );

        UIButton vipBtn = GetChildComponent<UIButton>("VIPBtn");
        EventDelegate.Set(vipBtn.onClick, onClickVIP);

        //gift
        EventDelegate.Set( m_giftBtn.onClick,
            delegate()
            {
                onClickGift();

            }
        );

        // social btn
        EventDelegate.Set( m_socialBtn.onClick,
            delegate()
            {
                onClickSocial();

            }
        );

        EventDelegate.Set( m_jOYBtn.onClick,
            delegate()
            {
                Publisher.Instance.ShowUserCenter();
            }
        );

        EventDelegate.Set( m_jiFenQiangBtn.onClick,
            delegate()
            {
                Publisher.Instance.ShowJiFenQiang();
            }
        );

    }

    /// <summary>
    /// While true, RefreshHeart leaves the gold label unchanged; OnShow still writes the label
    /// directly.
    /// </summary>
    public bool m_blockRefreshNum = false;
    TweenAlpha m_achiveTipTween = null;

    void onClickGift(){
        UIGift.Instance.show ();
    }

    public void hideGift(){
        m_giftBtn.gameObject.SetActive (false);
    }

    public void onClickPromo(){

        UIPromo.Instance.show();

    }

    /// <summary>
    /// True only when the ZalsaRix SDK runs on channel "360" and server time lies inside the promo
    /// window; false on every other build.
    /// </summary>
    public bool isPromoActive(){
        if ( ZalsaRixSDK.IsEnable() )
        {
            if( ZalsaRixSDK.Singleton.GetChannelName() == "360" )
            {
                DateTime time = LoginManager.Instance.ServerTime;
                // A server time exactly equal to either bound counts as inactive.
                return time > m_promoStart && time < m_promoEnd;
            }
        }

        return false;
    }

    /// <summary>
    /// Slides away the mail, VIP, JOY and social buttons but, unlike HideStoreAndMailBtn, leaves
    /// the bag button and the main menu untouched.
    /// </summary>
    public void onClickVIP(){
        if( MapController.Instance != null && MapController.Instance.BlockUI )
        {
            return;
        }

        UIWindowManager.Singleton.GetUIWindow<UIVIP>().ShowWindow();
        tweenPosMailBtn.Play(true);
        tweenPosVIPBtn.Play(true);
        tweenPosJOYBtn.Play(true);
        tweenPosSocialBtn.Play(true);
    }

    public void onClickAchive() {
        if( MapController.Instance != null && MapController.Instance.BlockUI )
        {
            return;
        }

        // Opening achievements clears the badge effects and the pending-tip flag set by OnUpdate.
        particleContainer.SetActive(false);
        m_achiveTipTween.gameObject.SetActive(false);
        m_showAchiveNum = false;

        HideStoreAndMailBtn();

        UIStageInfo stageInfoUI = UIWindowManager.Singleton.GetUIWindow<UIStageInfo> ();
        if( stageInfoUI.Visible )
            stageInfoUI.HideWindow();

        if( CapsConfig.EnableGA ) GA.API.Design.NewEvent( "OpenUI:Archivement" );

        // If already logged in, the panel is shown at once. Otherwise login starts with
        // onShowArchivement as its callback, and the panel opens in a loading state until that
        // callback arrives.
        if( LoginManager.Instance.IsKiiLogin )
        {
            onShowArchivement( true );
        }
        else
        {
            LoginManager.Instance.loginKii( onShowArchivement );
            UIAchivePanel.Instance.setLoadingVisible( true );

            UIAchivePanel.Instance.show();
        }

    }

    void cancel() {
    }

    public void flyFillHeart( Transform tran ) {

    }

    //---------------------------------------------------------
    public void onShowArchivement( bool success )
    {
        if( success )
        {
            UIAchivePanel.Instance.setLoadingVisible( false );
            if( UIAchivePanel.Instance.IsShow )
            {
                UIAchivePanel.Instance.refresh();
            }
            else
            {
                UIAchivePanel.Instance.show();
            }
        }
        else
        {
            UIAchivePanel.Instance.syncFail();
        }
    }

    void onBagTweenOver() {

        m_uiPanel.depth = 0;

    }

    public void unlockNewItem() {
        m_bagEffect.SetActive( false );
    }

    GameObject m_bagEffect = null;
    //---------------------------------------------------------
    void onClickBag()
    {
        if( MapController.Instance != null && MapController.Instance.BlockUI )
        {
            return;
        }

        HideStoreAndMailBtn();

        m_bagEffect.SetActive( false );
        UIInventory.Instance.show();

    }

    UIMailPanel m_mailPanel = null;
    UIPanel m_uiPanel = null;
    /// <summary>
    /// Makes sure the friend-request fetch in OnUpdate starts only once per window instance after
    /// full login.
    /// </summary>
    bool m_hasGetMail = false;
    UINumWithBg m_mailNum = null;
    //---------------------------------------------------------
    void onClickMail()
    {
        if( MapController.Instance != null && MapController.Instance.BlockUI )
        {
            return;
        }

        HideStoreAndMailBtn();
        m_mailPanel.gameObject.SetActive( true );
        m_mailPanel.show();

    }

    public override void OnShow()
    {
        base.OnShow();

        refreshVIPLevel();
        m_coinNumber.text = DataManager.Instance.Gold.ToString();

        RefreshHeart();

        refreshSkillNumber();

        m_stUI.startTouturial();

        // When the publisher disables the pay view, the sign is hidden; nothing here shows it
        // again.
        if( Publisher.IsEnable() && ! Publisher.Instance.IsShowGamePayView() )
        {
            m_Sign.SetActive(false);
        }

        // Gift shows until a pack is bought ("buyPack" non-zero). It is forced hidden again below
        // when ZalsaRix is off.
        m_giftBtn.gameObject.SetActive(SaveDataInJson.Instance.GetInt("buyPack") == 0);

        if( LoginManager.Instance.IsKiiLogin )
            refreshAchiveNum();

        if( ZalsaRixSDK.IsEnable() )
        {
            m_vipobj.transform.parent.gameObject.SetActive( true );
        }
        else
        {
            m_vipobj.transform.parent.gameObject.SetActive( false );
            m_giftBtn.gameObject.SetActive( false );
        }

        // Resets every AutoLayoutYUI child after all the visibility toggles above have run.
        AutoLayoutYUI[] layouts = mUIObject.transform.GetComponentsInChildren<AutoLayoutYUI>();
        foreach(AutoLayoutYUI layout in layouts){
            layout.Reset();
        }

    }

    /// <summary>
    /// Returns early while the tutorial's checkFtue reports true. Skill alerts are added once per
    /// change in available stages: with a last count of 12 and a current count of 13,
    /// getSkillAlertNum is added and 13 is stored, so the next frame adds nothing. The red dot
    /// follows GlobalVars.isRedpoint only.
    /// </summary>
    public void refreshSkillNumber()
    {
        if ( m_stUI.checkFtue() ) return;
        if ( m_lastAvaliableStage != GlobalVars.AvailabeStageCount ) 
        {
            m_skillTipNum += SkillManager.Singleton.getSkillAlertNum();
            m_lastAvaliableStage = GlobalVars.AvailabeStageCount;
        }

        if ( GlobalVars.isRedpoint )
            m_skillNum.SetActive( true );
        else 
            m_skillNum.SetActive( false );
    }

    static AchiveData m_tipAchive = null;
    /// <summary>
    /// Static, so any code can queue an achievement tip; OnUpdate consumes it on the next frame. If
    /// called twice before then, only the latest tip is kept.
    /// </summary>
    public static void newAchive( AchiveData data )
    {
        m_tipAchive = data;
    }

    /// <summary>
    /// Calls ShowStoreAndMailBtn on the UIMapHeart instance registered with the window manager,
    /// which reverses the button slides and shows the main menu again.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();

        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }

    /// <summary>
    /// At VIP level 0 the label is disabled rather than showing "0".
    /// </summary>
    public void refreshVIPLevel()
    {
        if( VIP.Singleton.GetCurrentLevel() > 0 )
        {
            m_VIPLevel.enabled = true;
            m_VIPLevel.text = VIP.Singleton.GetCurrentLevel().ToString();
        }
        else
        {
            m_VIPLevel.enabled = false;
        }
    }
    
    /// <summary>
    /// Updates only in the Map flow; the null guard covers a call made before OnCreate assigned the
    /// badge.
    /// </summary>
    public void refreshAchiveNum()
    {
        if( GlobalVars.CurAppFlow == TAppFlow.Map )
        {
            int num = DataManager.Instance.getReadyAchiveCount();
            if( m_collectText == null ) return;
            m_collectText.setNum( num );
            if( m_showAchiveNum ) particleContainer.SetActive(false);
        }
    }

    GameObject heartUnlimted;

    private int finishAchiCount;

    /// <summary>
    /// Static flag, set when a new achievement tip arrives and cleared when the achievement panel
    /// opens.
    /// </summary>
    static bool m_showAchiveNum = false;
    static EventDelegate.Callback sc, se;
    public bool[] m_skillRedpoint = new bool[13];

    int showTime = 3;

    void doHideTip()
    {
        Debug.Log("hide tip");
        m_achiveTipTween.gameObject.SetActive(false);
    }

    /// <summary>
    /// VIP, skill and promo refreshes run before the local-time alert check. When that alert is
    /// pending, the scene switches to login and the rest of the frame's work is skipped.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        refreshVIPLevel();

        refreshSkillNumber();

        m_promoBtn.transform.parent.gameObject.SetActive( isPromoActive() );

        if( LoginManager.Instance.NeedShowLocalTimeAlert )
        {
            CapsAppLaugher.Instance.changeSceneToLogin();
            return;
        }


        // Consumes a queued achievement: shows the badge, updates the count, sets the localized
        // title, and replays the fade from its start. The field is then nulled so each tip is
        // shown once.
        if( m_tipAchive != null )
        {
            Debug.Log( "new archive  " );
            m_showAchiveNum = true;
            m_collectNumber.SetActive( true );
            particleContainer.SetActive(false);
            refreshAchiveNum();

            m_achieveDsc.text = Localization.Get( m_tipAchive.m_title );
            m_achiveTipTween.gameObject.SetActive( true );
            m_achiveTipTween.ResetToBeginning();
            m_achiveTipTween.Play( true );
            m_tipAchive = null;
        }

        // The mail button is visible only with full login. The first frame of full login starts
        // the friend-request fetch, with onGetFriendsRequest as its callback.
        m_mailBtn.SetActive( LoginManager.Instance.IsFullLogin );
        if( LoginManager.Instance.IsFullLogin && !m_hasGetMail )
        {
            m_hasGetMail = true;

            // Get friends request
            SocialManager.Instance.CurrentPlatform.getFriendsRequest( onGetFriendsRequest );
        }

        // The heart display is refreshed every frame except while the heart scale tween is
        // enabled, so the label isn't rewritten mid-animation.
        if( m_heartTween.enabled == false )
        {
            RefreshHeart();
        }
    }

    public void setMailNumber( int num )
    {
        m_mailNum.gameObject.SetActive( true );
        m_mailNum.setNum( num );
    }

    //---------------------------------------------------------
    public void onGetFriendsRequest()
    {
        // First Refresh Request
        LoginManager.Instance.refreshRequset();

        m_mailNum.gameObject.SetActive( true );
        // The badge sums three request lists; for example, 2 heart asks, 1 received heart and 0
        // key asks show 3.
        m_mailNum.setNum( LoginManager.Instance.AskHeartRequst.Count + LoginManager.Instance.ReceiveHeart.Count + LoginManager.Instance.AskKeyRequest.Count );
    }

    //---------------------------------------------------------
    private void RefreshHeart()
    {
        GlobalVars.RefreshHeart();

        if( !m_blockRefreshNum )
            m_coinNumber.text = DataManager.Instance.Gold.ToString();

        UILabel heartNumber = GetChildComponent<UILabel>( "HeartNum" );
        if( VIP.Singleton.IsHeartUnlimited() )
        {
            // Only the Minutes and Seconds components are printed, so a remaining span of 1:05:30
            // shows "05:30".
            TimeSpan unlimitTime = VIP.Singleton.GetHeartUnlimitedTime().Subtract(DateTime.Now);
            heartNumber.text = string.Empty;
            heartUnlimted.SetActive(true);
            m_timerText.text = string.Format("{0:D2}:{1:D2}", unlimitTime.Minutes, unlimitTime.Seconds);
            m_timeNumber.gameObject.SetActive(true);
            m_fullTextObj.gameObject.SetActive(false);
        }
        else
        {
            heartNumber.text = GlobalVars.HeartCount.ToString();
            heartUnlimted.SetActive(false);
            if(GlobalVars.HeartCount < GlobalVars.MaxHeartCount )
            {
                if(!m_timeNumber.activeSelf)
                {
                    m_timeNumber.SetActive( true );
                }
                m_fullTextObj.gameObject.SetActive(false);

                // Elapsed time is measured on server time from the last heart grant. A negative
                // value, or one above MaxHeartCount × 1800 seconds (9000 with 5 hearts), shows the
                // error text instead of a timer.
                TimeSpan elapsed = LoginManager.Instance.ServerTime.Subtract( GlobalVars.GetHeartTime );
                double totalSeconds = elapsed.TotalSeconds;
                if (totalSeconds > GlobalVars.MaxHeartCount * 1800 || totalSeconds < 0)
                {
                    m_timerText.text = Localization.Get("heart_time_error_short");
                }
                else
                {
                    // Remaining time is the interval minus the elapsed seconds; an interval of
                    // 1200 with 300 elapsed gives 900, shown as "15:00". Players with m_curLevel
                    // below 1 have that value scaled by a fixed factor first.
                    int remainSeconds = CapsConfig.Instance.GetHeartInterval - (int)elapsed.TotalSeconds;
                    if (GlobalVars.m_Player.m_curLevel < 1) remainSeconds = (int)(remainSeconds * 0.99333334f);
                    int minuteLeft = remainSeconds / 60;
                    int leftSecond = remainSeconds % 60;
                    m_timerText.text = string.Format("{0:D2}:{1:D2}", minuteLeft, leftSecond);
                }
            }
            else
            {
                if(m_timeNumber.activeSelf)
                {
                    m_timeNumber.SetActive( false );
                }
                m_fullTextObj.gameObject.SetActive(true);
            }
        }
    }

    //---------------------------------------------------------
    private void onClickSocial()
    {
        // Without full login, a manual login starts and OnLoginFinish handles its result;
        // otherwise the platform's social UI opens.
        if( !LoginManager.Instance.IsFullLogin )
        {
            LoginManager.Instance.manuLogin( string.Empty, OnLoginFinish, true );
        }
        else
        {
            SocialManager.Instance.CurrentPlatform.ShowSocialUI();
        }
    }

    //---------------------------------------------------------
    private void OnLoginFinish( bool is_successful )
    {
        // Failure is only logged. On success, the Game flow ends the game through a coroutine on
        // the application singleton, while the map flow refreshes the head icons.
        if ( !is_successful )
        {
            Debug.Log("login fail");
        }
        else
        {
            if( GlobalVars.CurAppFlow == TAppFlow.Game )
            {
                CapsApplication.Singleton.StartCoroutine( CapsAppLaugher.Instance.EndGame() );
            }
            else
            {
                MapController.Instance.RefreshHeadIcons();
            }
        }
    }
}
