/*
 * Connects LeoPlugin to the game's Publisher interface: overrides forward requests to the Java
 * side, and the public Leo*Response methods take replies as '#'-separated messages split by
 * LeoHelper. A result field of 0 selects the success branch, which updates the login window,
 * returns to the login scene, credits gold or moon currency, and saves game data. Purchases
 * convert between store SKUs and SDK product ids through two matching five-entry tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class LeoPublisher : Publisher, ILeoPublisherListener
{
    public LeoPublisher()
    {
    }

    public override string GetPublisherName()
    {
        return "LeoPublisher";
    }

    public override void Initialize()
    {
        base.Initialize();

        LeoPlugin.Initialize();
    }

    [Obfuscation(Exclude = true, Feature = "renaming")]
    public void LeoInitializeResponse(string message)
    {
    }

    public override bool ShowPlatformLoginView()   
    {
        LeoPlugin.Login();
        return true;
    }

    [Obfuscation(Exclude = true, Feature = "renaming")]
    public void LeoLoginResponse(string message)
    {
        string result;
        string userId;
        string userName;
        string accountType;
        // The bool from parsing is ignored. A missing result field becomes an empty string, which
        // int.Parse rejects with a FormatException.
        LeoHelper.ParseLoginResponse(message, out result, out userId, out userName, out accountType);
        if(int.Parse(result) == 0)
        {
            UIWindowManager.Singleton.GetUIWindow<UILogin>().SetLeoPublishAutoLogin();
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UILogin>().SetLeoPublisherLogin();
        }
    }

    public override bool ShowFBLoginView()   
    {
        LeoPlugin.FBLogin();
        return true;
    }

    [Obfuscation(Exclude = true, Feature = "renaming")]
    public void LeoFBLoginResponse(string message)
    {
        string result;
        string userId;
        string userName;
        string accountType;
        LeoHelper.ParseLoginResponse(message, out result, out userId, out userName, out accountType);
        if(int.Parse(result) == 0)
        {
            UIWindowManager.Singleton.GetUIWindow<UILogin>().SetLeoPublishAutoLogin();
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UILogin>().SetLeoPublisherLogin();
        }
    }

    public override bool PublisherAutoLogin()
    {
        return LeoPlugin.AutoLogin();
    }

    public override void Logout()
    {
        base.Logout();

        LeoPlugin.Logout();
    }

    [Obfuscation(Exclude = true, Feature = "renaming")]
    public void LeoLogoutResponse(string message)
    {
        string result;
        string userId;
        string userName;
        string accountType;
        // Only the result field is used here, and the logout reply is read with the login field
        // layout.
        LeoHelper.ParseLoginResponse(message, out result, out userId, out userName, out accountType);
        // Result 0 sends the app back to the login scene, and any other value leaves the current
        // scene as it is.
        if(int.Parse(result) == 0)
        {
            CapsAppLaugher.Instance.changeSceneToLogin();
        }
        else
        {
            // nothing to do.
        }
    }

    public override void ShowBBS()
    {
    }

    public override bool IsShowUserCenter()
    {
        return LeoPlugin.IsShowUserCenter();
    }

    public override void ShowUserCenter()
    {
        LeoPlugin.ShowUserCenter();
    }

    public override void ShowJiFenQiang() 
    {
        LeoPlugin.ShowJiFenQiang();
    }

    [Obfuscation(Exclude = true, Feature = "renaming")]
    public void LeoJiFenQiangResponse(string message)
    {
        string result;
        string placementId;
        string rewardName;
        string rewardAmount;
        string totalRewardAmount;
        LeoHelper.ParseJiFenQiangResponse(message, out result, out placementId, out rewardName, out rewardAmount, out totalRewardAmount); 
        // On success rewardAmount is added through both addGold and addLocalGold, and then the
        // data is saved. rewardAmount must be an integer string such as "50", since int.Parse
        // throws on "50.0" or on an empty field.
        if(int.Parse(result) == 0)
        {
            // give coins to player
			DataManager.Instance.addGold(int.Parse(rewardAmount));
			//更新本地数据
			DataManager.Instance.addLocalGold(int.Parse(rewardAmount));
			SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        }
        else
        {
            // nothing to do.
        }
    }

    public override void ShowAds()
    {
        LeoPlugin.ShowAds();
    }

    public override void PayProduct(string productID, int goodsID, int count, string productDes)
    {
        // Maps each game store SKU to the SDK product id sent to Buy. productIdMapToSku below
        // holds the same pairs reversed, so both tables must change together.
        Dictionary<string, string> skuMapToProductId = new Dictionary<string, string>
        {
            {"com.ark.bloomblast.1", "leo.fsmin.60.01"},
            {"com.ark.bloomblast.6", "leo.fsmin.330.02"},
            {"com.ark.bloomblast.10", "leo.fsmin.690.03"},
            {"com.ark.bloomblast.20", "leo.fsmin.1560.04"},
			{"com.ark.bloomblast.40", "leo.fsmin.3360.05"}

        };

        // A productID outside these five keys makes the indexer throw KeyNotFoundException, so Buy
        // is not called.
        LeoPlugin.Buy(skuMapToProductId[productID], goodsID, count, productDes);
    }

    [Obfuscation(Exclude = true, Feature = "renaming")]
    public void LeoPurchaseResponse(string message)
    {
        string result;
        string productId;
        LeoHelper.ParseIAPListenerResponse(message, out result, out productId);
        int purchaseCount = int.Parse(result);

        Dictionary<string, string> productIdMapToSku = new Dictionary<string, string>
        {
            {"leo.fsmin.60.01", "com.ark.bloomblast.1"},
            {"leo.fsmin.330.02", "com.ark.bloomblast.6"},
            {"leo.fsmin.690.03", "com.ark.bloomblast.10"},
            {"leo.fsmin.1560.04", "com.ark.bloomblast.20"},
			{"leo.fsmin.3360.05","com.ark.bloomblast.40"}
        };

        // The reply's product id is mapped back to a SKU, and an id absent from the table throws
        // KeyNotFoundException in the checks below.
        if(int.Parse(result) == 0)
        {
			// Only the SKUs ending .10, .20 and .40 also grant moon currency. Those ending .1 and
			// .6 receive only the addMoney credit below.
			if(productIdMapToSku[productId].Equals("com.ark.bloomblast.10"))
			{
				// 给月币690
				DataManager.Instance.localGiveMoon(690);
			}
			if(productIdMapToSku[productId].Equals("com.ark.bloomblast.20"))
			{
				// 给月币1560
				DataManager.Instance.localGiveMoon(1560);
			}
			if(productIdMapToSku[productId].Equals("com.ark.bloomblast.40"))
			{
				DataManager.Instance.localGiveMoon(3360);
			}
            // Every successful purchase is credited by SKU through addMoney and then saved, so the
            // save covers both the moon grant and this credit.
            CapsAppLaugher.Instance.mApp.addMoney(productIdMapToSku[productId], true, true);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        }
        else
        {
            // nothing to do.
        }
    }

    public override void FacebookPublishShare()
    {
        LeoPlugin.ShareLinkToFacebook();
    }

    public override void ShowPauseAds()
    {
        LeoPlugin.ShowPauseAds();
    }

    /// <summary>
    /// base.Destroy requests Application.Quit first, and then the plugin is told to destroy.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();

        LeoPlugin.Destroy();
    }
};
