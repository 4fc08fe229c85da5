/*
 * Adapts the KTPlay SDK to the game's SocialPlatform interface. Login state is read live from
 * KTAccountManager, and the logged-in KTUser is cached in m_user. Friends from KTFriendship are
 * cached twice: as raw KTUser records in m_friendsList, and as SocialUser entries whose Id is
 * "ktplay" plus the raw userId. SDK results arrive as string messages, delivered through the
 * KTPlaySDK MonoBehaviour to OnLoginResult, onGetFriends and OnResponse, which parse them and fire
 * the callback stored by the request that started them. Avatars resolve by matching that prefixed
 * Id back to a cached KTUser, so friends' icons need a finished friend list. Sharing, feeds and
 * profile reads use the Facebook SDK, and friend requests use LoginManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KTPlayPlatform : SocialPlatform
{
    private const string PREMIT = "user_friends,read_stream,publish_actions";
    private const string ICON_URL = "";
    private System.Action m_LoginCallback;
    private System.Action m_uiFeedDisplayCallback;
    private System.Action<List<SocialUser>> m_GetFriendsDataCallback;
    private System.Action<List<string>> m_InviteFriendsCallback;
    private System.Action<SocialMe> m_GetMyInfoUiCallback;
    /// <summary>
    /// Raw friend records from the last friend-list answer. FindUserLocal searches them to map a
    /// prefixed SocialUser Id back to a headerUrl. onGetFriends clears the list before parsing, so
    /// it stays empty after a failed answer.
    /// </summary>
    private List<KTUser> m_friendsList = new List<KTUser>();
    /// <summary>
    /// Static, so it is shared by every KTPlayPlatform instance: Me is assigned only by the first
    /// Init in the process, although SocialManager.ChangePlatform builds a new platform object on
    /// each call.
    /// </summary>
    private static bool m_isinit = false;

    public KTPlayPlatform()
    {
    }
    /// <summary>
    /// The SDK calls below pass this MonoBehaviour as the receiver, together with this platform's
    /// own handlers.
    /// </summary>
    private MonoBehaviour Agent{
        get { return KTPlaySDK.Instance; }
    }

    private string m_userName;
    private System.Action m_getUserCallback;
    private KTUser m_user;

    public override string UserName
    {
        get
        {
            // Login state comes from the SDK; m_user is filled by Init, Login or OnLoginResult.
            if (IsLogin)
            {
                return m_user.nickname;
            }
            return string.Empty;
        }
    }
    public override string UserId
    {
        get
        {
            if (IsLogin)
            {
                // Ids handed out are "ktplay" plus the SDK userId, so "42" becomes "ktplay42".
                // FindUserLocal and onGetFriends build the same form, so all three must change
                // together.
                return "ktplay"+m_user.userId;
            }
            return string.Empty;
        }
    }
    
    public override bool IsLogin
    {
        get
        {
            // Not cached: each read asks the SDK. UserName and UserId therefore read empty as soon
            // as the SDK session ends, even while m_user is still set.
            return KTAccountManager.IsLoggedIn();
        }
    }
    /// <summary>
    /// SocialManager.ChangePlatform calls this right after construction. A session the SDK still
    /// holds is picked up here, so UserName works without a Login call.
    /// </summary>
    public override void Init()
    {
        base.Init();
        if (!m_isinit)
        {
            m_isinit = true;
            Me = new SocialMe();
        }
        // The SDK may already hold a session from an earlier run.
        if (IsLogin)
        {
            m_user = GetCurrentAccount();
        }
    }

    private void OnInitComplete()
    {
        
    }

    private void OnHideUnity(bool isUnityShown)
    {
    }

    public override void  Update()
    {
        base.Update();
    }
    public override void inviteFriends()
    {
    }

    private void onInvite(FBResult result)
    {
        Debug.Log("finish invite " + result.Text);
    }
    /// <summary>
    /// Posts the PNG as multipart form data to the current user's photos endpoint, with the share
    /// text as caption. The answer goes to onUploadPicture, which closes the wait window opened in
    /// beginTakeScreen.
    /// </summary>
    private void uploadPicture(byte[] b, string message)
    {
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", b, "screen.png");
        form.AddField("caption", message);
        FB.API("me/photos", Facebook.HttpMethod.POST, onUploadPicture, form);
    }
    System.Action<bool> m_shareCallback;

    /// <summary>
    /// Every share result ends here. It shows a localized success or failure box, then fires the
    /// caller's callback and clears it, so a second result for the same share shows the box but
    /// calls nothing.
    /// </summary>
    private void callShareCallback(bool success)
    {
        string ret = Localization.Get(success ? "share_success" : "share_fail");

        UIMessageBox msgbox = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
        msgbox.SetString(ret);
        msgbox.ShowWindow();

        if (m_shareCallback != null)
        {
            m_shareCallback(success);
            m_shareCallback = null;
        }
    }
    private void onShareFinish(FBResult result)
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.EndWait();

        Debug.Log(result.Text);

        // Success needs both an empty Error and a Text without "cancelled"; either condition
        // failing reports false.
        if ((string.IsNullOrEmpty(result.Error)) && (!result.Text.Contains("cancelled")))
        {
            callShareCallback(true);
        }
        else
        {
            callShareCallback(false);
        }
    }
    private void onUploadPicture(FBResult result)
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.EndWait();

        Debug.Log("share result " + result.Text);

        if (string.IsNullOrEmpty(result.Error))
        {
            callShareCallback(true);
        }
        else
        {
            callShareCallback(false);
        }
    }

    private string m_shareTitle;
    private string m_shareDes;
    private string m_uploadUrl;

    /// <summary>
    /// Title, text and callback are stored for the coroutine and for onShareLogin. The screenshot
    /// runs on CapsAppLaugher's MonoBehaviour because this class cannot start coroutines itself.
    /// </summary>
    public override void share(string title, string des, System.Action<bool> callback)
    {
        m_shareCallback = callback;
        m_shareTitle = title;
        m_shareDes = des;

        CapsAppLaugher.Instance.StartCoroutine(beginTakeScreen());
    }
    IEnumerator beginTakeScreen()
    {
        // The texture is sized to the screen before waiting. ReadPixels runs only after
        // WaitForEndOfFrame, so it reads the finished frame.
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        byte[] b = tex.EncodeToPNG();
        // Freed as soon as the PNG bytes exist; only the byte array goes on to the upload.
        Texture2D.Destroy(tex);
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.StartWait(-1, Localization.Get("login_wating"), null, null);
        if (IsLogin)
        {
            uploadPicture(b, m_shareDes);
        }
        else
        {
            Debug.LogError("todo onShareLogin");
        }
    }

    private void onShareLogin(FBResult result)
    {
        if (IsLogin)
        {
            share(m_shareTitle, m_shareDes, m_shareCallback);
        }
    }
    
    /// <summary>
    /// When already logged in, m_user is refreshed and the callback runs at once. Otherwise the
    /// callback is parked in m_LoginCallback and the SDK login view opens; OnLoginResult fires the
    /// callback later, and only on a USER_INFO event that carries a user.
    /// </summary>
    public override void Login(System.Action callback)
    {
        base.Login(callback);
        if(IsLogin)
        {
            m_user = GetCurrentAccount();
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            m_LoginCallback = callback;
            KTAccountManager.ShowLoginView(true, Agent, OnLoginResult);
        }
    }
    private KTUser GetCurrentAccount()
    {
        return KTAccountManager.CurrentAccount();
    }
    
    

    System.Action m_getRequsetCallback;
    private void EditorDebugOnLoginSuccess()
    {
        if(IsLogin && m_LoginCallback != null)
        {
            m_LoginCallback();
        }
    }

    private void EditorDebugOnLoginFail()
    {
        m_user = null;
        DebugLog("login fail");
    }

    /// <summary>
    /// Parses the SDK's string message. Only a USER_INFO event with a non-null user counts as
    /// success: it replaces m_user and fires the parked login callback. Any other event, or a
    /// missing user, only logs the raw message and leaves the callback uncalled.
    /// </summary>
    public void OnLoginResult(string param)
    {
        bool success = false;
        KTAccountManager.KTAccountManagerCallbackParams loginCallbackParams = new KTAccountManager.KTAccountManagerCallbackParams(param);
        if (loginCallbackParams.accountManagerEventResult == KTAccountManager.KTAccountManagerCallbackParams.KTAccountManagerEvent.USER_INFO)
        {
            KTUser ktuser = loginCallbackParams.oneUser;
            if (ktuser != null)
            {
                string status = "[------Unity------] AccountManager.UserProfile(): success ! currentUser:" + ktuser.userId + "  headerUrl:" + ktuser.headerUrl + "   nickname:" + ktuser.nickname + "   gender:" + ktuser.gender + "   score:" + ktuser.score + "  rank:" + ktuser.rank + "   snsUserId:" + ktuser.snsUserId + "    loginType:" + ktuser.loginType + " gameUserId:" + ktuser.gameUserId + "   tag:" + ktuser.scoreTag + "   originScore:" + ktuser.originScore;
                KTInfoWindow.Info(status);
                KTInfoWindow.Info("[------Unity------] AccountManager.UserProfile(): userId = " + loginCallbackParams.userId);
                m_user = ktuser;
                // The callback is not cleared here, so each later USER_INFO event calls it again.
                if (m_LoginCallback != null)
                {
                    m_LoginCallback();
                }
                success = true;
            }
        }
        if (!success)
        {
            DebugLog(param);
        }
    }

    /// <summary>
    /// Stores the callback and invokes it at once, with no SDK request; a null callback raises a
    /// NullReferenceException here.
    /// </summary>
    public override void getUser(System.Action callback)
    {
        m_getUserCallback = callback;
        m_getUserCallback();
    }

    private void onGetUser(FBResult result)
    {
        Debug.Log(result.Text);
        System.Collections.Hashtable data = (System.Collections.Hashtable)JSON.JsonDecode(result.Text);
        m_userName = data["name"].ToString();
        m_getUserCallback();
    }
    
    /// <summary>
    /// The lambda replaces the base Friends list with whatever GetFriendsData hands back, then runs
    /// callback. After a failed answer that value is null, so Friends is null when callback runs.
    /// When not logged in, GetFriendsData only logs and callback never runs.
    /// </summary>
    public override void getFriends(System.Action callback)
    {
        this.GetFriendsData(delegate(List<SocialUser> friends)
        {
            m_friends = friends;
            callback();
        });
    }

    public override void Logout(System.Action callback)
    {
        base.Logout(callback);
        // Ends the SDK session. m_user is left as it is, but UserName and UserId read empty
        // because IsLogin asks the SDK.
        KTAccountManager.logout();
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// SocialUser.attachIcon calls this with its own onGetIcon. An id that matches neither the
    /// player nor a cached friend answers null right away.
    /// </summary>
    public override void getIcon(SocialUser su, System.Action<Texture2D> callback)
    {
        string id = su.Id;
        KTUser ktuser = FindUserLocal(id);
        if (ktuser == null)
        {
            // Neither the player nor a loaded friend: no picture.
            callback(null);
            return;
        }
        GetHeadPhoto(ktuser, callback);
    }

    /// <summary>
    /// The own id is compared in its full prefixed form. Friends match when the given id is their
    /// raw userId with the same prefix: "ktplay42" finds userId "42". Returns null when nothing
    /// matches.
    /// </summary>
    private KTUser FindUserLocal(string userid)
    {
        // While logged out, UserId is empty, so an empty id matches here and returns m_user, which
        // may be null.
        if (userid == this.UserId)
            return m_user;
        foreach (KTUser item in m_friendsList)
        {
            if(userid == "ktplay" + item.userId)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Stores the display callback. FeedCallback fires it only when the dialog returns without
    /// error; errors are only logged.
    /// </summary>
    public void Feed(string title,
                         string feedtoId = "",
                         string feedUrl = "",
                         string feedUrlName = "",
                         string feedDescription = "",
                         string feedPictureUrl = "",
                         System.Action uiDisplayCallback = null)
    {
        m_uiFeedDisplayCallback = uiDisplayCallback;
        Facebook.FacebookDelegate fbdeg = new Facebook.FacebookDelegate(FeedCallback);
        FB.Feed(feedtoId, feedUrl, feedUrlName, title, feedDescription, feedPictureUrl, string.Empty, string.Empty, string.Empty, string.Empty, null, fbdeg);
    }

    private void FeedCallback(FBResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            if (m_uiFeedDisplayCallback != null)
            {
                m_uiFeedDisplayCallback();
            }
        }
        else
        {
            Debug.LogError(result.Error);
        }
    }

    /// <summary>
    /// Overrides the base list with LoginManager's m_allRequestOnKii. deleteRequest therefore
    /// removes from that shared list, and the m_receivesRequest list filled by onGetFriendsRequest
    /// is not what callers of AllRequest see.
    /// </summary>
    public override List<SocialRequest> AllRequest
    {
        get
        {
            return LoginManager.Instance.m_allRequestOnKii;
        }
    }

    /// <summary>
    /// Sends the users' Ids, in list order, through LoginManager; msg and gameName are not passed
    /// on. The list and callback are kept for onAskFriend, and a second call before the answer
    /// overwrites both.
    /// </summary>
    public override void askFriend(string msg,string msg_type, string gameName, List<SocialUser> users,AskFriendCallback callback=null)
    {
        string[] idlist = new string[users.Count];
        for (int i = 0; i < users.Count; i++)
        {
            idlist[i] = users[i].Id;
        }
        m_askFriendCallback = callback;
        m_askUsers=users;
        LoginManager.Instance.AskFriendOnKii(idlist,msg_type, onAskFriend);
    }
    
    AskFriendCallback m_askFriendCallback;
    private List<SocialUser> m_askUsers;

    /// <summary>
    /// Reports the list that was originally asked, not the users list LoginManager returns; that
    /// list is only logged by count.
    /// </summary>
    private void onAskFriend(bool success,List<SocialUser> users)
    {
        if (m_askFriendCallback != null)
        {
            m_askFriendCallback(success, m_askUsers);
        }
        m_askUsers = null;
        if(users!=null)
        {
            Debug.Log(users.Count);
        }
    }

    /// <summary>
    /// Passes the callback to LoginManager's request fetch and also keeps it in
    /// m_getRequsetCallback, which onGetFriendsRequest fires and clears.
    /// </summary>
    public override void getFriendsRequest(System.Action callback)
    {
        m_getRequsetCallback = callback;
        LoginManager.Instance.getFriendsRequestOnKii(m_getRequsetCallback);
    }
    
    /// <summary>
    /// Parses a Graph request list. Each entry with a "data" field becomes a SocialRequest from
    /// "fb" plus the sender id, with the entry id and the data string as type; for example
    /// {from:{id:"7"}, id:"r1", data:"life"} gives ("fb7", "r1", "life"). Entries without "data"
    /// are skipped. The list is cleared first, so empty text leaves it empty and the callback
    /// unfired.
    /// </summary>
    private void onGetFriendsRequest(FBResult result)
    {
        Debug.Log(result.Text);
        this.m_receivesRequest.Clear();
        if (string.IsNullOrEmpty(result.Text))
            return;
        var dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
        var data = (List<object>)dict["data"];
        for (int i = 0; i < data.Count; i++)
        {
            var reqData = (Dictionary<string, object>)data[i];
            if (reqData.ContainsKey(@"data"))
            {
                var fromData = (Dictionary<string, object>)reqData["from"];
                string fromId = "fb"+fromData["id"].ToString();
                string type = reqData["data"].ToString();
                SocialRequest sr = new SocialRequest(fromId,reqData["id"].ToString(), type);
                this.m_receivesRequest.Add(sr);
            }
        }
        if(this.m_getRequsetCallback!=null)
        {
            this.m_getRequsetCallback();
            this.m_getRequsetCallback = null;
        }
    }
    
    /// <summary>
    /// Deletes the request on the server through LoginManager, then removes the same object from
    /// AllRequest. SocialRequest does not override Equals, so removal matches by reference.
    /// </summary>
    public override void deleteRequest(SocialRequest sr)
    {
        LoginManager.Instance.DeleteRequestOnKii(sr.m_requestId);
        AllRequest.Remove(sr);
    }
    
    /// <summary>
    /// Downloads u.headerUrl on CapsApplication's coroutine runner. When not logged in it only logs
    /// and the callback never runs, so a SocialUser waiting in attachIcon stays in its loading
    /// state.
    /// </summary>
    public void GetHeadPhoto(KTUser u, System.Action<Texture2D> uiDisplayCallback)
    {
        if (IsLogin)
        {
            CapsApplication.Singleton.StartCoroutine(GetImageDataFromPlatform(u.headerUrl, uiDisplayCallback));
        }
        else
        {
            DebugLog("Not login");
        }
    }

    /// <summary>
    /// Get the My Info async.
    /// </summary>
#region MyInfo
    public void GetMyInfo(System.Action<SocialMe> callback)
    {
        m_GetMyInfoUiCallback = callback;
        // Builds the Graph "me" request with the current Facebook access token; GetMyInfoCallback
        // fills Me from the JSON answer.
        CapsApplication.Singleton.StartCoroutine(GetStringDataFromPlatform("https://graph.facebook.com/me?access_token=" + FB.AccessToken, GetMyInfoCallback));
    }

    /// <summary>
    /// Returns silently on empty text or JSON that is not an object. Each of id, name, email,
    /// gender and locale must be present, or the indexer throws before the callback is reached.
    /// </summary>
    private void GetMyInfoCallback(string jsondata)
    {
        if (string.IsNullOrEmpty(jsondata))
            return;

        var dict = Facebook.MiniJSON.Json.Deserialize(jsondata) as Dictionary<string, object>;

        if (dict != null)
        {
            Me.Id = dict["id"].ToString();
            Me.Name = dict["name"].ToString();
            Me.Email = dict["email"].ToString();
            Me.Gender = dict["gender"].ToString();
            Me.Locale = dict["locale"].ToString();

            if (m_GetMyInfoUiCallback != null)
            {
                m_GetMyInfoUiCallback(this.Me);
            }
        }
    }
#endregion
    #region Invite Facebook Friend
    /// <summary>
    /// Shows the friends.
    /// </summary>
    /// <param name='msgToFriend'>
    /// Message to friend.
    /// </param>
    /// <param name='excludeids'>
    /// Excludeids.
    /// </param>
    public void ShowFriends(string title, string msgToFriend = "",System.Action<List<string>> callback=null, int? displayCount = default(int?), string excludeids = "")
    {
        if (this.IsLogin)
        {
            m_InviteFriendsCallback = callback;
            string[] excludeIds1 = string.IsNullOrEmpty(excludeids) ? null : excludeids.Split(new char[] { ',' });
        }
        else
        {
        }
    }

    /// <summary>
    /// Reads the dialog's "to" array of recipient ids and passes them on as strings. Nothing is
    /// called on an error, when there is no "to" key, or when no callback is stored.
    /// </summary>
    private void InviteCalback(FBResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            Dictionary<string, object> jsondata = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
            if ((jsondata.ContainsKey("to")) && (m_InviteFriendsCallback != null))
            {
                List<object> tolist = jsondata["to"]  as List<object>;
                m_InviteFriendsCallback(tolist.Select(p => p.ToString()).ToList());
            }
        }
    }

    #endregion
    #region Get Facebook Friend Data
    /// <summary>
    /// Gets the friends data.
    /// </summary>
    public void GetFriendsData(System.Action<List<SocialUser>> getFriendsCallback)
    {
        // Only one request is tracked at a time: a second call before the SDK answers replaces the
        // stored callback, and both answers go to the newer one.
        if (this.IsLogin)
        {
            m_GetFriendsDataCallback = getFriendsCallback;
            KTFriendship.FriendList(Agent, onGetFriends);
        }
        else
        {
            Debug.LogError("you are not login facebook!");
        }
    }

    /// <summary>
    /// Resets m_friends and m_friendsList first, so both are empty until parsing succeeds. Only a
    /// FRIEND_LIST event counts: its KTUser entries are cached and turned into SocialUsers with Id
    /// "ktplay"+userId and the nickname as Name. Any other event passes null to the stored
    /// callback.
    /// </summary>
    public void onGetFriends(string param)
    {
        bool success = false;
        m_friends = new List<SocialUser>();
        this.m_friendsList.Clear();
        KTFriendship.KTFriendShipCallbackParams friendShipCallbackParams = new KTFriendship.KTFriendShipCallbackParams(param);
        switch (friendShipCallbackParams.friendshipEventResult)
        {
            case KTFriendship.KTFriendShipCallbackParams.KTFriendshipEvent.FRIEND_LIST: 
                {
                    success = true;
                    ArrayList friendList = friendShipCallbackParams.friendList;
                    int ktuserArrayLength = friendList.Count;
                    for (int i = 0; i < ktuserArrayLength; ++i)
                    {
                        KTUser ktuser = (KTUser)friendList[i];
                        this.m_friendsList.Add(ktuser);
                        string statusx = "[------Unity------] FriendShip KTPlayFriendShipEventFriendList:::   currentUser:" +
                                        ktuser.userId +
                                        "  headerUrl:" + ktuser.headerUrl +
                                        "   nickname:" + ktuser.nickname +
                                        "   gender:" + ktuser.gender +
                                        "   score:" + ktuser.score +
                                        "  rank:" + ktuser.rank +
                                        "   snsUserId:" + ktuser.snsUserId +
                                        "    loginType:" + ktuser.loginType +
                                        " gameUserId:" + ktuser.gameUserId +
                                        "   tag:" + ktuser.scoreTag +
                                        "   originScore:" + ktuser.originScore;
                        KTInfoWindow.Info(statusx);
                    }
                    break;
                }
        }
        if (!success)
        {
            m_GetFriendsDataCallback(null);
            DebugLog("onFriendShip:" + param);
            return;
        }
        var friendsData = new List<SocialUser>();
        foreach (var item in this.m_friendsList)
        {
            friendsData.Add(new SocialUser() { Id = "ktplay" + item.userId, Name = item.nickname });
        }
        m_GetFriendsDataCallback(friendsData);
    }

    /// <summary>
    /// Builds fake friends numbered 1 to 4, leaving out the player. The last character of UserId is
    /// parsed as the player's number: "ktplayeditor3" gives 3, which leaves editor1, editor2 and
    /// editor4. A UserId that does not end in a digit makes int.Parse throw.
    /// </summary>
    private void EditorDebugOnGetFriends()
    {
        m_friendsList.Clear();
        int me = int.Parse(UserId.Substring(UserId.Length - 1, 1));
        for (int i = 1; i <= 4; i++)
        {
            if(me!=i)
            {
                m_friendsList.Add(EditorDebugCreateUser(i));
            }
        }
        var friendsData = new List<SocialUser>();
        foreach (var item in this.m_friendsList)
        {
            friendsData.Add(new SocialUser() { Id = "ktplay" + item.userId, Name = item.nickname });
        }
        m_GetFriendsDataCallback(friendsData);
    }
    #endregion

    /// <summary>
    /// Uses the cached m_user, which Init, Login or OnLoginResult must have filled.
    /// </summary>
    public override void GetMyHeadPhoto(System.Action<Texture2D> uiDisplayCallback)
    {
        GetHeadPhoto(this.m_user, uiDisplayCallback);
    }
    
    private void DebugLog(string s)
    {
        Debug.Log("[---KTPlayerPlatform---]" +Time.time+"  "+ s);
    }

    public override bool IsSocialUIEnable()
    {
        return true;
    }

    /// <summary>
    /// Registers OnResponse for both the appear and the disappear event before showing the SDK's
    /// own UI.
    /// </summary>
    public override void ShowSocialUI()
    {
        KTPlay.SetViewDidAppearCallback(Agent, OnResponse);
        KTPlay.SetViewDidDisappearCallback(Agent,OnResponse);
        KTPlay.Show();
    }

    /// <summary>
    /// Acts only when the SDK UI closes: LoginManager.CheckUserChanging runs, and the player head
    /// icon on the map is refreshed only while the app flow is Map. Appear events are ignored.
    /// </summary>
    public void OnResponse(string param)
    {
        KTPlay.KTPlayCallbackParams ktplaycallbackparams = new KTPlay.KTPlayCallbackParams(param);
        switch (ktplaycallbackparams.KTPlayEventResult)
        {
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.DID_DISAPPEAR:
                {
                    string status = "[------Unity------]KTPlay callback,KTPlay status = DidDisappear";
                    KTInfoWindow.Info(status);
                    LoginManager.Instance.CheckUserChanging();
                    if (GlobalVars.CurAppFlow == TAppFlow.Map)
                    {
                        MapController.Instance.RefreshPlayerHeadIcon();
                    }
                }
                break;
        }
    }

    public void EditorDebugOnResponse()
    {
        MapController.Instance.RefreshPlayerHeadIcon();
        LoginManager.Instance.CheckUserChanging();
    }

    public override string GetSocialName()
    {
        return "KTPlay";
    }

    /// <summary>
    /// Numbers 1 to 4 give userId and nickname "editor" plus the number, each with a fixed avatar
    /// url. Any other number returns a KTUser with no fields set.
    /// </summary>
    private KTUser EditorDebugCreateUser(int no)
    {
        string sign = "editor";
        KTUser user = new KTUser();
        if (no == 1)
        {
            user.userId = sign + "1";
            user.nickname = user.userId;
            user.headerUrl = "http://a2.att.hudong.com/25/01/01300000312288125896013283012.jpg";
        }
        else if (no == 2)
        {
            user.userId = sign + "2";
            user.nickname = user.userId;
            user.headerUrl = "https://www.baidu.com/img/bd_logo1.png";
        }
        else if (no == 3)
        {
            user.userId = sign + "3";
            user.nickname = user.userId;
            user.headerUrl = "http://img.example/avatarimg/avatar3.jpg";
        }
        else if (no == 4)
        {
            user.userId = sign + "4";
            user.nickname = user.userId;
            user.headerUrl = "http://img.example/avatarimg/avatar4.jpg";
        }
        return user;
    }

    public void EditorDebugLoginOut()
    {
        m_user = null;
    }


    /// <summary>
    /// Sets m_user without touching the SDK, so UserName and UserId still read empty unless IsLogin
    /// is true.
    /// </summary>
    public void EditorDebugLoginAs(int n)
    {
        this.m_user = EditorDebugCreateUser(n);
    }
}
