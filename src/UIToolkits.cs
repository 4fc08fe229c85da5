/*
 * Finds a descendant or one of its components by name at any depth, and adds click callbacks to
 * NGUI buttons. UIWindow uses these helpers to find and wire the children of its view.
 */
using UnityEngine;

public static class UIToolkits
{
    /// <summary>
    /// Depth-first search by name through every descendant, inactive ones too; the root itself counts.
    /// </summary>
    public static Transform FindChild(Transform root, string name)
    {
        if (root.name == name)
        {
            return root;
        }
        for (int i = 0; i < root.childCount; ++i)
        {
            // The first match in depth-first order wins. If a name appears more than once, the one
            // under the earliest child in sibling order is returned, even if a shallower one sits
            // under a later child.
            Transform t = FindChild(root.GetChild(i), name);
            if (t != null)
            {
                return t;
            }
        }
        return null;
    }

    public static T FindComponent<T>(this Transform root, string name) where T : Component
    {
        Transform t = FindChild(root, name);
        if (t == null)
        {
            return null;
        }
        return t.GetComponent<T>();
    }

    public static void AddChildComponentMouseClick(GameObject go, EventDelegate.Callback callback)
    {
        // EventDelegate.Add appends, so wiring the same button twice runs the callback twice per
        // click.
        EventDelegate.Add(go.GetComponent<UIButton>().onClick, callback);
    }
}
