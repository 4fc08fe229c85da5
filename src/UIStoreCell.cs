using UnityEngine;
using ZalsaRix.Config;

/// <summary>
/// One gold pack of the store. Buying goes through the pay SDK (by SMS in the SMS list, else by its
/// other channel) or the publisher; the gold comes only with a paid answer.
/// </summary>
public class UIStoreCell : MonoBehaviour
{
    private DataItem m_item;
    private bool m_isSms;
    private UISprite m_icon;
    private UILabel m_goldNum;
    private UILabel m_price;

    void Awake()
    {
        m_icon = transform.FindComponent<UISprite>("Icon");
        m_goldNum = transform.FindComponent<UILabel>("GoldNum");
        m_price = transform.FindComponent<UILabel>("Price");
        EventDelegate.Set(transform.FindComponent<UIButton>("BuyBtn").onClick, onClickBuy);
    }

    public void setup(DataItem item, bool isSms)
    {
        m_item = item;
        m_isSms = isSms;
        m_icon.spriteName = item.m_texture;
        m_goldNum.text = item.m_coinPriceSafe.RealValue.ToString();
        refreshPrice();
    }

    /// <summary>
    /// The SDK's price for the pack when it has one, else the pack's price text.
    /// </summary>
    public void refreshPrice()
    {
        ZalsarixConfig config;
        if (ZalsaRixSDK.IsEnable() && ZalsaRixSDK.Singleton.m_arkToZalsarix.TryGetValue(m_item.m_productId, out config))
        {
            m_price.text = config.m_price;
        }
        else
        {
            m_price.text = Localization.Get(m_item.m_des);
        }
    }

    void onClickBuy()
    {
        if (ZalsaRixSDK.IsEnable())
        {
            ZalsarixConfig config = ZalsaRixSDK.Singleton.m_arkToZalsarix[m_item.m_productId];
            ZalsaRixSDK.Singleton.Pay(config.m_goodId, m_isSms ? ZalsaRixSDK.PayType.SMS : ZalsaRixSDK.PayType.Chanel, onPayResult);
        }
        else if (Publisher.IsEnable())
        {
            // The publisher credits the pack itself when its purchase answer comes back.
            Publisher.Instance.PayProduct(m_item.m_productId, 0, 1, Localization.Get(m_item.m_name));
        }
        else
        {
            // No pay channel in this build.
            UIMessageBox box = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            if (box != null)
            {
                box.SetString(Localization.Get("PurchaseFailed"));
                box.ShowWindow();
            }
        }
    }

    void onPayResult(bool success)
    {
        if (!success)
        {
            return;
        }
        CapsApplication.Singleton.addMoney(m_item.m_productId, true, true);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        if (GlobalVars.OnPurchaseFunc != null)
        {
            GlobalVars.OnPurchaseFunc();
            GlobalVars.OnPurchaseFunc = null;
        }
        UIStorePanel.Instance.refreshPrice();
        if (UIStorePanel.Instance.m_isCloseWhenPurchase)
        {
            UIStorePanel.Instance.hide();
        }
    }
}
