/*
 * Drives one row of a friend score list: name, rank, score, head picture and a give-heart button.
 * Create instantiates the prefab and calls Init, which binds the child widgets that SetData and
 * SetStatus later update. The button switches to a giving state while LoginManager sends the
 * heart, and the callback restores the status.
 */
using UnityEngine;

public class UIFriendScoreModule : ModuleBase {

    private bool mIsExpand = false;
    private UIButton mGiveHeartBtn;
    private UISprite mAlreadyGave;
    private SocialUser mSocialUser;
    private Transform mGiving;
    private UIForwardEvents m_uiEvent;

    public UIFriendScoreModule() { }

    public static UIFriendScoreModule Create(MonoBehaviour owner)
    {
        // Init runs at once, so the prefab must have status_btn, already_give and giving children.
        GameObject go = Utils.CreateGO("UIFriendScoreModule");
        UIFriendScoreModule comp = go.AddComponent<UIFriendScoreModule>();
        comp.Init();
        return comp;
    }

    public override void Init()
    {
        mGiveHeartBtn = GetChildComponent<UIButton>("status_btn");
        EventDelegate.Set(mGiveHeartBtn.onClick, OnClickGiveHeartBtn);

        mAlreadyGave = GetChildComponent<UISprite>("already_give");

        mGiving = GetChildComponent<Transform>("giving");
        mGiving.gameObject.SetActive(false);

        // Events on the button are forwarded to the stage-info window's list drag target, so a
        // drag starting on the button still reaches the list.
        m_uiEvent = GetChildComponent<UIForwardEvents >("status_btn");
        m_uiEvent.target = UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().m_listDrag;
    }


    /// <summary>
    /// Friend row: the head picture arrives later through attachIcon.
    /// </summary>
    public void SetData(SocialUser friend, int index, int score)
    {
        mSocialUser = friend;
        SetName(friend.Name);
        SetIndex(index);
        SetScore(score);
        SetStatus(friend);
        friend.attachIcon(SetIconCallback);
    }

    /// <summary>
    /// Row for the local player; stage is 1-based since StageScoreArray is read at stage - 1, and
    /// SetStatus(null) hides the heart widgets.
    /// </summary>
    public void SetData(int index, int stage)
    {
        SetName(LoginManager.Instance.DisplayName);
        SetIndex(index);
        SetScore(GlobalVars.StageScoreArray[stage - 1]);
        SetStatus(null);
        LoginManager.Instance.GetMySelfHeadPhoto(SetIconCallback, false);
    }

    private void SetName(string name) {
        UI_Extensions.Text(GetChildComponent<UILabel>("name"), name);
    }

    private void SetIndex(int index) {
        UI_Extensions.Text(GetChildComponent<UILabel>("index_number"), index.ToString());
    }

    private void SetScore(int score) {
        UI_Extensions.Text(GetChildComponent<UILabel>("score_number"), score.ToString());
    }

    private void SetIconCallback(Texture2D head_icon) {
        // Exceptions are swallowed, so a missing head child is ignored rather than thrown.
        try {
            GetChildComponent<UITexture>("head").mainTexture = head_icon;
        }
        catch (System.Exception) {
        }
    }

    /// <summary>
    /// Always clears the giving indicator, then shows either the give button or the already-gave
    /// sprite according to canGiveToFriend; null hides both.
    /// </summary>
    private void SetStatus(SocialUser user) {
        mGiving.gameObject.SetActive(false);
        if (user == null) {
            mGiveHeartBtn.gameObject.SetActive(false);
            mAlreadyGave.gameObject.SetActive(false);
            
            return;
        }
        
        bool send_heart = LoginManager.Instance.canGiveToFriend(user);
        mGiveHeartBtn.gameObject.SetActive(send_heart);
        mAlreadyGave.gameObject.SetActive(!send_heart);
        
    }

    public void RemoveLine() {
        GameObject.Destroy(GetChildComponent<UISprite>("board").gameObject);
    }

    public void OnClickStatusBtn() {
        
    }

    public void OnClickGiveHeartBtn() {
        // Shows the giving state and hides the button until AskFriendCallback runs.
        LoginManager.Instance.giveHeart(mSocialUser, AskFriendCallback);
        mGiving.gameObject.SetActive(true);
        mGiveHeartBtn.gameObject.SetActive(false);
    }

    public void AskFriendCallback(bool success, System.Collections.Generic.List<SocialUser> users) {
        // Status is recomputed whether or not the send succeeded.
        SetStatus(mSocialUser);
    }
}
