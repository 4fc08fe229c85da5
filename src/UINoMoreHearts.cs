using UnityEngine;

/// <summary>
/// Offers a heart refill when no heart is left. The refill is bought on the server through
/// UIBuyConnect; the server clears the discount after a refill.
/// </summary>
public class UINoMoreHearts : UIWindow
{
    public static bool m_isDiscount = false;

    /// <summary>
    /// Set by the opener: true when it was opened from the stage popup, which comes back on close.
    /// </summary>
    public bool NeedOpenStageInfoAfterClose = false;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", Close);
        AddChildComponentMouseClick("BuyBtn", () => {
            // A count of 0 asks the server to refill up to the heart cap.
            UIBuyConnect.Instance.show("heart", "heart", 0, onBuy, 0, m_isDiscount);
        });
        // Friends are asked for hearts in the ask panel, which comes back here when it closes.
        AddChildComponentMouseClick("AskBtn", () => {
            HideWindow();
            UIAskFriends.Instance.show(AskFrinedType.heart, ShowWindow);
        });
    }

    void onBuy(bool success)
    {
        if (success)
        {
            Close();
        }
    }

    public void Close()
    {
        HideWindow();
        if (NeedOpenStageInfoAfterClose)
        {
            UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
        }
    }
}
