/*
 * Shows unlock progress with a cooldown measured from the saved "lastSearchTime". show() computes
 * the remaining seconds and the progress fill, and Update counts down once per unscaled second.
 * onClickStart saves the current time, loads the unlock stage data and opens the stage info
 * windows.
 */
using UnityEngine;

public class UIUnlockSearch : MonoBehaviour
{
    public UISprite m_progress;
    public UISprite[] m_dots;
    public Color m_unlockColor;
    public Color m_lockColor;
    public UILabel m_timer;
    public GameObject m_timerObj;
    public UIButton m_startBtn;
    public ShowSimpleUIEffect m_tween;

    /// <summary>
    /// Read at m_num and m_num + 1, so m_num must stay between 0 and 2.
    /// </summary>
    float[] m_fills = {0, 0, 0.5f, 1};
    int m_num; // 1 2 3 
    /// <summary>
    /// 86400 seconds, one day.
    /// </summary>
    public int m_searchCd = 24 * 60 * 60;
    int m_countDownTime;
    float m_textTimer;

    void Awake()
    {
        m_tween.CreateEffect();
    }

    void Start()
    {
    }

    void Update()
    {
        if (m_countDownTime > 0)
        {
            // Unscaled time keeps the countdown running while the game's time scale is changed.
            m_textTimer -= Time.unscaledDeltaTime;
            if (m_textTimer <= 0)
            {
                // Adding 1 instead of resetting keeps the leftover fraction, so ticks do not
                // drift.
                m_textTimer += 1;
                m_countDownTime--;
                updateTime();

                if (m_countDownTime <= 0)
                {
                    m_startBtn.isEnabled = true;
                }
            }
        }
    }

    void updateTime()
    {
        int time = m_countDownTime;
        // For example, 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as "1:2:5"
        // without zero padding.
        int hour = time / (60 * 60);
        time -= hour * 60 * 60;
        int minute = time / 60;
        time -= minute * 60;
        int second = time;

        m_timer.text = hour + ":" + minute + ":" + second;

        // For example, with m_num 2 and half the cooldown left, the factor is 0.5, so the fill is
        // the midpoint of 0.5 and 1, which is 0.75.
        float factor = (float)m_countDownTime / (float)m_searchCd;
        factor = 1 - factor;
        factor = Mathf.Lerp(m_fills[m_num], m_fills[m_num + 1], factor);
        m_progress.fillAmount = factor;
    }

    public bool m_isShow = false;
    public void show(int num)
    {
        m_isShow = true;
        gameObject.SetActive(true);
        m_tween.ShowEffect();
        CapsApplication.Singleton.BlurGameArea(true);

        m_num = num;
        m_progress.fillAmount = m_fills[m_num];

        for (int i = 0; i < m_dots.Length; i++)
        {
            m_dots[i].color = i < m_num ? m_unlockColor : m_lockColor;
        }

        System.DateTime lastTime = System.DateTime.Now;
        if (SaveDataInJson.Instance.HasKeyInt("lastSearchTime"))
        {
            lastTime = System.DateTime.Parse(SaveDataInJson.Instance.GetString("lastSearchTime"));
            // Remaining seconds are the cooldown minus the time elapsed. If the cooldown has
            // already passed, this goes negative and is treated as finished.
            this.m_countDownTime = (int)(System.DateTime.Now - lastTime).TotalSeconds;
            this.m_countDownTime = m_searchCd - this.m_countDownTime;
        }
        else
        {
            this.m_countDownTime = 0;
        }

        m_timerObj.SetActive(m_countDownTime > 0);
        m_startBtn.isEnabled = m_countDownTime <= 0;
        updateTime();
        // The first tick lands one second after showing.
        m_textTimer = 1;
    }

    public void hide()
    {
        m_isShow = false;
        m_tween.HideEffect(onHide);
        CapsApplication.Singleton.BlurGameArea(false);
    }

    void onHide()
    {
        gameObject.SetActive(false);
    }

    public void onClickClose()
    {
        // Closing returns to the unlock stage panel.
        UIUnlockStage.Instance.show();
        hide();
    }

    public void onClickStart()
    {
        GlobalVars.m_unlockData.m_useage = UnlockUseage.item;
        GlobalVars.m_unlockData.m_unlockItemNum = m_num;
        SaveDataInJson.Instance.SetString("lastSearchTime", System.DateTime.Now.ToString());
        GlobalVars.CurStageData = StageData.CreateStageData();
        GlobalVars.CurStageData.LoadUnlockStageData(GlobalVars.CurStageNum, m_num+1);
        UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
        UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().mCurrentStage = GlobalVars.CurStageNum;
        UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().ShowWindow();
        hide();
    }
}
