using System;

/// <summary>
/// The VIP level ("vip", set by the server) and its daily reward: the time of the last daily claim
/// ("vipTime", China time) also starts an hour of unlimited hearts.
/// </summary>
public class VIP
{
    static VIP m_singleton = null;
    public static VIP Singleton
    {
        get
        {
            if (m_singleton == null)
            {
                m_singleton = new VIP();
            }
            return m_singleton;
        }
    }

    // VIP goes through the server, so it needs a signed-in account.
    public static bool IsAvailable()
    {
        return LoginManager.Instance != null && LoginManager.Instance.IsKiiLogin;
    }

    public int GetCurrentLevel()
    {
        return SaveDataInJson.Instance.GetInt("vip");
    }

    DateTime ChinaNow()
    {
        DateTime now = LoginManager.Instance != null ? LoginManager.Instance.ServerTime : DateTime.UtcNow;
        return now.AddHours(8);
    }

    public void SaveGettingVIPDailyItems(DateTime time)
    {
        SaveDataInJson.Instance.SetString("vipTime", time.ToString());
    }

    public bool IsGotDailyAwards()
    {
        return SaveDataInJson.Instance.HasKeyInt("vipTime")
            && Convert.ToDateTime(SaveDataInJson.Instance.GetString("vipTime")).Date == ChinaNow().Date;
    }

    // The sale is offered to a player without VIP once a day.
    public bool IsPopupSale()
    {
        string today = ChinaNow().Date.ToString();
        if (GetCurrentLevel() > 0 || SaveDataInJson.Instance.GetString("vipSaleDay") == today)
        {
            return false;
        }
        SaveDataInJson.Instance.SetString("vipSaleDay", today);
        return true;
    }

    public DateTime GetHeartUnlimitedTime()
    {
        if (GetCurrentLevel() <= 0 || !SaveDataInJson.Instance.HasKeyInt("vipTime"))
        {
            return DateTime.MinValue;
        }
        return Convert.ToDateTime(SaveDataInJson.Instance.GetString("vipTime")).AddHours(1);
    }

    public bool IsHeartUnlimited()
    {
        return GetHeartUnlimitedTime() > ChinaNow();
    }

    // Asks the server for the next VIP level; the server decides and answers.
    public void OperationUpgrade(Action<bool> callback)
    {
        LoginManager.Instance.claimVip(GetCurrentLevel() + 1, callback);
    }

    public void OnUpgradeSuccess()
    {
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
    }
}
