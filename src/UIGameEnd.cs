using UnityEngine;

/// <summary>
/// End-of-level window over a paused level: quit back to the map, or, when the player opened it
/// with the quit button (isGameEndToBuy false), go on playing. When the steps or time ran out
/// (isGameEndToBuy true) there is nothing to go on with.
/// </summary>
public class UIGameEnd : UIWindow
{
    public bool isGameEndToBuy = false;

    GameObject m_continueBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        m_continueBtn = GetChildComponent<Transform>("ContinueBtn").gameObject;
        AddChildComponentMouseClick("QuitBtn", () => {
            HideWindow();
            CapsApplication.Singleton.StartCoroutine(CapsAppLaugher.Instance.EndGame());
        });
        AddChildComponentMouseClick("ContinueBtn", () => {
            HideWindow();
            GameLogic.Singleton.ResumeGame();
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        m_continueBtn.SetActive(!isGameEndToBuy);
    }
}
