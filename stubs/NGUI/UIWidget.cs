// Stand-in for NGUI (UI toolkit): a small working replacement of its widgets. Nothing is drawn;
// widgets keep their values.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    public int width = 100;
    public int height = 100;
    public int depth;
    public Color color = Color.white;
    public float aspectRatio = 1f;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    public float alpha
    {
        get { return color.a; }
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

    // A kept aspect ratio wins over the side it is not based on.
    public void SetDimensions(int w, int h)
    {
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
            h = Mathf.RoundToInt(w / aspectRatio);
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
            w = Mathf.RoundToInt(h * aspectRatio);
        width = w;
        height = h;
    }

    public virtual void MakePixelPerfect()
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
    public UIAtlas atlas;
    public string spriteName = "";
    public float fillAmount = 1f;

    // Takes the size the atlas gives the sprite.
    public override void MakePixelPerfect()
    {
        UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
        if (sd != null)
        {
            width = sd.width;
            height = sd.height;
        }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public Material spriteMaterial;

    public UISpriteData GetSprite(string name)
    {
        for (int i = 0; i < spriteList.Count; ++i)
        {
            if (spriteList[i].name == name)
                return spriteList[i];
        }
        return null;
    }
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
    public enum Style { None, Horizontal, Vertical, Both }

    public Style style = Style.None;
}
