using UnityEngine;
using ZalsaRix.Config;

/// <summary>
/// Offers an SMS coin pack when the player is short of coins for an item. The pack is paid through
/// the ZalsaRix SDK; only a paid answer adds its coins and runs the callback with the show data.
/// </summary>
public class UISmsGold : SceneSingleton<UISmsGold>
{
    public delegate void Callback(object[] datas);

    public GameObject m_anchor;
    public UILabel m_text;
    public UIButton m_okBtn;
    public UIButton m_closeBtn;

    DataItem m_iap;
    object[] m_datas;

    protected override void Awake()
    {
        base.Awake();
        m_anchor.SetActive(false);
        EventDelegate.Set(m_okBtn.onClick, onClickOk);
        EventDelegate.Set(m_closeBtn.onClick, onClickClose);
    }

    /// <summary>
    /// The SMS packs are the first three store items; this picks the smallest one that covers the
    /// need, else the largest.
    /// </summary>
    public static DataItem findSmsIap(int need)
    {
        DataItem item = null;
        int count = Mathf.Min(3, DataManager.Instance.m_storeItems.Length);
        for (int i = 0; i < count; ++i)
        {
            DataItem one = DataManager.Instance.getStoreItem(i);
            if (item == null)
            {
                item = one;
                continue;
            }
            int have = item.m_coinPriceSafe.RealValue;
            int coins = one.m_coinPriceSafe.RealValue;
            // Below the need a larger pack is better; above it a smaller one that still covers.
            if (have < need ? coins > have : (coins >= need && coins < have))
            {
                item = one;
            }
        }
        return item;
    }

    /// <summary>
    /// datas[0] is the Callback to run after the pack is paid.
    /// </summary>
    public void show(int need, string itemId, int num, object[] datas)
    {
        m_iap = findSmsIap(need);
        m_datas = datas;
        ZalsarixConfig config = ZalsaRixSDK.Singleton.m_arkToZalsarix[m_iap.m_productId];
        m_text.text = string.Format(Localization.Get("ZalsarixBuyNum"), config.m_price, m_iap.m_coinPriceSafe.RealValue);
        m_anchor.SetActive(true);
    }

    void onClickOk()
    {
        ZalsarixConfig config = ZalsaRixSDK.Singleton.m_arkToZalsarix[m_iap.m_productId];
        ZalsaRixSDK.Singleton.Pay(config.m_goodId, ZalsaRixSDK.PayType.SMS, onPayResult);
    }

    void onPayResult(bool result)
    {
        if (!result)
            return;
        m_anchor.SetActive(false);
        DataManager.Instance.addGold(m_iap.m_coinPriceSafe.RealValue);
        DataManager.Instance.addLocalGold(m_iap.m_coinPriceSafe.RealValue);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        ((Callback)m_datas[0])(m_datas);
    }

    void onClickClose()
    {
        m_anchor.SetActive(false);
        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }
    }
}
