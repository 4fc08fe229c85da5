/*
 * Builds and runs a store popup with two pages of purchasable item cells and a restore-purchase
 * dialog. Awake registers the singleton, prepares the tween and disables the input collider. Start
 * builds every cell and hides the panel. show() activates the panel, picks the starting page,
 * refreshes prices, toggles the skill and extra-button areas and enables blur. hide() reverses
 * these steps, resumes the game and fires any pending cancel callback. onTweenOver deactivates the
 * anchor once the hide tween ends, unless the panel was shown again meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStorePanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after the panel
    /// is destroyed.
    /// </summary>
    private static UIStorePanel m_instance;

    public GameObject m_anchor;
    public ShowSimpleUIEffect m_tween;
    public GameObject m_prefab;
    public UIGrid m_grid;
    /// <summary>
    /// One cell per store item for page 0; m_smsCells holds page-1 copies of only the first three
    /// items.
    /// </summary>
    List<UIStoreCell> m_cells = new List<UIStoreCell>();
    public string m_topId;
    public Transform m_topAnchor;
    public BoxCollider m_collider;
    public Transform m_restorePayBtn;
    public UIButton[] m_toggleBtns;  //商店上面两个按钮
    /// <summary>
    /// Indexed with the same index as m_toggleBtns in refreshPage, so it must have at least as many
    /// entries.
    /// </summary>
    public GameObject[] m_listAnchors;
    public GameObject[] m_pageBtns;  //为了避免检查的时候出现弹性条款的UI
    public GameObject m_skillAnchor;
    public UITweener[] m_skillTweens;
    public UILabel m_goldNum;
    public Color m_toggleColor;
    public UIGrid m_smsGrid;
    List<UIStoreCell> m_smsCells = new List<UIStoreCell>();

    public UIButton m_JoyGemBtn;

    /// <summary>
    /// hide() resets this to true; nothing else in this class writes it.
    /// </summary>
    public bool m_isCloseWhenPurchase = true;

    public static UIStorePanel Instance
    {
        get { return m_instance; }
    }

    private bool m_show;
    public bool IsShow
    {
        get { return m_show; }
    }

    private void Awake()
    {
        m_show = false;
        m_instance = this;
        // Blocks input only while visible; show() enables it and hide() disables it again.
        m_collider.enabled = false;
        m_tween.CreateEffect();
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    void Start()
    {
        // Replaces the inspector value with the child named "okBtn", which is used without a null
        // check.
        m_restorePayBtn = UIToolkits.FindChild(transform, "okBtn");
        if (!PayVerification.IsEnable())
        {
            m_restorePayBtn.gameObject.SetActive(false);
        }
        createList();
        m_anchor.SetActive(false);
    }

    /// <summary>
    /// For example, with m_currentPage 1, button 1 gets "Achievement_BG_Completed" and white,
    /// button 0 gets "Item_Large_Disable" and m_toggleColor, and only list anchor 1 stays active.
    /// </summary>
    public void refreshPage()
    {
        for (int i = 0; i < m_toggleBtns.Length; ++i)
        {
            string iconName = i == m_currentPage ? "Achievement_BG_Completed" : "Item_Large_Disable";
            Color color = i == m_currentPage ? Color.white : m_toggleColor;
            m_toggleBtns[i].normalSprite = iconName;
            m_toggleBtns[i].defaultColor = color;
            m_listAnchors[i].SetActive(i == m_currentPage);
        }
    }

    void Update()
    {
    }

    public void onClickSms()
    {
        m_currentPage = 1;
        refreshPage();
    }

    public void onClickPage()
    {
        m_currentPage = 0;
        refreshPage();
    }

    void createList()
    {
        // Cells are built once from Start; items at index 0 to 2 also get a second cell, set up
        // with true, in the sms grid.
        for (int i = 0; i < DataManager.Instance.m_storeItems.Length; ++i)
        {
            DataItem info = DataManager.Instance.getStoreItem(i);
            GameObject obj = NGUITools.AddChild(m_grid.gameObject, m_prefab);
            UIStoreCell cell = obj.GetComponent<UIStoreCell>();
            cell.setup(info, false);
            m_cells.Add(cell);

            if (i < 3)
            {
                obj = NGUITools.AddChild(m_smsGrid.gameObject,m_prefab);
                cell = obj.GetComponent<UIStoreCell>();
                cell.setup(info,true);
                m_smsCells.Add(cell);
            }
        }
        // Flags both grids to lay out the newly added children.
        m_smsGrid.repositionNow = true;
        m_grid.repositionNow = true;
    }

    /// <summary>
    /// 0 selects the main list and 1 the sms list; onClickPage, onClickSms and show() set it.
    /// </summary>
    int m_currentPage = 0;

    public void show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        m_show = true;
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        m_collider.enabled = true;
        CapsApplication.Singleton.BlurGameArea(true);
        refreshPrice();

        // Starts on page 0. If the SDK is enabled and the function is closed, page 1 is forced.
        // When the SDK is disabled, inPageFunc stays false, so the page buttons are hidden but the
        // page stays 0.
        m_currentPage = 0;
        bool inPageFunc = false;

        if (ZalsaRixSDK.IsEnable())
        {
            inPageFunc = ZalsaRixSDK.Singleton.IsFunctionOpen("function_store_other_pay_way");
            //不能使用另一种购买方式
            if (!inPageFunc) m_currentPage = 1;
        }

        foreach (var one in m_pageBtns)
        {
            one.SetActive(inPageFunc);
        }

        refreshPage();
        PlayerModel.mInstance.AddWantToPurchaseCount();

        // Creates the UISupplement window only if it does not exist yet, so onClickOKBtn can find
        // it.
        SetRestorePay();

        // Each skill tween is restarted from its beginning, and the gold value is shown beside it.
        if(UISkill.Instance != null && UISkill.Instance.IsShow)
        {
            m_skillAnchor.SetActive(true);
            for(int i=0;i<m_skillTweens.Length;i++)
            {
                m_skillTweens[i].PlayForward();
                m_skillTweens[i].ResetToBeginning();
                m_skillTweens[i].Play();
            }
            m_goldNum.text =  SaveDataInJson.Instance.getAntiCheatValue("gold",0).ToString();
        }else
        {
            m_skillAnchor.SetActive(false);
        }

        // 积分墙
        m_JoyGemBtn.gameObject.SetActive(false);
        // The button stays hidden except for this publisher; EventDelegate.Set replaces the click
        // delegates, so repeated show() calls do not stack handlers.
        if (Publisher.IsEnable() && Publisher.Instance.GetPublisherName().Equals("LeoPublisher"))
        {
            m_JoyGemBtn.gameObject.SetActive(true);
            EventDelegate.Set(m_JoyGemBtn.onClick,(() => {
                Publisher.Instance.ShowJiFenQiang();
            } ));
            
        }
    }

    public void refreshPrice()
    {
        foreach (var one in m_cells)
        {
            one.refreshPrice();
        }

        foreach (var one in m_smsCells)
        {
            one.refreshPrice();
        }
    }

    public void hide()
    {
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
        m_show = false;
        // The anchor is deactivated later in onTweenOver, after the hide tween finishes.
        m_tween.HideEffect(onTweenOver);    
        m_collider.enabled = false;
        m_isCloseWhenPurchase = true;
        CapsApplication.Singleton.BlurGameArea(false);
        if (GlobalVars.CurAppFlow == TAppFlow.Game)
        {
            GameLogic.Singleton.ResumeGame();
        }
        // Invoked once, then cleared, so a later hide() does not run it again.
        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }


        for (int i = 0; i < m_skillTweens.Length; i++)
        {
            m_skillTweens[i].PlayReverse();
        }
    }

    public void onTweenOver()
    {
        // If show() ran during the hide tween, m_show is true again and the anchor stays active.
        if (!m_show)
        {
            m_anchor.SetActive(false);
        }
    }

    public void onClose() { 
        // Runs the callback before hide(); because it is cleared here, hide() finds null and the
        // callback runs only once.
        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }

        hide();
    }


    public void onClickOKBtn()
    {
        UIWindow pWindow = UIWindowManager.Singleton.GetUIWindow("UISupplement");
        pWindow.ShowWindow();
    }

    public void SetRestorePay()
    {
        UIWindow pWindow = UIWindowManager.Singleton.GetUIWindow("UISupplement");
        if (pWindow == null)
        {
            pWindow = UIWindowManager.Singleton.CreateWindow<UIWindow>("UISupplement", UIWindowManager.Anchor.Center, false, true);

            // Both buttons hide the window; okBtn first asks PayVerification to restore orders.
            pWindow.AddChildComponentMouseClick("okBtn",(() => {
                PayVerification.Singleton.RestoreOrder();
                pWindow.HideWindow();
            } ));
            
            pWindow.AddChildComponentMouseClick("CloseBtn",(() => {
                pWindow.HideWindow();
            } ));
        }
    }
      
      
}
