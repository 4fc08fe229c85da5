/*
 * Owns the one active SocialPlatform and keeps the chosen kind in PlayerPrefs. The constructor
 * registers the first instance as Instance and throws on a second. LoadLatestConnectPlatform
 * restores the saved choice through ChangePlatform, which builds and initializes the platform
 * object; Update and CurrentPlatform then forward to that object.
 */
using System;
using UnityEngine;

public class SocialManager
{
    public static SocialManager Instance;

    private SocialPlatformEnum m_currentPlatformType;
    private SocialPlatform m_plateform;

    public SocialManager()
    {
        if (SocialManager.Instance == null)
        {
            SocialManager.Instance = this;
        }
        else
        {
            throw new Exception();
        }
    }

    public SocialPlatformEnum Platform
    {
        get{return m_currentPlatformType;}
    }

    public bool IsEnable()
    {
        // True only for Facebook or KTPlay, the only choices that ChangePlatform keeps.
        return m_currentPlatformType == SocialPlatformEnum.Default ? false : true;
    }

    /// <summary>
    /// Every call creates a fresh platform object; a choice with none written counts as Default.
    /// The choice is saved to PlayerPrefs and initialized unless it is Default.
    /// </summary>
    public void ChangePlatform(SocialPlatformEnum plateform)
    {
        switch (plateform)
        {
            case SocialPlatformEnum.Facebook:
                m_plateform = new FacebookPlatform();
                break;
            case SocialPlatformEnum.KTPlay:
                m_plateform = new KTPlayPlatform();
                break;
            case SocialPlatformEnum.Twitter:
            case SocialPlatformEnum.Wechat:
            default:
                m_plateform = null;
                plateform = SocialPlatformEnum.Default;
                break;
        }
        m_currentPlatformType = plateform;

        if (plateform != SocialPlatformEnum.Default)
        {
            PlayerPrefs.SetInt("socialplateform", (int)plateform);
            m_plateform.Init();
        }
    }

    /// <summary>
    /// m_plateform is null while Default is current, so Update may only be called after a Facebook
    /// or KTPlay choice.
    /// </summary>
    public void Update()
    {
        m_plateform.Update();
    }

    public SocialPlatform CurrentPlatform
    {
        get { return m_plateform; }
    }

    public void LoadLatestConnectPlatform()
    {
        // With nothing saved, KTPlay is loaded. ChangePlatform never saves Default, so the last
        // Facebook or KTPlay choice stays stored.
        ChangePlatform((SocialPlatformEnum)PlayerPrefs.GetInt("socialplateform", (int)(SocialPlatformEnum.KTPlay)));
    }

    public bool IsPlateform(SocialPlatformEnum plateform)
    {
        return plateform == m_currentPlatformType ? true : false;
    }
}
