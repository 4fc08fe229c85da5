/*
 * Defines the base for platform publishers as a MonoBehaviour. CreateOnGameObject picks a subclass
 * from ArkConfig.GetPublisher, adds it to the given GameObject, stores it as the static Instance
 * and initializes it. The virtual members default to doing nothing or to fixed results, so each
 * subclass overrides only the platform features it has.
 */
using UnityEngine;

using Obfuscation = System.Reflection.ObfuscationAttribute;

public abstract class Publisher : MonoBehaviour
{
    protected bool waitingForInitialize = false;
    
    /// <summary>
    /// Assigned only in CreateOnGameObject, and null before that runs.
    /// </summary>
    private static Publisher instance = null;
    public static Publisher Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
    }
    
    void Start()
    {
    }

    public static bool IsEnable()
    {
        // False both before creation and when the component has been disabled.
        return (instance != null && instance.enabled);
    }

    public static void CreateOnGameObject(GameObject gameObject)
    {
        switch (ArkConfig.GetPublisher())
        {
            case Publisher_Type.LEO:
                instance = gameObject.AddComponent<LeoPublisher>();
                break;
            case Publisher_Type.MI:
                instance = gameObject.AddComponent<ZalsarixMidEastPublisher>();
                break;
            default:
                Debug.LogError("Invalid publisher type when create platform");
                break;
        }

        // If no subclass was ever created, this null check skips Initialize after the logged
        // error.
        if (instance != null)
        {
            instance.Initialize();
        }
    }

    public string ChannelId
    {
        get
        {
            // Read from the Java side on each access rather than cached.
            return ArkConfig.GetChannelId();
        }
    }

    public virtual string GetPublisherName()
    {
        return "NOT Instance";
    }

    public virtual void Initialize()
    {
    }

    /// <summary>
    /// Subclasses that call base.Destroy quit the application here.
    /// </summary>
    public virtual void Destroy() 
    {
        Application.Quit();
    }

    /// <summary>
    /// waitingForInitialize is never changed in this class, so it stays false unless a subclass
    /// sets it.
    /// </summary>
    public bool WaitingForInitialize
    {
        get
        {
            return waitingForInitialize;
        }
    }

    public virtual void Regist(string account, string password)
    {
    }

    public virtual bool ShowPlatformLoginView()
    {
        return true;
    }

    public virtual bool ShowFBLoginView()
    {
        return true;
    }

    public virtual bool IsShowGamePayView()
    {
        return true;
    }

    /// <summary>
    /// The default of false means there is no publisher-side automatic login.
    /// </summary>
    public virtual bool PublisherAutoLogin()
    {
        return false;
    }

    public virtual void Logout()
    {
    }

    public virtual void PayProduct(string productID, int goodsID, int count, string productDes)
    {
    }

    public virtual bool IsShowUserCenter()
    {
        return false;
    }
    
    public virtual void ShowUserCenter()
    {
    }
    
    public virtual void ShowBBS()
    {
    }

    public virtual void ShowJiFenQiang()
    {
    }

    public virtual void ShowAds()
    {
    }
    
    public virtual void ShowPauseAds()
    {
    }

    public virtual void LoginFacebook()
    {
    }
    public virtual void FacebookPublishShare()
    {
    }

    public virtual void FacebookSendRequest()
    {
    }

    public virtual void UpdateResetTime()
    {
    }
};
