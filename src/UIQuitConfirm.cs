using UnityEngine;

/// <summary>
/// Asks before leaving the game from the map (back key with nothing else open).
/// </summary>
public class UIQuitConfirm : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", Application.Quit);
        AddChildComponentMouseClick("CancelBtn", HideWindow);
    }
}
