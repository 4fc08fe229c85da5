using UnityEngine;

/// <summary>
/// VIP window: the player's VIP level and the upgrade offer. PopSale opens it by itself, with the
/// sale part shown when asked.
/// </summary>
public class UIVIP : UIWindow
{
    UILabel m_levelLabel;
    GameObject m_sale;

    public override void OnCreate()
    {
        base.OnCreate();
        m_levelLabel = GetChildComponent<UILabel>("VIPLevel");
        m_sale = GetChildComponent<Transform>("Sale").gameObject;
        AddChildComponentMouseClick("CloseBtn", OnClose);
        AddChildComponentMouseClick("BuyBtn", () => {
            VIP.Singleton.OperationUpgrade(OnUpgradeResult);
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        m_levelLabel.text = VIP.Singleton.GetCurrentLevel().ToString();
    }

    public void PopSale(bool showSale)
    {
        m_sale.SetActive(showSale);
        ShowWindow();
    }

    void OnUpgradeResult(bool result)
    {
        if (result)
        {
            VIP.Singleton.OnUpgradeSuccess();
            m_levelLabel.text = VIP.Singleton.GetCurrentLevel().ToString();
        }
    }

    /// <summary>
    /// Brings back the map side buttons that the VIP button slid out.
    /// </summary>
    public void OnClose()
    {
        HideWindow();
        m_sale.SetActive(false);
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }
}
