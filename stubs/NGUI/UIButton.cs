// Stand-in for NGUI (UI toolkit): a small working replacement of its controls and helpers.
// A click is NGUI's "OnClick" message; send it to the button (or call OnClick) to click.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    Callback m_callback;
    // A callback set in a view: a public method of a script, kept by name as the inspector keeps it.
    [SerializeField] MonoBehaviour m_target;
    [SerializeField] string m_methodName;

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_target = target;
        m_methodName = methodName;
    }

    public void Execute()
    {
        if (m_callback == null && m_target != null)
            m_callback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), m_target, m_methodName);
        if (m_callback != null)
            m_callback();
    }

    // Replaces the list's callbacks with this one.
    public static void Set(List<EventDelegate> list, Callback call)
    {
        if (list == null)
            return;
        list.Clear();
        list.Add(new EventDelegate(call));
    }

    // Adds a callback the list does not hold yet.
    public static void Add(List<EventDelegate> list, Callback call)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].m_callback == call)
                return;
        }
        list.Add(new EventDelegate(call));
    }

    // Runs a copy of the list, so a callback may change it.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        EventDelegate[] calls = list.ToArray();
        for (int i = 0; i < calls.Length; ++i)
            calls[i].Execute();
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] bool m_isEnabled = true;

    public bool isEnabled
    {
        get { return enabled && m_isEnabled; }
        set { m_isEnabled = value; }
    }

    // The sprite and color on this object show the button's state.
    public string normalSprite
    {
        set
        {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
                sprite.spriteName = value;
        }
    }

    public Color defaultColor
    {
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
                widget.color = value;
        }
    }

    public void OnClick()
    {
        if (isEnabled && gameObject.activeInHierarchy)
            EventDelegate.Execute(onClick);
    }
}

public class UIToggle : MonoBehaviour
{
}

// Passes input on to target (a scroll view's drag area); nothing sends input here.
public class UIForwardEvents : MonoBehaviour
{
    public GameObject target;
}

// Lays out its active children in one line of cells.
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int x = 0;
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            child.localPosition = new Vector3(cellWidth * x, 0f, child.localPosition.z);
            ++x;
        }
    }
}

// Moves its content by moving itself; the panel's clip offset moves back so the clip area stays put.
public class UIScrollView : MonoBehaviour
{
    bool m_saved;
    Vector3 m_startPos;
    Vector2 m_startOffset;

    void Save()
    {
        if (m_saved)
            return;
        m_saved = true;
        m_startPos = transform.localPosition;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
            m_startOffset = panel.clipOffset;
    }

    void Awake()
    {
        Save();
    }

    public void MoveRelative(Vector3 relative)
    {
        Save();
        transform.localPosition += relative;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
            panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
    }

    // Back to where it started.
    public void ResetPosition()
    {
        Save();
        transform.localPosition = m_startPos;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
            panel.clipOffset = m_startOffset;
    }
}

public static class NGUITools
{
    // A copy of prefab under parent, at the parent's origin.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }
}
