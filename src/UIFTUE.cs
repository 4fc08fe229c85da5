using UnityEngine;

/// <summary>
/// In-level tutorial overlay. Quitting the level ends it.
/// </summary>
public class UIFTUE : UIWindow
{
    public void EndFTUE()
    {
        HideWindow();
    }
}
