/*
 * Drives the in-game bottom panel. OnCreate looks up its child widgets by name and wires four item
 * buttons. OnShow fills the m_items slot table for the current stage, decides which buttons are
 * visible and arms the idle timer. A button click goes through UserOrBuyItem: with stock above
 * zero it opens a targeted or untargeted use window; with none it starts a purchase, either
 * through a buy dialog or, with the SDK enabled, through a user update, an SMS payment and a
 * confirm dialog, and both routes end in onBuyItem. The fields m_buyItem and dt carry the pending
 * item across those callbacks. Fly animations, item tips and the skeleton girl animation share the
 * same slot order and idle timer.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using ZalsaRix.Config;

/// <summary>
/// The per-slot arrays (buttons, counts, cooldown sprites, buy fly icons) are all indexed 0..3 in
/// the same order as m_items, so index i always refers to the same button.
/// </summary>
public class UIGameBottom : UIWindow
{
    private TweenPosition m_showCoinTweener;
    private FlyIcon m_flyItem;
    private Transform m_flyBombTarget;
    private UISprite m_flyIcon;
    private UISprite[] m_buyItemIcons;
    private UISprite[] m_questTips; //任务tips
    private FlyIcon[] m_flyBuyItems;
    private Transform m_flyStepTarget;
    private Transform m_flyTimeTarget;
    private Transform m_headOffset;
    private UIItemTip m_itemTip;
    /// <summary>
    /// Only index 2 is ever made visible, by UpdateItemButtons and UpdateCoolDown; the others stay
    /// hidden after OnCreate.
    /// </summary>
    private UISprite[] m_coolDownSprite = new UISprite[4];
    public UIButton[] m_itemBtn = new UIButton[4];

    private UINumWithBg[] m_itemNums = new UINumWithBg[4];
    /// <summary>
    /// OnShow overwrites slots 0, 1 and 3, and sets slot 2 only when the stage has a time limit or
    /// chocolate; otherwise slot 2 keeps its previous value.
    /// </summary>
    private PurchasedItem[] m_items = new PurchasedItem[] { PurchasedItem.None, PurchasedItem.None, PurchasedItem.ItemInGame_TimeStoper, PurchasedItem.None };
    private GameBottomFTUE m_ftue;
    private UIButton m_debugBtn;
    private UISprite m_jellyAdditiveSprite;
    private UISprite m_jellyDoubleAdditiveSprite;
    private SyncPos[] m_titleAnchors;

    /// <summary>
    /// Seconds between idle-animation checks, added to Time.time to form haqiTime.
    /// </summary>
    private int girl_haqi_interval = 20;

    //购买短信物品ID之间关系
    private Dictionary<string, string> m_itemSMSGoodIdDic = new Dictionary<string, string>()
        {
            {"ItemInGame_Resort", "122"},
            {"ItemInGame_Hammer", "123"},
            {"ItemInGame_HammerBig", "124"},
            {"ItemInGame_TimeStoper", "125"},
            {"ItemInGame_ChocoStoper", "126"}
        };

    //购买短信物品中价格之间的关系
    private Dictionary<string, double> m_itemSMSPriceDic = new Dictionary<string, double>()
        {
            {"ItemInGame_Resort", 1d},
            {"ItemInGame_Hammer", 2d},
            {"ItemInGame_HammerBig", 6d},
            {"ItemInGame_TimeStoper", 2d},
            {"ItemInGame_ChocoStoper", 2d}
        };

    /// <summary>
    /// 使用/购买物品
    /// </summary>
    private PurchasedItem m_buyItem;
    /// <summary>
    /// Item data resolved by the last UserOrBuyItem call that got past its early checks. The SMS
    /// callbacks read its texture, id and name, so they always describe the most recently clicked
    /// item.
    /// </summary>
    private DataItem dt;
    /// <summary>
    /// startFly and onTweenOver read this to choose the fly target and the effect applied when the
    /// flight ends.
    /// </summary>
    public PurchasedItem m_usedItem;

    /// <summary>
    /// Every later method assumes these name lookups succeeded. The child names that end in a digit
    /// are 1-based, hence the i - 1 and i + 1 offsets in the loops.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        m_titleAnchors = new SyncPos[2];
        m_questTips = new UISprite[3];    // 任务初始化
        m_titleAnchors[0] = GetChildComponent<SyncPos>("anchor");
        m_titleAnchors[1] = GetChildComponent<SyncPos>("coinAnchor");
        AddChildComponentMouseClick("EditorBtn", OnEditStageClicked);
        m_ftue = GetChildComponent<GameBottomFTUE>("TopAnchor");
        m_headOffset = UIToolkits.FindChild(mUIObject.transform, "headoffset");
        m_flyStepTarget = UIToolkits.FindChild(mUIObject.transform, "flyStepTarget");
        m_flyTimeTarget = UIToolkits.FindChild(mUIObject.transform, "flyTimeTarget");
        m_itemTip = GetChildComponent<UIItemTip>("itemTip");
        m_flyIcon = GetChildComponent<UISprite>("flyIcon");
        m_flyItem = GetChildComponent<FlyIcon>("flyIcon");
        // The shared fly icon starts hidden, and onTweenOver hides it again after each flight.
        m_flyIcon.gameObject.SetActive(false);
        m_flyBombTarget = UIToolkits.FindChild(mUIObject.transform, "center");
        m_buyItemIcons = new UISprite[4];
        m_flyBuyItems = new FlyIcon[4];
        // The loop runs from 1 to 4 so the number matches the child names
        // flyBuyItem1..flyBuyItem4.
        for (int i = 1; i <= m_buyItemIcons.Length; ++i)
        {
            m_buyItemIcons[i - 1] = GetChildComponent<UISprite>("flyBuyItem" + i);
            m_flyBuyItems[i - 1] = GetChildComponent<FlyIcon>("flyBuyItem" + i);
        }
        for (int i = 1; i <= m_questTips.Length; ++i)
        {
            m_questTips[i - 1] = GetChildComponent<UISprite>("questTip" + i);  //获得本关卡的任务
        }
        // Each cooldown overlay starts hidden; UpdateItemButtons shows the slot 2 overlay while a
        // stopper effect is running.
        for (int i = 0; i < m_coolDownSprite.Length; ++i)
        {
            m_coolDownSprite[i] = GetChildComponent<UISprite>("CoolDown" + (i + 1).ToString());
            m_coolDownSprite[i].gameObject.SetActive(false);
            m_itemBtn[i] = GetChildComponent<UIButton>("UseItem" + (i + 1).ToString() + "Btn");
            m_itemNums[i] = GetChildComponent<UINumWithBg>("num" + (i + 1));
        }
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[0].gameObject, () =>
        {
            UserOrBuyItem(PurchasedItem.ItemInGame_Resort);
        });
        AddChildComponentMouseClick("QuitBtn", onClickQuit);
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[1].gameObject, () =>
        {
            UserOrBuyItem(PurchasedItem.ItemInGame_Hammer);
        });
        // Slot 2 picks its item from the stage at click time rather than from m_items. A
        // time-limited stage uses the time stopper unless one is already running. A stage without
        // a time limit but with chocolate uses the choco stopper unless one is active. In every
        // other case the click does nothing.
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[2].gameObject, () =>
        {
            if (GlobalVars.CurStageData.TimeLimit > 0 && !GameLogic.Singleton.IsUsingStopTimeItem)
            {
                UserOrBuyItem(PurchasedItem.ItemInGame_TimeStoper);
            }
            else if (GlobalVars.CurStageData.TimeLimit <= 0 && GlobalVars.CurStageData.ChocolateCount > 0 && !GameLogic.Singleton.IsStopingChocoGrowItem)
            {
                UserOrBuyItem(PurchasedItem.ItemInGame_ChocoStoper);
            }
        });
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[3].gameObject, () =>
        {
            UserOrBuyItem(PurchasedItem.ItemInGame_HammerBig);
        });
        // The coin tween stays disabled until ShowCoin plays it.
        m_showCoinTweener = GetChildComponent<TweenPosition>("coinAnchor");
        m_showCoinTweener.enabled = false;
        m_debugBtn = GetChildComponent<UIButton>("EditorBtn");
        m_jellyAdditiveSprite = GetChildComponent<UISprite>("JellyIconAdditive");
        m_jellyDoubleAdditiveSprite = GetChildComponent<UISprite>("DoubleIconAddtive");
        // currentAnim reads this, so any animation method called before OnCreate would fail.
        mGirlAnim = GetChildComponent<SkeletonAnimation>("girl");

        m_ZhangBtn = GetChildComponent<UIButton>("ZhangBtn");
        m_gameSkillTip = UIToolkits.FindChild(mUIObject.transform, "GameSkillTip").gameObject;
        m_gameSkillTipTween = GetChildComponent<TweenAlpha>("GameSkillTip");
        m_GameskillTips = GetChildComponent<UILabel>("GameskillTips");

        m_topRightAnchor = UIToolkits.FindChild(mUIObject.transform, "ZhangBoardAnchor").gameObject;
        m_zhangBoardTweenAlpha = GetChildComponent<TweenAlpha>("ZhangBoardAnchor");
        m_zhangBoardTweenScale = GetChildComponent<TweenScale>("ZhangBoardAnchor");

        // Fills the three skill-board slots that SetTopRigthAnchor writes into.
        for (int i = 0; i < 3; ++i)
        {
            m_zhangLabelsDesIcons[i] = GetChildComponent<UISprite>("icon" + (i + 1));
            m_zhangLabelsDes[i] = GetChildComponent<UILabel>("Txet" + (i + 1));
        }
        // EventDelegate.Set replaces any handlers already on the button with this one.
        EventDelegate.Set(m_ZhangBtn.onClick, OnZhangBtnClick);
    }

    /// <summary>
    /// Quitting is ignored while GameLogic locks it or the stage target window is visible.
    /// Otherwise the game is paused, an open tutorial or stage editor is closed, and the end window
    /// opens with isGameEndToBuy cleared.
    /// </summary>
    public void onClickQuit()
    {
        if (GameLogic.Singleton != null && GameLogic.Singleton.m_isLockQuit)
        {
            return;
        }
        UIStageTarget winTarget = UIWindowManager.Singleton.GetUIWindow<UIStageTarget>();
        if (winTarget.Visible)
        {
            return;
        }
        GameLogic.Singleton.PauseGame();
        if (UIWindowManager.Singleton.GetUIWindow<UIFTUE>() != null && UIWindowManager.Singleton.GetUIWindow<UIFTUE>().Visible)
        {
            UIWindowManager.Singleton.GetUIWindow<UIFTUE>().EndFTUE();
        }
        if (UIWindowManager.Singleton.GetUIWindow<UIStageEditor>() != null && UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().Visible)
        {
            UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().HideWindow();
        }
        UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().isGameEndToBuy = false;
        UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().ShowWindow();
    }

    /// <summary>
    /// Every slot whose item equals the unlock window's item plays a fly toward that window's icon.
    /// If no slot matches, nothing plays.
    /// </summary>
    public void startGetItemFly()
    {
        DataItem di = UIUnlockItem.Instance.Data;
        for (int i = 0; i < m_items.Length; ++i)
        {
            if (m_items[i] == di.m_purchaseEnum)
            {
                m_buyItemIcons[i].spriteName = di.m_texture;
                m_flyBuyItems[i].m_target = UIUnlockItem.Instance.m_icon.transform;
                m_flyBuyItems[i].startFly();
            }
        }
    }

    /// <summary>
    /// btn must be a slot index 0..3. The icon flies toward the buy window's icon.
    /// </summary>
    public void startBuyItemFly(int btn)
    {
        DataItem di = DataManager.Instance.getItemFromPurchase( m_items[btn]);
        m_buyItemIcons[btn].spriteName = di.m_texture;
        m_flyBuyItems[btn].m_target = UIBuyItem.Instance.m_icon.transform;
        m_flyBuyItems[btn].startFly();
    }
    /// <summary>
    /// 物品fly动画
    /// </summary>
    /// <param name="tran"></param>
    public void startFly(Transform tran, string itemTex)
    {
        m_flyIcon.spriteName = itemTex;
        m_flyItem.m_finishCallback = onTweenOver;
        m_flyIcon.transform.position = tran.position;
        foreach (var tw in m_flyItem.m_tweens)
        {
            if (tw is TweenPosition)
            {
                TweenPosition ps = (tw as TweenPosition);
                ps.from = m_flyIcon.transform.localPosition;
                // from is a field on the tween object, so its z can be zeroed in place.
                ps.from.z = 0;
            }
        }
        m_flyItem.m_target = m_flyStepTarget;

        if (m_usedItem == PurchasedItem.ItemAfterGame_AddCountDownNumber)
        {
            m_flyItem.m_target = m_flyBombTarget;
        }
        m_flyItem.startFly();
    }

    /// <summary>
    /// 使用道具首次引导
    /// </summary>
    /// <param name="id"></param>
    public void showUseItmeFtue(string id)
    {
        UnlockInGameFtue ftue = DataManager.Instance.m_toturialDB.getUnlockInGameFtue(id);
        if (ftue == null)
        {
            return;
        }
        DataItem item = DataManager.Instance.getItemById(id);
        Transform target = null;
        for (int i = 0; i < m_items.Length; ++i)
        {
            if (item.m_purchaseEnum == m_items[i])
            {
                target = m_itemBtn[i].transform;
                break;
            }
        }
        m_ftue.show(ftue, target);
    }
    /// <summary>
    /// 飞行动画完成播报
    /// </summary>
    private void onTweenOver()
    {
        m_flyIcon.gameObject.SetActive( false);
        if (m_usedItem == PurchasedItem.ItemAfterGame_PlusStep)
        {
            UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(GameLogic.Singleton.PlayingStageData.StepLimit);
            GameLogic.Singleton.RestoreCountDown();
        }
        else if (m_usedItem == PurchasedItem.ItemAfterGame_PlusTime)
        {
            GameLogic.Singleton.SetGameTime(15);
            GameLogic.Singleton.RestoreCountDown();
        }
        else if (m_usedItem == PurchasedItem.ItemAfterGame_AddCountDownNumber)
        {
            GameLogic.Singleton.RestoreCountDown();
            // This tests the stage definition's step limit, while the increment below changes the
            // playing copy.
            if (GlobalVars.CurStageData.StepLimit == 0)
            {
                GameLogic.Singleton.AddGameTime(15);
            }
            else
            {
                GameLogic.Singleton.PlayingStageData.StepLimit += 5;
                UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(GameLogic.Singleton.PlayingStageData.StepLimit);
            }
        }
        GameLogic.Singleton.SetGameFlow(TGameFlow.EGameState_Playing);
        GameLogic.Singleton.ResumeGame();
        GlobalVars.UsingItem = PurchasedItem.None;
        GameLogic.Singleton.m_isLockQuit = false;
    }
    /// <summary>
    /// Quest tips are pushed every frame, and the idle check runs once per frame as well.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        GameQuestHandler.Instance.setQuestTips(m_questTips);
        CheckGirlHaqiAnim();
    }

    public override void OnShow()
    {
        base.OnShow();
        m_zhangBoardTweenAlpha.enabled = false;
        m_zhangBoardTweenScale.enabled = false;
        GlobalVars.IsGamePlaying = true;
        UIGameHead head = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
        m_itemTip.clear();
        // Both title anchors follow the head window's title anchor.
        for (int i = 0; i < m_titleAnchors.Length; ++i)
        {
            m_titleAnchors[i].m_target = head.getTitleAnchor();
        }
        m_items[0] = PurchasedItem.ItemInGame_Resort;
        m_items[1] = PurchasedItem.ItemInGame_Hammer;
        if (GlobalVars.CurStageData.TimeLimit > 0)
        {
            m_items[2] = PurchasedItem.ItemInGame_TimeStoper;
        }
        else if(GlobalVars.CurStageData.ChocolateCount > 0)
        {
            m_items[2] = PurchasedItem.ItemInGame_ChocoStoper;
        }

        m_items[3] = PurchasedItem.ItemInGame_HammerBig;
        refreshNum();
        Camera cm = null;
        Camera uicm = null;
        foreach (Camera c in Camera.allCameras)
        {
            if (c.name == "Camera")
            {
                cm = c;
            }
            else if (c.name == "CameraUI")
            {
                uicm = c;
            }
        }
        UISprite item3Sprite = GetChildComponent<UISprite>("Item3Icon");
        // A button is shown only when its item is unlocked for the available stage count or
        // developer mode is on. Slot 2 also needs a time limit or chocolate, with the time limit
        // taking precedence, and takes its icon from whichever applies.
        for (int i = 0; i < 4; ++i)
        {
            DataItem item = DataManager.Instance.getItemFromPurchase(m_items[i]);
            if (DataManager.Instance.m_toturialDB.isUnlock(item.m_id, GlobalVars.AvailabeStageCount) || GlobalVars.DeveloperMode)
            {
                if (i == 2)
                {
                    if (GlobalVars.CurStageData.TimeLimit > 0)
                    {
                        DataItem timeStopItem = DataManager.Instance.getItemFromPurchase(PurchasedItem.ItemInGame_TimeStoper);
                        item3Sprite.spriteName = timeStopItem.m_texture;
                        m_itemBtn[2].gameObject.SetActive(true);
                    }
                    else if (GlobalVars.CurStageData.ChocolateCount > 0)
                    {
                        DataItem chocoStopItem = DataManager.Instance.getItemFromPurchase(PurchasedItem.ItemInGame_ChocoStoper);
                        item3Sprite.spriteName = chocoStopItem.m_texture;
                        m_itemBtn[2].gameObject.SetActive(true);
                    }
                    else
                    {
                        m_itemBtn[2].gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_itemBtn[i].gameObject.SetActive(true);
                }
            }
            else
            {
                m_itemBtn[i].gameObject.SetActive(false);
            }
        }
        // This runs after visibility is settled, because UpdateItemButtons only touches active
        // buttons.
        UpdateItemButtons();
        PlayerModel.mInstance.OnProcessChanged();
        if (GlobalVars.DeveloperMode)
        {
            m_debugBtn.gameObject.SetActive(true);
        }
        else
        {
            m_debugBtn.gameObject.SetActive(false);
        }
        // The first idle check falls girl_haqi_interval seconds after the window is shown.
        haqiTime = Time.time + (float)girl_haqi_interval;
        mGirlAnim.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves the local position down by the head offset's y and adds offset. It then converts the
    /// point to world space through the parent, to a viewport point with uic, and back to world
    /// space with c, with z flattened to 0. For example, local (10, 50) with a head offset y of 20
    /// and an offset of (0, 5) becomes (10, 35) before the camera steps.
    /// </summary>
    private Vector3 translatePos(Camera c, Camera uic , Transform t , Vector2 offset)
    {
        Vector3 pos = t.localPosition;
        pos.y -= m_headOffset.localPosition.y;
        pos.x += offset.x;
        pos.y += offset.y;
        pos = t.parent.TransformPoint(pos);
        pos = uic.WorldToViewportPoint(pos);
        pos = c.ViewportToWorldPoint(pos);
        pos.z = 0;
        return pos;
    }

    /// <summary>
    /// Only the slot 2 overlay is driven here; val is used directly as its fill amount.
    /// </summary>
    public void UpdateCoolDown(float val)
    {
        m_coolDownSprite[2].fillAmount = val;
    }

    /// <summary>
    /// Both jelly overlays always share the same alpha.
    /// </summary>
    public void SetIcePingPong( float alpha)
    {
        m_jellyAdditiveSprite.alpha = alpha;
        m_jellyDoubleAdditiveSprite.alpha = alpha;
    }

    /// <summary>
    /// Every slot whose item passes the check gets a tip, so one call can show several tips, each
    /// tagged with its slot index.
    /// </summary>
    public void checkItemTip()
    {
        for (int i = 0; i < m_items.Length; ++i)
        {
            string ftueId = checkItemTip(DataManager.Instance.getItemFromPurchase(m_items[i]));
            if (!string.IsNullOrEmpty(ftueId))
            {
                m_itemTip.show(ftueId, m_items[i], i);
            }
        }
    }

    /// <summary>
    /// Returns a tutorial id, or null for no tip. Hammers need a step-limited stage with at most 5
    /// steps left, plus a nearly cleared goal on jelly or chocolate stages. The time stopper needs
    /// a time-limited stage with 15 or fewer seconds left.
    /// </summary>
    private string checkItemTip(DataItem item)
    {
        if (item.m_purchaseEnum == PurchasedItem.ItemInGame_Hammer || item.m_purchaseEnum == PurchasedItem.ItemInGame_HammerBig)
        {
            if (GlobalVars.CurStageData.StepLimit <= 0)
            {
                return null;
            }
            if (GameLogic.Singleton.PlayingStageData.StepLimit > 5)
            {
                return null;
            }
            if (GameLogic.Singleton.PlayingStageData.Target == GameTarget.ClearJelly)
            {
                if (GameLogic.Singleton.PlayingStageData.GetJellyCount() > 5)
                {
                    return null;
                }
                if (GlobalVars.CurStageData.GetJellyCount() <= 0)
                {
                    return null;
                }
            }
            if (GameLogic.Singleton.PlayingStageData.Target == GameTarget.ClearChoco)
            {
                // Grids with flag value 11 count twice, so 2 + 1 + 2×2 = 7 exceeds 5 and gives no
                // tip.
                int a = GameLogic.Singleton.PlayingStageData.FindGridWith(GridFlag.Chocolate, 0).Count;
                int b = GameLogic.Singleton.PlayingStageData.FindGridWith(GridFlag.Chocolate, 10).Count;
                int c = GameLogic.Singleton.PlayingStageData.FindGridWith(GridFlag.Chocolate, 11).Count;
                if ((a + b + (c * 2)) > 5)
                {
                    return null;
                }
            }
            if (DataManager.Instance.getItemNumber(item.m_id) < 0)
            {
                return null;
            }
            return "HummerFTUE1"; 
        }
        else if (item.m_purchaseEnum == PurchasedItem.ItemInGame_TimeStoper)
        {
            if (GlobalVars.CurStageData.TimeLimit <= 0)
            {
                return null;
            }
            if (GameLogic.Singleton.PlayingStageData.TimeLimit <= 15)
            {
                return "TimeStopFTUE1";
            }
            return null;
        }
        return null;
    }
    /// <summary>
    /// Only active buttons are touched. Slot 2 is disabled with a full overlay while either stopper
    /// effect runs. Every other active slot has its overlay hidden and is re-enabled.
    /// </summary>
    public void UpdateItemButtons()
    {
        for (int i = 0; i < 4; ++i)
        {
            if (m_itemBtn[i].gameObject.activeSelf)
            {
                if (i == 2 && (GameLogic.Singleton.IsUsingStopTimeItem || GameLogic.Singleton.IsStopingChocoGrowItem))
                {
                    m_itemBtn[i].enabled = false;
                    m_coolDownSprite[i].gameObject.SetActive(true);
                    m_coolDownSprite[i].fillAmount = 1f;
                    continue;
                }
                m_coolDownSprite[i].gameObject.SetActive(false);
                m_itemBtn[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Showing starts the tween immediately, while hiding waits 1 second. Either way the coin
    /// counter is set to the current gold.
    /// </summary>
    public void ShowCoin(bool bShow)
    {
        if (bShow)
        {
            m_showCoinTweener.delay = 0;
        }
        else
        {
            m_showCoinTweener.delay = 1;
        }
        m_showCoinTweener.Play(bShow);
        NumberDrawer nd = GetChildComponent<NumberDrawer>("CoinCount");
        nd.SetNumber(DataManager.Instance.Gold, 0.1f);
    }


    /// <summary>
    /// m_buyItem is recorded before any check, so it changes even when the click is rejected.
    /// Clicks count only while the flow is Playing, moves are allowed and the untargeted use window
    /// is closed.
    /// </summary>
    public void UserOrBuyItem(PurchasedItem item)
    {
        m_buyItem = item;

        if (GameLogic.Singleton.GetGameFlow() != TGameFlow.EGameState_Playing || !GameLogic.Singleton.IsMoveAble())
        {
            return;
        }
        //先弹出不消耗步数的道具的界面
        if (UIWindowManager.Singleton.GetUIWindow<UIPurchaseNoTarget>().IsShow)
        {
            return;
        }

        // From here on, every purchase failure path resets UsingItem to None.
        GlobalVars.UsingItem = item;
        dt = DataManager.Instance.getItemFromPurchase(item);
        if (dt == null)
        {
            return;
        }
        // Stock of zero or less starts a purchase instead of a use, and each branch returns
        // without opening a use window.
        if (DataManager.Instance.getItemNumber(dt.m_id) <= 0)
        {  // 初始为0
            // With the SDK enabled and no network, the no-network dialog is shown. Otherwise the
            // user update runs and continues in OnInGameBuyItemBySMS.
            if (ZalsaRixSDK.IsEnable())
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    UIBuyConnect.Instance.showNoNet();
                    GlobalVars.UsingItem = PurchasedItem.None;
                    return;
                }
                else
                {
                    LoginManager.Instance.inGameBuyItemUpdateUser(OnInGameBuyItemBySMS, false);
                    return;
                }

            }
            else
            {
                UIBuyItem.Instance.show(dt, onBuyItem, true);
            }
            return;
        }
        // Hammer items open UIPurchaseTarget; every other item opens UIPurchaseNoTarget.
        if (item == PurchasedItem.ItemInGame_Hammer || item == PurchasedItem.ItemInGame_HammerBig)
        {
            UIWindow targetBuyWin = UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>();
            targetBuyWin.ShowWindow();
        }
        else
        {
            UIWindow noTargetBuyWin = UIWindowManager.Singleton.GetUIWindow<UIPurchaseNoTarget>();
            noTargetBuyWin.ShowWindow();
        }
    }

    /// <summary>
    /// A slot whose item lookup returns null keeps its old number.
    /// </summary>
    public void refreshNum()
    {
        for (int i = 0; i < m_items.Length; ++i)
        {
            DataItem item = DataManager.Instance.getItemFromPurchase(m_items[i]);
            if (item != null)
            {
                m_itemNums[i].setNum(DataManager.Instance.getItemNumber(item.m_id));
            }
        }
    }
    /// <summary>
    /// 各个道具按钮的购买之后的处理
    /// </summary>
    /// <param name="it"></param>
    private void onBuyItem(DataItem it)
    {
        if (it != null)
        {
            if (it.m_purchaseEnum == PurchasedItem.ItemInGame_HammerBig)
            {
                DataManager.Instance.addBanTip(8);
            }
            refreshNum();
            for (int i = 0; i < m_items.Length; ++i)
            {
                if (it.m_purchaseEnum == m_items[i])
                {
                    startBuyItemFly(i);
                    break;
                }
            }
        }
        else
        {
            GlobalVars.UsingItem = PurchasedItem.None;
        }
        GameLogic.Singleton.ResumeGame();
    }

    /// <summary>
    /// The stage editor window is created the first time only, then shown, and edit mode is
    /// switched on.
    /// </summary>
    private void OnEditStageClicked()
    {
        if (UIWindowManager.Singleton.GetUIWindow<UIStageEditor>() == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIStageEditor>(UIWindowManager.Anchor.Right,false , true);
        }
        UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().ShowWindow();
        GlobalVars.EditStageMode = true;
    }

    /// <summary>
    /// 短信购买
    /// </summary>
    private void OnInGameBuyItemBySMS()
    {
        ZalsaRixSDK.Singleton.Pay(m_itemSMSGoodIdDic[m_buyItem.ToString()], ZalsaRixSDK.PayType.SMS, onMessagePayResult);
    }

    /// <summary>
    /// On success, a confirm dialog for one unit of dt opens and reports back to
    /// onInGameBuyItemRefresh. On failure, UsingItem is cleared.
    /// </summary>
    private void onMessagePayResult(bool result)
    {
        if (result)
        {
            UIBuyConnect.Instance.show(dt.m_texture, dt.m_id, 1, onInGameBuyItemRefresh, 99999, false);
            
        }
        else
        {
            GlobalVars.UsingItem = PurchasedItem.None;
        }
    }

    /// <summary>
    /// On success, the player model records 1 for ids containing MoonScrap and -1 otherwise.
    /// onBuyItem then refreshes counts, plays the fly and resumes, and the save file is written.
    /// The logged price comes from m_itemSMSPriceDic, for example 6 for the big hammer.
    /// </summary>
    private void onInGameBuyItemRefresh(bool success)
    {
        if (success)
        {
            if (dt.m_id.Contains("MoonScrap"))
            {
                PlayerModel.mInstance.OnBuyItem(1);
            }
            else
            {
                PlayerModel.mInstance.OnBuyItem(-1);
            }
            onBuyItem(dt);
            GlobalVars.UsingItem = PurchasedItem.None;
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");

            TalkingDataGASDK.PurchaseLog("通过短信购买道具" + dt.m_name, 1, m_itemSMSPriceDic[m_buyItem.ToString()]);
            Debug.Log(string.Format("通过短信购买道具的名称:{0}, 购买道具的数量:{1}, 消耗的RMB数量:{2}元", dt.m_name, 1, m_itemSMSPriceDic[m_buyItem.ToString()]));
        }
        else
        {
            GlobalVars.UsingItem = PurchasedItem.None;
        }
    }

    #region skeleton
    SkeletonAnimation mGirlAnim;
    float haqiTime = 0;
    string idleAnim = "daiji";
    string celebrationAnim = "new-huanhu";
    string haqiAnim = "Haqi";

    /// <summary>
    /// The name of the clip currently playing on track 0; every animation method compares against
    /// it.
    /// </summary>
    string currentAnim { get { return mGirlAnim.state.GetCurrent(0).Animation.Name; } }

    /// <summary>
    /// Plays the celebration unless it is already playing, and pushes the next idle check a full
    /// interval away.
    /// </summary>
    public void OnGameSuccess()
    {
        if (currentAnim != celebrationAnim)
        {
            SetGirlAnimation(celebrationAnim);
            haqiTime = Time.time + (float)girl_haqi_interval;
        }
    }

    /// <summary>
    /// Once the deadline passes, the haqi clip plays only if the idle clip is current. The deadline
    /// always moves on by the interval, so a busy girl skips that turn.
    /// </summary>
    public void CheckGirlHaqiAnim()
    {
        if (haqiTime < Time.time)
        {
            if (currentAnim == idleAnim)
            {
                SetGirlAnimation(haqiAnim);
            }
            haqiTime = Time.time + (float)girl_haqi_interval;
        }
    }

    /// <summary>
    /// A combo of 3 or more triggers the celebration unless it is already playing.
    /// </summary>
    public void OnComboCountChange(int combo_count)
    {
        if (combo_count >= 3 && currentAnim != celebrationAnim)
        {
            SetGirlAnimation(celebrationAnim);
            haqiTime = Time.time + (float)girl_haqi_interval;
        }
    }

    /// <summary>
    /// Plays anim once on track 0 and queues the idle clip to loop after it, so every clip returns
    /// to idle. Requesting the clip already playing does nothing.
    /// </summary>
    void SetGirlAnimation(string anim)
    {
        if (currentAnim != anim)
        {
            mGirlAnim.Reset();
            mGirlAnim.state.SetAnimation(0, anim, false);
            mGirlAnim.state.AddAnimation(0, idleAnim, true, 0f);

        }

    }
    #endregion

    UIButton m_ZhangBtn;
    GameObject m_gameSkillTip;
    UILabel m_GameskillTips;
    TweenAlpha m_gameSkillTipTween;

    GameObject m_topRightAnchor;
    UISprite[] m_zhangLabelsDesIcons = new UISprite[3];
    UILabel[] m_zhangLabelsDes = new UILabel[3];
    string[] m_zhangLabelsLevels = new string[3];
    /// <summary>
    /// The player level each board slot needs; a level of 15 unlocks slots 0 and 1.
    /// </summary>
    int[] m_zhangBoardslotLevel = new int[] { 0, 10, 20 };
    TweenAlpha m_zhangBoardTweenAlpha;
    TweenScale m_zhangBoardTweenScale;

    /// <summary>
    /// If the skill unlock level is above the available stage count, only the locked text fades in.
    /// Otherwise the board is filled and fades and scales in, and the button is disabled. After 3
    /// seconds the tweens reverse, and 1 second later the board hides and the button is re-enabled.
    /// </summary>
    public void OnZhangBtnClick()
    {
        m_GameskillTips.text = Localization.Get("Locked_wand");
        m_topRightAnchor.SetActive(false);
        if (GlobalVars.SkillToturialUI_m_upgradeLevel > GlobalVars.AvailabeStageCount)
        {
            m_gameSkillTipTween.gameObject.SetActive(true);
            m_gameSkillTipTween.ResetToBeginning();
            m_gameSkillTipTween.PlayForward();
        }
        else
        {
            SetTopRigthAnchor();
            m_zhangBoardTweenAlpha.enabled = true;
            m_zhangBoardTweenAlpha.PlayForward();
            m_zhangBoardTweenAlpha.ResetToBeginning();
            m_zhangBoardTweenScale.enabled = true;
            m_zhangBoardTweenScale.PlayForward();
            m_zhangBoardTweenScale.ResetToBeginning();

            m_topRightAnchor.SetActive(true);
            m_ZhangBtn.isEnabled = false;
            Timer.AddDelayFunc(3f, () =>
            {
                m_zhangBoardTweenAlpha.PlayReverse();
                m_zhangBoardTweenScale.PlayReverse();
                Timer.AddDelayFunc(1f, () =>
                {
                    m_ZhangBtn.isEnabled = true;
                    m_topRightAnchor.SetActive(false);
                });
            });
        }
        // Setting the deadline to now lets the next OnUpdate run the idle check.
        haqiTime = Time.time;
    }

    /// <summary>
    /// GlobalVars.m_AvailableSlotNum is recounted from zero. Each slot whose level the player meets
    /// counts, and shows either the equipped skill's icon and localized name with its level or the
    /// empty-slot text. Higher slots show the lock sprite and rank text. For example, level 12
    /// gives 2 available slots.
    /// </summary>
    public void SetTopRigthAnchor()
    {
        GlobalVars.m_AvailableSlotNum = 0;
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            if (GlobalVars.m_Player.m_curLevel >= m_zhangBoardslotLevel[i])
            {
                GlobalVars.m_AvailableSlotNum++;
                if (GlobalVars.m_Player.m_SkillSlot[i] != UIWuxueSlot.EMPTY)
                {
                    SkillStatus skill = SkillManager.GetSkill(GlobalVars.m_Player.m_SkillSlot[i]);
                    DataSkill data = SkillManager.GetSkillConfig(skill.m_skName, skill.m_curLevel);

                    m_zhangLabelsDesIcons[i].spriteName = "Skill_" + skill.m_skName;
                    m_zhangLabelsDes[i].text = string.Format("{0}Lv.{1}", Localization.Get(data.m_Name), Localization.Get(skill.m_curLevel.ToString()));
                }
                else
                {
                    m_zhangLabelsDesIcons[i].spriteName = string.Empty;
                    m_zhangLabelsDes[i].text = Localization.Get("Zhangnopanoply");
                }
            }
            else
            {
                m_zhangLabelsDesIcons[i].spriteName = "SkillLock";
                m_zhangLabelsDes[i].text = Localization.Get("Zhangrank");
            }

        }
    }


}
