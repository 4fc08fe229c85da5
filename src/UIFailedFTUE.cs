/*
 * Failure window whose two child buttons, found by name, call the restart or need-help callbacks
 * set by the caller; an unset callback makes its button do nothing.
 */
using UnityEngine;

public class UIFailedFTUE : UIWindow
{
    public WindowEffectFinished RestartFunc;
    public WindowEffectFinished NeedHelpFunc;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("NeedHelpBtn", () =>
        {
            if (NeedHelpFunc != null)
                NeedHelpFunc();
        });
        AddChildComponentMouseClick("TryAgainBtn", () =>
        {
            if (RestartFunc != null)
                RestartFunc();
        });
    }
}
