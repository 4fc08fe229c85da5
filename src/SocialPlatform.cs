using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SocialRequest
{
    public string m_fromId;
    public string m_requestId;
    public string m_idType;

    public SocialRequest()
    { }

    public SocialRequest(string from,string id,string type)
    {
        m_fromId = from;
        m_idType = type;
        m_requestId = id;
    }
}

public abstract class SocialPlatform
{
    public delegate void AskFriendCallback(bool success, List<SocialUser> users);
    
    public const string GAME_NAME = "forever flower";

    /// <summary>
    /// Default store behind AllRequest; a platform that overrides AllRequest may leave it unused.
    /// </summary>
    protected List<SocialRequest> m_receivesRequest = new List<SocialRequest>();
    
    protected List<SocialUser> m_friends = new List<SocialUser>();
    private Action m_loginCallback;
    /// <summary>
    /// A single flag covers every image download of this platform; see clearIconCallback.
    /// </summary>
    protected bool m_stopIcon = false;
    
    protected SocialPlatform()
    { }

    public List<SocialUser> Friends
    {
        get { return m_friends; }
    }

    public virtual List<SocialRequest> AllRequest
    {
        get { return m_receivesRequest; }
    }
    /// <summary>
    /// 自己的信息（一次获取即可）
    /// </summary>
    public SocialMe Me
    {
        get;
        set;
    }

    public virtual void Init()
    { }

    public virtual bool IsCanInvite()
    {
        return false;
    }

    public virtual void inviteFriends()
    {

    }

    /// <summary>
    /// 是否已经登陆(登陆状态储存在社交平台的Sdk里)
    /// </summary>
    public abstract bool IsLogin { get; }
    /// <summary>
    /// 登陆（打开web 认证登录）
    /// </summary>
    public virtual void Login(Action callback)
    {

    }

    public virtual void getFriends(Action callback)
    {

    }
    /// <summary>
    /// 获取头像
    /// </summary>
    public virtual void getIcon(SocialUser su, Action<Texture2D> callback)
    {
    }

    public abstract string UserId { get; }
    public abstract string UserName { get; }


    public virtual void getUser(Action callback)
    {
        
    }

    public virtual void askFriend(string message, string id, string gameName, List<SocialUser> su, AskFriendCallback callback = null)
    {
    }

    public virtual void getFriendsRequest(Action callback)
    {
        
    }

    public virtual void deleteRequest(SocialRequest sr)
    {
        
    }

    public virtual void Update()
    {
        
    }

    public virtual void Logout(Action callback)
    {
        
    }

    public virtual bool IsCanShare()
    {
        return false;
    }
    
    /// <summary>
    /// 分享
    /// </summary>
    public virtual void share(string title, string des, System.Action<bool> callback)
    {
    }

    public IEnumerator GetStringDataFromPlatform(string url, Action<string> callback)
    {
        WWW www = new WWW(url);
        yield return www;
        callback(www.text);
    }

    

    /// <summary>
    /// Starting any image download resets the flag, so it suppresses a result only when no new
    /// download starts afterwards. The first download to finish then consumes the flag and clears
    /// it, and the rest call back normally.
    /// </summary>
    public void clearIconCallback()
    { m_stopIcon = true; }
    /// <summary>
    /// 获取照片
    /// </summary>
    public IEnumerator GetImageDataFromPlatform(string url, Action<Texture2D> callback)
    {
        m_stopIcon = false;
        WWW www = new WWW(url);
        yield return www;
        if (m_stopIcon)
        {
            m_stopIcon = false;
            yield break;
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            callback(null);
            yield break;
        }
        callback(www.texture);
    }

    public virtual void GetMyHeadPhoto(Action<Texture2D> uiDisplayCallback)
    { }

    public virtual bool IsSocialUIEnable()
    {
        return false;
    }
    public virtual void ShowSocialUI()
    { }
    public virtual string GetSocialName()
    {
        return "Social";
    }
}
