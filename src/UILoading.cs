using UnityEngine;

/// <summary>
/// The loading screen shown while scenes change. Made from its view on first use and kept across
/// level loads.
/// </summary>
public class UILoading : MonoBehaviour
{
    public static string m_loadingString = string.Empty;
    public static string m_loadingIconString = string.Empty;

    private static UILoading m_instance;

    public UILabel m_label;
    public UISprite m_icon;
    public GameObject m_bg;

    public static UILoading Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = Object.Instantiate(Resources.Load("UILoading")) as GameObject;
                go.name = "UILoading";
                DontDestroyOnLoad(go);
                m_instance = go.GetComponent<UILoading>();
                go.SetActive(false);
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Shows the screen with the loading text and icon set by the scene change; each part can be
    /// left out (the icon is left out when coming back from a game).
    /// </summary>
    public void show(bool showIcon, bool showText, bool showBg)
    {
        gameObject.SetActive(true);
        m_icon.gameObject.SetActive(showIcon);
        m_icon.spriteName = m_loadingIconString;
        m_label.gameObject.SetActive(showText);
        m_label.text = m_loadingString;
        m_bg.SetActive(showBg);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
}
