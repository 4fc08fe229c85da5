using UnityEngine;

/// <summary>
/// Developer stage editor panel; the item bar's editor button opens it and sets edit mode.
/// </summary>
public class UIStageEditor : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", HideWindow);
    }

    public override void OnHide()
    {
        base.OnHide();
        GlobalVars.EditStageMode = false;
    }
}
