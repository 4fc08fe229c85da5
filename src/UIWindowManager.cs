using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds windows from their views (Resources "UI/&lt;name&gt;") under an anchor, keeps them by name and
/// ticks their OnUpdate every frame. It lives on a scene object made on first use, so a non-additive
/// level load destroys it with all its windows, and the next use starts an empty one.
/// </summary>
public class UIWindowManager : MonoBehaviour
{
    public enum Anchor
    {
        Center,
        Bottom,
        Top,
        TopLeft,
        BottomLeft,
        Right
    }

    static UIWindowManager m_singleton;

    Dictionary<string, UIWindow> m_windows = new Dictionary<string, UIWindow>();
    List<UIWindow> m_updateList = new List<UIWindow>();

    public static UIWindowManager Singleton
    {
        get
        {
            if (m_singleton == null)
            {
                m_singleton = new GameObject("UIWindowManager").AddComponent<UIWindowManager>();
            }
            return m_singleton;
        }
    }

    /// <summary>
    /// Each anchor is a child of the manager's object named after it, made when first used.
    /// </summary>
    Transform GetAnchor(Anchor anchor)
    {
        Transform t = transform.Find(anchor.ToString());
        if (t == null)
        {
            t = new GameObject(anchor.ToString()).transform;
            t.parent = transform;
        }
        return t;
    }

    void OnDestroy()
    {
        if (m_singleton == this)
        {
            m_singleton = null;
        }
    }

    void Update()
    {
        // A window may create another one from OnUpdate; it joins the list and runs this frame.
        for (int i = 0; i < m_updateList.Count; ++i)
        {
            try
            {
                m_updateList[i].OnUpdate();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public T CreateWindow<T>(bool layer, bool hide) where T : UIWindow, new()
    {
        return CreateWindow<T>(typeof(T).Name, Anchor.Center, layer, hide);
    }

    public T CreateWindow<T>(Anchor anchor, bool layer, bool hide) where T : UIWindow, new()
    {
        return CreateWindow<T>(typeof(T).Name, anchor, layer, hide);
    }

    /// <summary>
    /// layer is true only for the game background and the flower power effect; there is no draw
    /// order here, so it changes nothing. hide leaves the window hidden, else it is shown at once.
    /// A window made again under the same name replaces the old one, whose object is destroyed.
    /// </summary>
    public T CreateWindow<T>(string name, Anchor anchor, bool layer, bool hide) where T : UIWindow, new()
    {
        GameObject view = Resources.Load("UI/" + name) as GameObject;
        if (view == null)
        {
            Debug.LogError("UIWindowManager: no view UI/" + name);
            return null;
        }
        GameObject go = Object.Instantiate(view) as GameObject;
        go.name = name;
        go.transform.parent = GetAnchor(anchor);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        UIWindow old;
        if (m_windows.TryGetValue(name, out old))
        {
            m_updateList.Remove(old);
            Destroy(old.mUIObject);
        }
        T win = new T();
        win.mUIObject = go;
        m_windows[name] = win;
        m_updateList.Add(win);

        win.OnCreate();
        if (hide)
        {
            go.SetActive(false);
            win.uiWindowState = UIWindow.UIWindowState.Hided;
        }
        else
        {
            win.ShowWindow();
        }
        return win;
    }

    public T GetUIWindow<T>() where T : UIWindow
    {
        return GetUIWindow(typeof(T).Name) as T;
    }

    public UIWindow GetUIWindow(string name)
    {
        UIWindow win;
        m_windows.TryGetValue(name, out win);
        return win;
    }
}
