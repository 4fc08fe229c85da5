/*
 * Runs two overlays: a text tip that hides itself after m_duration seconds, and a loading
 * indicator that tracks a count of open loads. showLoad raises the count and shows the spinner.
 * hideLoad lowers the count, and at zero it shows a success or error sprite for m_loadResultTime
 * seconds, then tweens the indicator out.
 */
using UnityEngine;
using System.Collections;

public class UITip : MonoBehaviour
{
    private static UITip m_instance;
    public GameObject m_tipAnchor;
    public GameObject m_loadAnchor;
    public GameObject m_loadIcon;
    public UILabel m_tipText;
    public UISprite m_loadResult;
    public ShowSimpleUIEffect m_loadTween;

    public float m_duration = 3;
    public float m_loadResultTime = 2;
    int m_loadCount = 0;
    bool m_isSuccess = false;

    public static UITip Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        m_loadAnchor.SetActive(false);
        m_tipAnchor.SetActive(false);
        m_loadTween.CreateEffect();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    IEnumerator startToHide()
    {
        yield return new WaitForSeconds(m_duration);
        hide();
    }

    public void show(string text)
    {
        m_tipAnchor.SetActive(true);
        m_tipText.text = text;
        // Started and stopped by name so it can be cancelled by name. Restarting resets the
        // countdown when a new tip arrives.
        StopCoroutine("startToHide");
        StartCoroutine("startToHide");
    }

    public void hide()
    {
        StopCoroutine("startToHide");
        m_tipAnchor.SetActive(false);
    }

    public void showLoad()
    {
        m_loadCount++;
        m_loadAnchor.SetActive(true);
        m_loadResult.gameObject.SetActive(false);
        m_loadIcon.SetActive(true);
        m_loadTween.ShowEffect();

        // Cancels a pending result-and-hide sequence so a new load reuses the visible overlay.
        StopCoroutine("startHideLoad");
    }

    void OnDestroy()
    {
        m_instance = null;
        StopAllCoroutines();
    }

    public void clearCount()
    {
        m_loadCount = 0;
    }

    public void hideLoad(bool isSuccess = false)
    {
        // For example, two showLoad calls then one hideLoad leave the count at 1 and nothing
        // happens; the second brings it to 0 and starts the hide. Extra calls clamp back to 0 and
        // start it again.
        m_loadCount--;

        if (m_loadCount <= 0)
        {
            m_loadCount = 0;
            m_isSuccess = isSuccess;
            StartCoroutine("startHideLoad");
        }
    }

    public bool IsFinishLoad
    {
        // True from when the result sprite appears until the next showLoad hides it.
        get{ return m_loadResult.gameObject.activeSelf; }
    }

    IEnumerator startHideLoad()
    {
        m_loadResult.gameObject.SetActive(true);
        m_loadIcon.SetActive(false);
        m_loadResult.spriteName = m_isSuccess ? "Loadingsucceed" : "error";
        yield return new WaitForSeconds(m_loadResultTime);

        // The anchor is deactivated only in the tween's completion callback.
        m_loadTween.HideEffect(doHideLoad);
    }

    void doHideLoad()
    {
        m_loadAnchor.SetActive(false);
    }
}
