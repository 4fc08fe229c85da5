/*
 * Connects the game to Facebook. Init starts the SDK. Login asks for the public_profile and
 * user_friends permissions, and after login getUser and getFriends query the Graph API. Both
 * queries pass the response through ReadResult, which logs an error and yields null; getUser then
 * keeps the name it had. The name is cached in m_userName, which UserName shows only while logged
 * in and Logout clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook as the social platform: login through the Facebook SDK, the player's name and the
/// friends who play from the Graph API. Ids take the form "facebook" + Facebook id.
/// </summary>
public class FacebookPlatform : SocialPlatform
{
    private string m_userName = string.Empty;

    public override void Init()
    {
        FB.Init(null);
    }

    public override bool IsLogin
    {
        get { return FB.IsLoggedIn; }
    }

    public override string UserId
    {
        // Before login the id is empty rather than a bare "facebook" prefix.
        get { return IsLogin ? "facebook" + FB.UserId : string.Empty; }
    }

    public override string UserName
    {
        get { return IsLogin ? m_userName : string.Empty; }
    }

    public override string GetSocialName()
    {
        return "Facebook";
    }

    // The callback runs whatever the outcome; IsLogin tells which.
    public override void Login(Action callback)
    {
        // When already logged in, the callback runs at once without a second SDK login.
        if (IsLogin)
        {
            if (callback != null)
                callback();
            return;
        }
        FB.Login("public_profile,user_friends", delegate(FBResult result)
        {
            if (callback != null)
                callback();
        });
    }

    public override void Logout(Action callback)
    {
        FB.Logout();
        m_userName = string.Empty;
        if (callback != null)
            callback();
    }

    public override void getUser(Action callback)
    {
        FB.API("me?fields=name", Facebook.HttpMethod.GET, delegate(FBResult result)
        {
            Dictionary<string, object> me = ReadResult(result);
            if (me != null && me.ContainsKey("name"))
                m_userName = me["name"].ToString();
            callback();
        }, null);
    }

    // Friends who also play; on a failure the list is left empty.
    public override void getFriends(Action callback)
    {
        FB.API("me/friends?fields=id,name", Facebook.HttpMethod.GET, delegate(FBResult result)
        {
            // Each call starts a fresh list, so repeated calls never pile up duplicate friends.
            m_friends = new List<SocialUser>();
            Dictionary<string, object> page = ReadResult(result);
            if (page != null && page.ContainsKey("data"))
            {
                foreach (object o in (List<object>)page["data"])
                {
                    Dictionary<string, object> f = (Dictionary<string, object>)o;
                    SocialUser user = new SocialUser();
                    // Friend ids use the same prefix as UserId, so the two can be compared
                    // directly.
                    user.Id = "facebook" + f["id"];
                    user.Name = f["name"].ToString();
                    m_friends.Add(user);
                }
            }
            callback();
        }, null);
    }

    private static Dictionary<string, object> ReadResult(FBResult result)
    {
        // A non-empty Error marks a failed call; its text is then not parsed.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Facebook: " + result.Error);
            return null;
        }
        // The "as" cast yields null when the JSON root is not an object.
        return Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
    }
}
