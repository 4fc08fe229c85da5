/*
 * Extension helpers that set a label's text or change one local coordinate while keeping the other
 * two.
 */
using UnityEngine;

public static class UI_Extensions
{
    public static void Text(this UILabel label, string text)
    {
        label.text = text;
    }

    public static void LocalPositionY(this GameObject go, float y)
    {
        // Vector3 is a struct, so the position is copied, changed and assigned back. Changing
        // transform.localPosition.y directly does not compile.
        Vector3 pos = go.transform.localPosition;
        pos.y = y;
        go.transform.localPosition = pos;
    }

    public static void LocalPositionZ(this Transform t, float z)
    {
        Vector3 pos = t.localPosition;
        pos.z = z;
        t.localPosition = pos;
    }
}
