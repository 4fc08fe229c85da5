using UnityEngine;

/// <summary>
/// Shown while a hammer (GlobalVars.UsingItem) waits for its target cell in a level. Cancel drops
/// the item.
/// </summary>
public class UIPurchaseTarget : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CancelBtn", () => {
            HideWindow();
            GlobalVars.UsingItem = PurchasedItem.None;
        });
    }
}
