using UnityEngine;

/// <summary>
/// Base of every window. A plain class: UIWindowManager builds its view (mUIObject), calls OnCreate
/// once, and ticks OnUpdate every frame, shown or not.
/// </summary>
public class UIWindow
{
    public enum UIWindowState
    {
        Hided,
        Show
    }

    public delegate void WindowEffectFinished();

    public GameObject mUIObject;
    public UIWindowState uiWindowState = UIWindowState.Hided;

    public bool Visible
    {
        get { return uiWindowState == UIWindowState.Show; }
    }

    public virtual void OnCreate() { }
    public virtual void OnPreShow() { }
    public virtual void OnShow() { }
    public virtual void OnShowEffectPlayOver() { }
    public virtual void OnHide() { }
    public virtual void OnUpdate() { }

    public void ShowWindow()
    {
        OnPreShow();
        mUIObject.SetActive(true);
        uiWindowState = UIWindowState.Show;
        OnShow();
        // No show effect runs here, so it is over at once.
        OnShowEffectPlayOver();
    }

    public void HideWindow()
    {
        OnHide();
        mUIObject.SetActive(false);
        uiWindowState = UIWindowState.Hided;
    }

    /// <summary>
    /// The component T on the child with this name, searched at any depth; null if either is missing.
    /// </summary>
    public T GetChildComponent<T>(string name) where T : Component
    {
        return UIToolkits.FindComponent<T>(mUIObject.transform, name);
    }

    public void AddChildComponentMouseClick(string name, EventDelegate.Callback callback)
    {
        UIToolkits.AddChildComponentMouseClick(UIToolkits.FindChild(mUIObject.transform, name).gameObject, callback);
    }
}
