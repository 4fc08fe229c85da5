using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map's mail: hearts friends sent and hearts and keys they ask for. Accept takes every sent
/// heart, answers every heart ask with a heart and every key ask with that stage's key, then
/// clears those requests.
/// </summary>
public class UIMailPanel : MonoBehaviour
{
    public UILabel m_receiveNum;
    public UILabel m_askNum;
    public UIButton m_acceptBtn;
    public UIButton m_closeBtn;

    void Awake()
    {
        EventDelegate.Set(m_acceptBtn.onClick, onAccept);
        EventDelegate.Set(m_closeBtn.onClick, hide);
    }

    public void show()
    {
        gameObject.SetActive(true);
        m_receiveNum.text = LoginManager.Instance.ReceiveHeart.Count.ToString();
        m_askNum.text = (LoginManager.Instance.AskHeartRequst.Count + LoginManager.Instance.AskKeyRequest.Count).ToString();
    }

    void onAccept()
    {
        foreach (SocialRequest r in new List<SocialRequest>(LoginManager.Instance.ReceiveHeart.Values))
        {
            LoginManager.Instance.receiveHeart(r);
            GlobalVars.AddHeart(1);
        }
        foreach (SocialRequest r in new List<SocialRequest>(LoginManager.Instance.AskHeartRequst.Values))
        {
            SocialUser user = LoginManager.Instance.getFriendByID(r.m_fromId);
            if (user != null && LoginManager.Instance.canGiveToFriend(user))
            {
                LoginManager.Instance.giveHeart(user);
            }
            LoginManager.Instance.receiveHeart(r);
        }
        // askKey_<stage> is answered with the key <stage>.
        foreach (SocialRequest r in new List<SocialRequest>(LoginManager.Instance.AskKeyRequest.Values))
        {
            LoginManager.Instance.giveKey(LoginManager.Instance.getFriendByID(r.m_fromId), r.m_idType.Substring(LoginManager.ASK_KEY.Length));
            LoginManager.Instance.receiveHeart(r);
        }
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().onGetFriendsRequest();
        hide();
    }

    void hide()
    {
        gameObject.SetActive(false);
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }
}
