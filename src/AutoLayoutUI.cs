/*
 * Lays out the active items of a panel in a two-column grid every frame, sizes the background
 * sprite to fit, and pins the close button to the top-right corner. Reset collects the active
 * items and computes the panel size from the spacing fields. It then places items in pairs, row by
 * row, starting from the top-left corner. An odd last item goes alone and centered in the row
 * below the pairs. All positions are local and centered on this object's origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoLayoutUI : MonoBehaviour {

    public UISprite m_Backgroud;
    public GameObject m_CloseBtn;
    public GameObject[] m_Items;

    public float m_HeadSpace = 10.0f;
    public float m_BottomSpace = 10.0f;
    public float m_LeftSpace = 10.0f;
    public float m_MiddleSpaceX = 10.0f;
    public float m_MiddleSpaceY = 10.0f;
    public float m_ItemWidth = 100.0f;
    public float m_ItemHeight = 100.0f;
    private List<GameObject> m_ActiveObjects = new List<GameObject>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Layout is recomputed every frame, so toggling an item's active state reflows the grid on
        // the next frame.
        Reset();
	}

    public void Reset()
    {
        if (m_Items == null)
            return;
       
        // Inactive items take no slot, so the grid closes up around them.
        m_ActiveObjects.Clear();
        foreach (GameObject obj in m_Items)
        {
            if (obj.activeSelf)
                m_ActiveObjects.Add(obj);
        }

        //计算背景的宽高
        float width = CalWidth();
        float height = CalHeight();

        // The layout is centered on the origin, so (offsetX, offsetY) is the top-left corner; with
        // defaults and 3 items, width 230 and height 230 give (-115, 115).
        float offsetX = -(width / 2);
        float offsetY = (height / 2);

        if (m_Backgroud != null)
        {
            m_Backgroud.SetDimensions((int)width, (int)height);
        }

        if(m_CloseBtn != null)
        {
            m_CloseBtn.transform.localPosition = new Vector3(width / 2.0f, height / 2.0f, 0.0f);
        }

        
        // Running top edge of the current row, measured downward from the top; each pair moves it
        // by one item height plus the vertical gap.
        float offsetferY = -m_HeadSpace;

        //设置图标的位置
        for (int i = 0; i < m_ActiveObjects.Count / 2; i++)
        {
            float offsetLeftX = m_LeftSpace + (m_ItemWidth / 2.0f);
            float offsetRightx = offsetLeftX + m_MiddleSpaceX + m_ItemWidth;
            float offsetY1 = offsetferY - (m_ItemHeight / 2.0f);

            // With defaults, left items sit at x = 60 - 115 = -55 and right items at x = 170 - 115
            // = 55; the first row's y is -60 + 115 = 55.
            m_ActiveObjects[(i * 2) + 0].transform.localPosition = new Vector3(offsetLeftX + offsetX, offsetY1 + offsetY, 0.0f);
            m_ActiveObjects[(i * 2) + 1].transform.localPosition = new Vector3(offsetRightx + offsetX, offsetY1 + offsetY, 0.0f);

            offsetferY = offsetferY - m_ItemHeight - m_MiddleSpaceY;
        }

        //如果总数是单数则显示一个按钮
        if (m_ActiveObjects.Count % 2 > 0)
        {
            // width / 2 plus offsetX is 0, so a lone last item is centered horizontally.
            float offsetLeftX = width / 2.0f;
            float offsetY1 = offsetferY - (m_ItemHeight / 2.0f);

            m_ActiveObjects[m_ActiveObjects.Count - 1].transform.localPosition = new Vector3(offsetLeftX + offsetX, offsetY1 + offsetY, 0.0f);
        }
    }

    private float CalWidth()
    {
        // Width is fixed at two columns whatever the item count: 10*2 + 100*2 + 10 = 230 with the
        // defaults.
        return (m_LeftSpace * 2.0f) + (m_ItemWidth * 2.0f) + m_MiddleSpaceX;
    }

    private float CalHeight()
    {
        // Rows rounds up, e.g. 5 items give 3 rows and a height of 10 + 10 + 2*10 + 3*100 = 340;
        // with no items the gap term goes negative and the height is 10.
        int Rows = m_ActiveObjects.Count / 2 + m_ActiveObjects.Count % 2;
        return m_HeadSpace + m_BottomSpace + (Rows - 1) * m_MiddleSpaceY + Rows * (m_ItemHeight);
    }
}
