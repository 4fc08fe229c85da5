// Stand-in for NGUI (UI toolkit): a small working replacement of its widgets. Nothing is drawn;
// widgets keep their values.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum AspectRatioSource { Free, BasedOnWidth }

    public int width = 100;
    public int height = 100;
    public Color color = Color.white;
    public float aspectRatio = 1f;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    public float alpha
    {
        set { color.a = value; }
    }

    // The first panel on this object or above it.
    public UIPanel panel
    {
        get
        {
            Transform t = transform;
            while (t != null)
            {
                UIPanel p = t.GetComponent<UIPanel>();
                if (p != null)
                    return p;
                t = t.parent;
            }
            return null;
        }
    }

    // A ratio kept on the width sets the height.
    public void SetDimensions(int w, int h)
    {
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
            h = Mathf.RoundToInt(w / aspectRatio);
        width = w;
        height = h;
    }

    // The art is blank: no size to take from it.
    public void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 20;
    public Color effectColor = Color.black;

    // Size of the text as printed: lines wrap at the label width, a character is half the font size wide.
    public Vector2 printedSize
    {
        get
        {
            int perLine = Mathf.Max(1, width * 2 / Mathf.Max(1, fontSize));
            int rows = 0;
            int widest = 0;
            string[] lines = (text == null ? "" : text).Split('\n');
            for (int i = 0; i < lines.Length; ++i)
            {
                int n = lines[i].Length;
                rows += Mathf.Max(1, (n + perLine - 1) / perLine);
                widest = Mathf.Max(widest, Mathf.Min(n, perLine));
            }
            return new Vector2(widest * fontSize / 2, rows * fontSize);
        }
    }
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UISpriteData
{
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public Material spriteMaterial;
}

public class UIDrawCall
{
    public int finalRenderQueue;
}

public class UIPanel : MonoBehaviour
{
    public int depth;
    public Vector2 clipOffset;

    // Nothing is drawn, so no widget has a draw call.
    public UIDrawCall FindDrawCall(UIWidget w)
    {
        return null;
    }
}

public class UIStretch : MonoBehaviour
{
    public enum Style { None, Horizontal }

    public Style style = Style.None;
}
