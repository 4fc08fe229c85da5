/*
 * Lets the user switch the social platform's login through buttons: log out, log in as account 1
 * to 4, or cancel. OnCreate wires the buttons once. Each login or logout button casts the current
 * platform to KTPlayPlatform, hides the window, then calls the close callback stored by SetFuns
 * and clears it. OnShow writes the login status into the message label, and IsShow follows
 * visibility through OnCreate, OnShow and OnHide.
 */
using UnityEngine;

/// <summary> ユーザ情報
/// </summary>
public class UIKTPlaySimulator : UIWindow
{
    /// <summary>
    /// Looked up by name in OnCreate, so SetString only works after OnCreate has run.
    /// </summary>
    private UILabel m_msgLabel;


    private GameObject m_hand;

    ///<summary> 初期化処理
    /// </summary>
    public UIKTPlaySimulator()
        : base()
    {

    }


   /// <summary>
   /// Set false in OnCreate and OnHide, and true in OnShow.
   /// </summary>
   public bool IsShow { set; get; }

    #region

    ///<summary> 終了メソット
    /// </summary>
    System.Action m_SuccsssFun = null;

    ///<summary> 失敗ソット
    /// </summary>
    System.Action m_FailFun = null;

    ///<summary> 閉じる時の通知
    /// </summary>
    System.Action m_CloseFun = null;

    ///<summary> 戻り値。
    /// 通知用
    ///</summary>
    public void SetFuns(
        System.Action closeFun)
    {

        // This replaces any earlier callback. A login or logout click clears it after firing it,
        // so it must be set again before the next show.
        m_CloseFun = closeFun;
    }


    #endregion

    ///<summary> WindowObject生成直後の呼び出し
    /// 一個のUIWindowオブジェクト作成時イベント。子ゲームオブジェクト作成など。
    /// UIWindowのライフサイクル中一回のみ呼ばれる
    /// UIWindowは使い捨てる
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        IsShow = false;
        m_msgLabel = GetChildComponent<UILabel>("MessageLabel");
        
        //-----------------------------------
        AddChildComponentMouseClick("LogoutBtn", ()=>
        {
            ((KTPlayPlatform)SocialManager.Instance.CurrentPlatform).EditorDebugLoginOut();
            // The window is hidden before the callback runs, so the callback sees it already
            // closed.
            HideWindow();
            if (null != m_CloseFun)
            {
                m_CloseFun();
            }
            // Clearing the field means the callback fires at most once for each SetFuns call.
            m_CloseFun = null;
        });
        
        //-----------------------------------
        AddChildComponentMouseClick("Login1Btn", () =>
        {
            ((KTPlayPlatform)SocialManager.Instance.CurrentPlatform).EditorDebugLoginAs(1);
            HideWindow();
            if (null != m_CloseFun)
            {
                m_CloseFun();
            }
            m_CloseFun = null;
        });

        //-----------------------------------
        AddChildComponentMouseClick("Login2Btn", () =>
        {
            ((KTPlayPlatform)SocialManager.Instance.CurrentPlatform).EditorDebugLoginAs(2);
            HideWindow();
            if (null != m_CloseFun)
            {
                m_CloseFun();
            }
            m_CloseFun = null;
        });

        //-----------------------------------
        AddChildComponentMouseClick("Login3Btn", () =>
        {
            ((KTPlayPlatform)SocialManager.Instance.CurrentPlatform).EditorDebugLoginAs(3);
            HideWindow();
            if (null != m_CloseFun)
            {
                m_CloseFun();
            }
            m_CloseFun = null;
        });

        //-----------------------------------
        AddChildComponentMouseClick("Login4Btn", () =>
        {
            ((KTPlayPlatform)SocialManager.Instance.CurrentPlatform).EditorDebugLoginAs(4);
            HideWindow();
            if (null != m_CloseFun)
            {
                m_CloseFun();
            }
            m_CloseFun = null;
        });

       //-----------------------------------
        AddChildComponentMouseClick("CancelBtn", () =>
        {
            // Cancel neither calls nor clears m_CloseFun, so a later login or logout click still
            // fires it.
            HideWindow();
        });

    }

    void SetString(string str)
    {
        m_msgLabel.text = str;
    }

    ///<summary> 表示処理。アニメーションなど
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();

        IsShow = true;
        // The status is read only when the window is shown and is not refreshed while it stays
        // open.
        if (SocialManager.Instance.CurrentPlatform.IsLogin)
        {
            SetString("status:Login as " + SocialManager.Instance.CurrentPlatform.UserName);
        }
        else
        {
            // When nobody is logged in, the last saved "user_name" is shown instead.
            SetString("status:Not login. \nolder user:" + SaveDataInJson.Instance.GetString("user_name"));
        }
    }

    ///<summary> 非表示処理。アニメーションなど
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();
        IsShow = false;
    }


}
