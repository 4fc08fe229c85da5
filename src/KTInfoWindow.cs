/*
 * Shows Unity log messages in a draggable on-screen window while the static visibility flag is
 * set. Update registers HandleLog as the log callback each frame when visible and unregisters it
 * otherwise. HandleLog filters messages and adds them to the shared static text, which OnGUI draws
 * through DoMyWindow. Toolbar buttons close the window, switch between full and half screen size,
 * toggle errors-only filtering and toggle stack traces.
 */
using UnityEngine;

public class KTInfoWindow : MonoBehaviour
{
    public Rect winRect;
    private bool mErrorFlag = false; // log error only
    private bool mMaxFlag = false;
    private bool mStackFlag = true;
    /// <summary>
    /// Size is static, so every instance shares it; it starts at full screen width but half screen
    /// height.
    /// </summary>
    private static float with = Screen.width;
    private static float height = Screen.height / 2;
    private static string s_info = "The info display here!";
    public Vector2 scrollPosition = Vector2.zero;
    public static bool m_isVisible = false;
    public static void SetVisible(bool visible)
    {
        m_isVisible = visible;
    }

    void Start()
    {
        this.winRect = new Rect(40, 40, with, height);
    }

    void Update()
    {
        if (!m_isVisible)
        {
            Application.RegisterLogCallback(null);
            return;
        }

        Application.RegisterLogCallback(new Application.LogCallback(this.HandleLog));
    }


    void OnGUI()
    {
        if (!m_isVisible)
        {
            return;
        }
        this.winRect = GUI.Window(0, this.winRect, DoMyWindow, "Info");
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // With errors-only on, only Error and Exception entries pass.
        if (mErrorFlag && type != LogType.Error && type != LogType.Exception)
        {
            return;
        }

        Info(logString);
        if (mStackFlag)
        {
            Info(stackTrace);
        }
    }

    void DoMyWindow(int windowID)
    {
        GUI.DragWindow(new Rect(0, 0 + 20, with, height));
        GUIStyle textArea = new GUIStyle(GUI.skin.textArea);
        textArea.fontSize = 20;

        GUI.TextArea(new Rect(0, 0 + 20 * 2, with, height), s_info, textArea);

        // Each i++ moves the next button 20 pixels further left from the right edge: X at with-20,
        // the size button at with-40, E at with-60, S at with-80.
        int i = 1;

        if (GUI.Button(new Rect(with - 20 * i++, 0, 20, 20), "X"))
        {
            m_isVisible = false;
        }
        if (GUI.Button(new Rect(with - 20 * i++, 0, 22, 20), "口"))
        {
            mMaxFlag = !mMaxFlag;
            if (mMaxFlag)
            {
                with = Screen.width;
                height = Screen.height;
                this.winRect = new Rect(40, 40, with, height);
            }
            else
            {
                with = Screen.width / 2;
                height = Screen.height / 2;
                this.winRect = new Rect(40, 40, with, height);
            }
        }
        if (GUI.Button(new Rect(with - 20 * i++, 0, 20, 20), "E"))
        {
            mErrorFlag = !mErrorFlag;
        }
        if (GUI.Button(new Rect(with - 20 * i++, 0, 20, 20), "S"))
        {
            mStackFlag = !mStackFlag;
        }
    }
    public static void Info(string info)
    {
        // New text goes in front, so the newest message shows at the top; nothing is ever trimmed.
        s_info = info + "\n" + s_info;
    }
}
