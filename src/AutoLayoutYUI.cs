/*
 * Stacks the active items in a single column every frame, setting each one's local y, and
 * stretches the background sprite's height to fit. Items are placed downward from this object's
 * origin, not from a centered point.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoLayoutYUI : MonoBehaviour {

    public UISprite m_Backgroud;
    public GameObject[] m_Items;

    public float m_HeadSpace = 10.0f;
    public float m_BottomSpace = 10.0f;
    public float m_MiddleSpaceY = 10.0f;
    public float m_ItemHeight = 100.0f;

    private List<GameObject> m_ActiveObjects = new List<GameObject>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Reset();
    }

    public void Reset()
    {
        if (m_Items == null)
            return;

        m_ActiveObjects.Clear();
        foreach (GameObject obj in m_Items)
        {
            if (obj.activeSelf)
                m_ActiveObjects.Add(obj);
        }

        //计算背景的宽高
        float height = CalHeight();


        float offsetY = 0.0f;

        if (m_Backgroud != null)
        {
            // Only the height changes; the sprite keeps its current width.
            m_Backgroud.SetDimensions(m_Backgroud.width, (int)height);
        }

        // Running top edge of the next item, starting below the head space; with defaults the
        // first item's center lands at y = -60 and the second at -170.
        float offsetY1 = -m_HeadSpace;

        //设置图标的位置
        for (int i = 0; i < m_ActiveObjects.Count; i++)
        {
            float offsetY2 = offsetY1 - (m_ItemHeight / 2.0f);

            UI_Extensions.LocalPositionY(m_ActiveObjects[i], offsetY2 + offsetY);

            offsetY1 = offsetY1 - m_ItemHeight - m_MiddleSpaceY;
        }
                 
    }

    private float CalHeight()
    {
        int Rows = m_ActiveObjects.Count;
        // One row per active item: 3 items give 10 + 10 + 2*10 + 300 = 340.
        return m_HeadSpace + m_BottomSpace + (Rows - 1) * m_MiddleSpaceY + Rows * (m_ItemHeight);
    }
}
