using UnityEngine;

/// <summary>
/// Shown while an item that needs no target cell (GlobalVars.UsingItem) is being used in a level.
/// Cancel drops the item.
/// </summary>
public class UIPurchaseNoTarget : UIWindow
{
    public bool IsShow
    {
        get { return Visible; }
    }

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CancelBtn", () => {
            HideWindow();
            GlobalVars.UsingItem = PurchasedItem.None;
        });
    }
}
