/*
 * On-screen IMGUI panel, drawn only while the static m_isUse is true. It lists the child
 * MoveWithGravity components as buttons and lets the selected one's Width, Up, Down and bInvert be
 * edited live. refresh must run before the panel is first drawn, so that the next OnGUI collects
 * the children and selection starts at index 0.
 */
using System;
using UnityEngine;

public class BGCheat : MonoBehaviour {

    public static Boolean m_isUse = false;

    private MoveWithGravity[] m_mwg;
    private static int m_currentIndex = 0;
    private static bool m_refresh = false;

    /// <summary>
    /// Turns screen fractions into pixels. On a 1080-wide screen, x 0.2 and w 0.2 give x 216 and
    /// width 216.
    /// </summary>
    private Rect getRect(float x, float  y, float w, float h)
    {
        return new Rect()
        {
            x = Screen.width * x,
            y = Screen.height * y,
            width = Screen.width * w,
            height = Screen.height * h
        };
    }
    void Start() { }
	
	// Update is called once per frame
	void Update () {
	    
	}
    public static void refresh()
    {
        m_refresh = true;
        m_currentIndex = 0;
    }

    void OnGUI()
    {
        if (!m_isUse) return;

        // Until refresh has run, m_mwg stays unset, and the indexing below needs at least one
        // child component.
        if (m_refresh)
        {
            m_mwg = GetComponentsInChildren<MoveWithGravity>();
            m_refresh = false;
        }
        float y = 0f;

        if (GUI.Button(getRect(0f, y, 1f, 0.1f), "close"))
        {
            m_isUse = false;
        }
        y += 0.1f;
        GUI.Label(getRect(0f, y, 1f, 0.1f), m_mwg[m_currentIndex].gameObject.name);
        y += 0.1f;

        float x = 0f;

        for (int i = 0; i < m_mwg.Length; i++)
        {
            // Wraps to a new row once x reaches 1, which with 0.2-wide buttons gives rows of about
            // five.
            if (x >= 1)
            {
                x = 0f;
                y += 0.1f;
            }
            if (GUI.Button(getRect(x, y, 0.2f, 0.1f), m_mwg[i].gameObject.name))
            {
                m_currentIndex = i;
            }
            x += 0.2f;
        }

        y += 0.1f;
        double value;
        GUI.Label(getRect(0f,y,0.2f,0.1f),"width");
        // The field shows the current value every frame. Text that fails to parse leaves the
        // component's value unchanged.
        if (double.TryParse(GUI.TextField(getRect(0.2f, y, 0.2f, 0.1f), m_mwg[m_currentIndex].Width.ToString()), out value)) m_mwg[m_currentIndex].Width = (float)value;
        y += 0.1f;


        GUI.Label(getRect(0f, y, 0.2f, 0.1f), "up");
        if (double.TryParse(GUI.TextField(getRect(0.2f, y, 0.2f, 0.1f), m_mwg[m_currentIndex].Up.ToString()), out value)) m_mwg[m_currentIndex].Up = (float)value;
        y += 0.1f;

        GUI.Label(getRect(0f, y, 0.2f, 0.1f), "down");
        if (double.TryParse(GUI.TextField(getRect(0.2f, y, 0.2f, 0.1f), m_mwg[m_currentIndex].Down.ToString()), out value)) m_mwg[m_currentIndex].Down = (float)value;
        y += 0.1f;

        // The toggle returns the new state each frame, and it is written straight back.
        m_mwg[m_currentIndex].bInvert = GUI.Toggle(getRect(0f, y, 0.2f, 0.1f), m_mwg[m_currentIndex].bInvert,"invert");
        
    }
}
