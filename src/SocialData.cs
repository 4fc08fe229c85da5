/*
 * Data types the social layer passes around: SocialUser for the player or a friend, and SocialMe
 * for the player's own profile. SocialUser loads its avatar lazily through the current platform's
 * getIcon. Concurrent requests for the same user share a single load, and the resulting texture is
 * cached. Each SocialUser also stores FriendLevelData keyed by level number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SocialUser
{
    public SocialUser()
    {
        
    }
    public string Name
    {
        get;
        set;
    }

    public string Id
    {
        get;
        set;
    }

    private Texture2D m_icon ;

    public Texture2D Icon
    {
        get
        {
            return m_icon;
        }
    }

    public int m_sortValue;

    private System.Action<Texture2D> m_callback;
    private bool m_isLoading;

    public void removeCallback(System.Action<Texture2D> callback)
    {
        m_callback -= callback;
    }

    /// <summary>
    /// A cached icon is handed back at once. Otherwise callbacks pile up in one multicast delegate,
    /// and only the first caller starts a load; onGetIcon then delivers the texture to all of them.
    /// </summary>
    public void attachIcon(System.Action<Texture2D> callback)
    {
        if (m_icon != null)
        {
            callback(m_icon);
            return;
        }
        m_callback += callback;

        if (!m_isLoading)
        {
            m_isLoading = true;
            SocialManager.Instance.CurrentPlatform.getIcon(this, this.onGetIcon);
        }
    }

    public void clearCallback()
    {
        m_callback = null;
    }
    
    public void clearIcon()
    {
        m_callback = null;
        m_icon = null;
    }

    /// <summary>
    /// A null texture is stored as well, so the next attachIcon starts a fresh load.
    /// </summary>
    private void onGetIcon(Texture2D tex)
    {
        this.m_icon = tex;
        if (m_callback != null)
        {
            m_callback(tex);
            m_callback = null;
        }
        m_isLoading = false;
    }

    public Dictionary<int, FriendLevelData> m_levelDict = new Dictionary<int, FriendLevelData>();

    public void addLevelData(int level,FriendLevelData data)
    {
        // Assignment by indexer: a repeated level overwrites the earlier data instead of throwing.
        m_levelDict[level] = data;
    }

    /// <summary>
    /// Returns null for a level that was never added.
    /// </summary>
    public FriendLevelData getLevelData(int level)
    {
        FriendLevelData ret=null;
        m_levelDict.TryGetValue(level, out ret);
        return ret;
    }
}

public class SocialMe
{
    public SocialMe()
    { }

    public string Id
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public string Email
    {
        get;
        set;
    }

    public string Gender
    {
        get;
        set;
    }

    public string Locale
    {
        get;
        set;
    }
}
