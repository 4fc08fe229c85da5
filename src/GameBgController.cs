using UnityEngine;

/// <summary>
/// The level background on the UIGameBackground view: every m_stagesPerBg stages take the next
/// sprite of m_bgSprites, round again after the last.
/// </summary>
public class GameBgController : MonoBehaviour
{
    public static GameBgController Instance;

    public UISprite m_bg;
    public string[] m_bgSprites;
    public int m_stagesPerBg = 10;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    // stage is 1-based, e.g. with 10 stages a background stage 11 shows the second sprite.
    public void changeBg(int stage)
    {
        if (m_bg == null || m_bgSprites == null || m_bgSprites.Length == 0)
            return;
        m_bg.spriteName = m_bgSprites[(Mathf.Max(stage, 1) - 1) / m_stagesPerBg % m_bgSprites.Length];
    }
}
