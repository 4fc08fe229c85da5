using UnityEngine;

/// <summary>
/// Stage popup on the map (GlobalVars.CurStageNum and CurStageData are set by the opener). Play
/// starts the level, or opens the no-hearts window when no heart is left.
/// </summary>
public class UIStageInfo : UIWindow
{
    UILabel m_stageLabel;

    public override void OnCreate()
    {
        base.OnCreate();
        m_stageLabel = GetChildComponent<UILabel>("StageLabel");
        AddChildComponentMouseClick("PlayBtn", OnPlayClicked);
        AddChildComponentMouseClick("CloseBtn", OnCloseClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        m_stageLabel.text = GlobalVars.CurStageNum.ToString();
    }

    // The friends' score board belongs with the stage info and closes with it.
    public override void OnHide()
    {
        base.OnHide();
        UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().HideWindow();
    }

    /// <summary>
    /// Pulls the map camera back and brings the main menu back, as the back key does.
    /// </summary>
    public void OnCloseClicked()
    {
        if (MapController.Instance != null)
        {
            MapController.Instance.Map.CameraMove(false);
        }
        HideWindow();
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
    }

    void OnPlayClicked()
    {
        HideWindow();
        if (GlobalVars.HeartCount <= 0 && !VIP.Singleton.IsHeartUnlimited())
        {
            UINoMoreHearts noHeartsUI = UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>();
            noHeartsUI.NeedOpenStageInfoAfterClose = true;
            noHeartsUI.ShowWindow();
            return;
        }
        GlobalVars.CurAppFlow = TAppFlow.Game;
        CapsApplication.Singleton.StartCoroutine(CapsAppLaugher.Instance.StartGame());
    }
}
