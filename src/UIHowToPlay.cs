using UnityEngine;

/// <summary>
/// Rules page; closed by its button or the back key.
/// </summary>
public class UIHowToPlay : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", OnClose);
    }

    public void OnClose()
    {
        HideWindow();
    }
}
