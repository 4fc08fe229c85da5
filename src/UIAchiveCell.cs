using UnityEngine;

/// <summary>
/// One achievement of the achievement list: its current level's title, text, progress and reward,
/// and a button to claim the reward once the level is reached. The server grants the claim.
/// </summary>
public class UIAchiveCell : MonoBehaviour
{
    public UIForwardEvents m_forwardEvent;
    public GameObject m_hand;

    private AchievementType m_type;
    private UILabel m_title;
    private UILabel m_des;
    private UILabel m_progress;
    private UISprite m_rewardIcon;
    private UILabel m_rewardNum;
    private UIButton m_getBtn;
    private GameObject m_done;
    private string m_claimReward;

    void Awake()
    {
        m_forwardEvent = GetComponent<UIForwardEvents>();
        m_hand = UIToolkits.FindChild(transform, "Hand").gameObject;
        m_title = transform.FindComponent<UILabel>("Title");
        m_des = transform.FindComponent<UILabel>("Des");
        m_progress = transform.FindComponent<UILabel>("Progress");
        m_rewardIcon = transform.FindComponent<UISprite>("RewardIcon");
        m_rewardNum = transform.FindComponent<UILabel>("RewardNum");
        m_getBtn = transform.FindComponent<UIButton>("GetBtn");
        m_done = UIToolkits.FindChild(transform, "Done").gameObject;
        EventDelegate.Set(m_getBtn.onClick, onClickGet);
    }

    /// <summary>
    /// The level shown is the next one to claim, or the last once all are claimed.
    /// </summary>
    AchiveData currentData()
    {
        AchiveGroup group = DataManager.Instance.m_achives.m_dict[m_type];
        int claimed = LoginManager.Instance.getArchiveLevel((int)m_type);
        return group.m_datas[Mathf.Min(claimed, group.m_datas.Length - 1)];
    }

    public void setup(AchievementType type)
    {
        m_type = type;
        AchiveState state = DataManager.Instance.getAchivementState(type);
        AchiveData data = currentData();
        m_title.text = Localization.Get(data.m_title);
        m_des.text = string.Format(Localization.Get(data.m_des), data.m_targetNum);
        m_progress.gameObject.SetActive(DataManager.Instance.m_achives.m_dict[type].m_showProcess && state.m_state != AchiveState.Finished);
        m_progress.text = Mathf.Min(state.m_target, data.m_targetNum) + "/" + data.m_targetNum;
        m_rewardIcon.spriteName = data.m_rewardId;
        m_rewardNum.text = data.m_rewardNum.ToString();
        m_getBtn.gameObject.SetActive(state.m_state == AchiveState.Ready);
        m_done.SetActive(state.m_state == AchiveState.Finished);
    }

    void onClickGet()
    {
        if (DataManager.Instance.getAchivementState(m_type).m_state != AchiveState.Ready)
        {
            return;
        }
        m_claimReward = currentData().m_rewardId;
        UIWindowManager.Singleton.GetUIWindow<UIWait>().ShowWindow();
        LoginManager.Instance.updateArchive((int)m_type, LoginManager.Instance.getArchiveLevel((int)m_type) + 1, onGet);
    }

    /// <summary>
    /// On success the list is sorted again and the reward flies from the button to its counter: hearts
    /// to the heart button, gold to the store button, moon coins to the list's moon counter.
    /// </summary>
    void onGet(bool success)
    {
        UIAchivePanel panel = UIAchivePanel.Instance;
        string reward = m_claimReward;
        if (success)
        {
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = true;
            panel.resortDisplay();
        }
        // Hides the wait and sets up the cells again (or tells of the failure).
        panel.onReceiveAchive(success);
        if (success)
        {
            Transform to = panel.m_moonPos;
            if (reward.ToLower().Contains("heart"))
            {
                to = panel.m_heartPos;
            }
            else if (reward.ToLower().Contains("gold"))
            {
                to = panel.m_coinPos;
            }
            panel.fly(m_getBtn.transform, to, reward);
        }
    }
}
