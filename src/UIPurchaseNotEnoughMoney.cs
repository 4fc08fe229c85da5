using UnityEngine;

/// <summary>
/// Not enough coins: OK opens the store, close cancels the purchase under way.
/// </summary>
public class UIPurchaseNotEnoughMoney : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", OnCloseBtn);
        AddChildComponentMouseClick("OKBtn", () => {
            HideWindow();
            UIStorePanel.Instance.show();
        });
    }

    public void OnCloseBtn()
    {
        HideWindow();
        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }
    }
}
