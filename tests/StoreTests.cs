/*
 * Exercises the store and the item purchase: panels opened from the map, the cloud buy call and
 * its server reply, the pay SDK's switches and result callbacks, and publisher purchase and logout
 * messages. The constructor runs the launcher to the login screen and fixes the hammer's gold
 * price. Helpers then open the map, set the wallet, fake a cloud login and attach a pay SDK before
 * the scene loads. Server handlers return fixed replies, so the test can check the gold and item
 * counts against them.
 */
using System.Collections.Generic;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using ZalsaRix.Config;
using Xunit;

// The store, buying items and moon, the server purchase, the pay SDK and the publishers.
public class StoreTests
{
    DataItem m_hammer;

    // The launcher brings up the login screen (a new player's Play shows after 5 s).
    public StoreTests()
    {
        TestWorld.Fresh();
        Engine.LevelLoaded = Scenes.Build;
        Program.CreateGlobalObject();
        // 180 frames covers the 5 seconds before a new player's Play button appears.
        Engine.RunFrames(180);
        m_hammer = DataManager.Instance.getItemById("ItemInGame_Hammer");
        // A fixed price of 40 keeps the totals predictable: three hammers cost 120.
        m_hammer.m_coinPriceSafe.RealValue = 40;
    }

    // Play with two stages open: the map scene, with the store and buy panels.
    static void OpenMap()
    {
        GlobalVars.AvailabeStageCount = 2;
        UIWindowManager.Singleton.GetUIWindow<UILogin>().GetChildComponent<UIButton>("PlayBtn").OnClick();
        Engine.RunFrames(90);
        // The wallet is set after the map has loaded, so the load does not overwrite it.
        SetWallet(500, 0);
    }

    static void SetWallet(int gold, int moon)
    {
        SaveDataInJson.Instance.saveAntiCheat("gold", new AntiCheat(gold));
        SaveDataInJson.Instance.saveAntiCheat("moonCoin", new AntiCheat(moon));
    }

    // A cloud login as the game makes it; the server's sync_user_new keeps the player's level and wallet.
    static void CloudLoggedIn()
    {
        // The login depends on the network being reachable, so it is switched on first.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Kii.SetServerCodeHandler("sync_user_new", delegate(JsonObject q)
        {
            // Echoes the player's own level, gold and moon, so the login leaves the wallet
            // unchanged.
            return TestWorld.SyncUserReply(q, ",'action':'login','level':" + q.GetInt("level") + ",'cLevel':" + q.GetInt("cLevel")
                + ",'gold':" + q.GetInt("gold") + ",'moon':" + q.GetInt("moon"));
        });
        LoginManager.Instance.loginKii(null);
        // The server answers on a later frame, so one step is needed before the login is complete.
        Engine.Step();
    }

    static void OpenStore()
    {
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().GetChildComponent<UIButton>("StoreBtn").OnClick();
    }

    static void Click(Component c, string child)
    {
        UIToolkits.FindChild(c.transform, child).GetComponent<UIButton>().OnClick();
    }

    static ZalsaRixSDK PaySdk()
    {
        // On the launcher's object, which outlives scene loads.
        GameObject go = new GameObject("ZalsaRixSDK");
        // Keeps the pay SDK alive across the scene load that OpenMap triggers.
        Object.DontDestroyOnLoad(go);
        // In Unity, a component added to an inactive object does not run Awake until the object is
        // activated. That way the SDK only starts once m_configs is set.
        go.SetActive(false);
        ZalsaRixSDK sdk = go.AddComponent<ZalsaRixSDK>();
        ZalsarixConfig c = new ZalsarixConfig();
        // A single pay config. Its price text is expected to reach the SMS store cell.
        c.m_goodId = "7"; c.m_price = "6元"; c.m_productId = "com.ark.bloomblast.1";
        sdk.m_configs = new ZalsarixConfig[] { c };
        go.SetActive(true);
        return sdk;
    }

    [Fact]
    public void StoreListsPacksAndFollowsThePayWaySwitch()
    {
        // With pay verification present, the store shows the restore button that opens
        // UISupplement.
        GameObject.Find("GlobalObject").AddComponent<PayVerification>();
        ZalsaRixSDK sdk = PaySdk();
        OpenMap();
        UIStorePanel store = UIStorePanel.Instance;
        Assert.Equal(5, store.m_grid.transform.childCount);
        Assert.Equal(3, store.m_smsGrid.transform.childCount);

        // Closing the other pay way hides list anchor 0, its page button and the gem button, and
        // leaves only the SMS list.
        sdk.SetFunctionOpen("function_store_other_pay_way+close");
        OpenStore();
        Assert.True(store.IsShow);
        Assert.False(store.m_listAnchors[0].activeSelf);
        Assert.True(store.m_listAnchors[1].activeSelf);
        Assert.False(store.m_pageBtns[0].activeSelf);
        Assert.False(store.m_JoyGemBtn.gameObject.activeSelf);
        Assert.Equal("6元", UIToolkits.FindChild(store.m_smsGrid.transform, "Price").GetComponent<UILabel>().text);

        sdk.SetFunctionOpen("function_store_other_pay_way+open");
        OpenStore();
        Assert.True(store.m_listAnchors[0].activeSelf);
        // Even with both lists available, the SMS button switches the view to the SMS list.
        Click(store, "SmsBtn");
        Assert.True(store.m_listAnchors[1].activeSelf);
        Assert.False(store.m_listAnchors[0].activeSelf);

        // The restore button (pay verification builds) leads to the order restore.
        Click(store, "okBtn");
        UIWindow supplement = UIWindowManager.Singleton.GetUIWindow("UISupplement");
        Assert.True(supplement.Visible);
        supplement.GetChildComponent<UIButton>("okBtn").OnClick();
        Assert.False(supplement.Visible);
        Click(store, "CloseBtn");
        // Closing takes several frames, and only then is the anchor turned off.
        Engine.RunFrames(30);
        Assert.False(store.IsShow);
        Assert.False(store.m_anchor.activeSelf);
    }

    [Fact]
    public void BuyThreeWithEnoughGoldTheServerSetsGoldAndCount()
    {
        OpenMap();
        CloudLoggedIn();
        JsonObject asked = null;
        Kii.SetServerCodeHandler("buy_item_new", delegate(JsonObject a)
        {
            asked = a;
            // 380 is 500 minus 120, the same as the local cost of 3 × 40.
            return new JsonObject().Put("gold", 380).Put("moon", 0).Put("firstPlus5", 0).Put("item", 1).Put("num", 3);
        });
        List<DataItem> got = new List<DataItem>();
        UIBuyItem buy = UIBuyItem.Instance;
        buy.show(m_hammer, delegate(DataItem d) { got.Add(d); });
        // The game is paused while the buy panel is open and runs again after the purchase.
        Assert.Equal(0f, Time.timeScale);
        Click(buy, "AddBtn");
        Click(buy, "AddBtn");
        // Two Add clicks raise the count from 1 to 3, so the price is 3 × 40 = 120.
        Assert.Equal("120", buy.m_price.text);
        Click(buy, "BuyBtn");
        Engine.RunFrames(30);

        Assert.Equal("ItemInGame_Hammer", asked.GetString("id"));
        Assert.Equal(3, asked.GetInt("num"));
        Assert.Equal(380, DataManager.Instance.Gold);
        Assert.Equal(3, DataManager.Instance.getItemNumber("ItemInGame_Hammer"));
        Assert.Same(m_hammer, got[0]);
        Assert.False(buy.m_isShow);
        Assert.Equal(1f, Time.timeScale);
    }

    // Short of gold with the SMS gray pay open: the SMS pack pays the rest, the item is bought
    // and the game time runs again.
    [Fact]
    public void AGrayPaidPurchaseResumesTheGame()
    {
        PaySdk().SetFunctionOpen("function_gray_pay+open");
        OpenMap();
        CloudLoggedIn();
        // 30 gold is short of the 40 price, so the purchase has to go through the gray SMS pay.
        SetWallet(30, 0);
        Kii.SetServerCodeHandler("buy_item_new", delegate(JsonObject a)
        {
            return new JsonObject().Put("gold", 110).Put("moon", 0).Put("firstPlus5", 0).Put("item", 1).Put("num", 1);
        });
        UIBuyItem buy = UIBuyItem.Instance;
        buy.show(m_hammer, null);
        Click(buy, "BuyBtn");
        // A successful pay result lets the pending purchase reach the server, whose reply sets 110
        // gold and one hammer.
        ZalsaRixSDK.Singleton.OnTianhuiPayResult("success");
        Engine.RunFrames(30);
        Assert.Equal(1, DataManager.Instance.getItemNumber("ItemInGame_Hammer"));
        Assert.False(buy.m_isShow);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ShortOfGoldOpensTheStoreShortOfMoonOffersAMoonPack()
    {
        OpenMap();
        SetWallet(30, 3);
        UIBuyItem.Instance.show(m_hammer, null);
        // Without enough gold, the buy panel is swapped for the store.
        Click(UIBuyItem.Instance, "BuyBtn");
        Assert.True(UIStorePanel.Instance.IsShow);
        Assert.False(UIBuyItem.Instance.m_isShow);
        // Leaving the store brings the item back.
        Click(UIStorePanel.Instance, "CloseBtn");
        Assert.True(UIBuyItem.Instance.m_isShow);

        DataItem score = DataManager.Instance.getItemById("ItemPreGame_ExtraScore");
        UIBuyItem.Instance.show(score, null);
        // This item is priced in moon, and with only 3 moon the Buy button opens the separate
        // moon-pack panel.
        Assert.Equal("moon", UIBuyItem.Instance.m_coinIcon.spriteName);
        Click(UIBuyItem.Instance, "BuyBtn");
        Assert.True(UIBuyItem.MoonInstance.m_isShow);
        Assert.Equal("MoonScrap_10", UIBuyItem.MoonInstance.m_name.text);
        Assert.Equal("1", UIBuyItem.MoonInstance.m_num.text);
    }

    [Fact]
    public void NoMoreThan99OfAnItem()
    {
        OpenMap();
        SetWallet(9999, 0);
        SaveDataInJson.Instance.saveAntiCheat("item_ItemInGame_Hammer", new AntiCheat(97));
        UIBuyItem buy = UIBuyItem.Instance;
        buy.show(m_hammer, null);
        Click(buy, "AddBtn");
        Click(buy, "AddBtn");
        // 97 owned plus 3 bought would be 100, which is over the cap. The popup appears and no
        // purchase connection opens.
        Click(buy, "BuyBtn");
        Assert.Equal("buy_item_number_limit", UIPopup.Instance.m_text.text);
        Assert.False(UIBuyConnect.Instance.m_anchor.activeSelf);
        for (int i = 0; i < 120; i++)
            Click(buy, "AddBtn");
        // The purchase count itself stops at 99, however many times Add is clicked.
        Assert.Equal("99", buy.m_num.text);
    }

    [Fact]
    public void AFailedPurchaseReportsFailure()
    {
        OpenMap();
        CloudLoggedIn();
        List<bool> results = new List<bool>();
        UIBuyConnect connect = UIBuyConnect.Instance;
        Kii.SetServerCodeHandler("buy_item_new", delegate(JsonObject a)
        {
            return new JsonObject().Put("gold", 460).Put("moon", 0).Put("firstPlus5", 0).Put("item", 1).Put("num", 1);
        });
        connect.show("icon", "ItemInGame_Hammer", 1, results.Add);
        // The first purchase succeeds and sets the gold to 460.
        Engine.Step();

        // No network: the notice, then failure, not the last purchase's success.
        Application.internetReachability = NetworkReachability.NotReachable;
        connect.show("icon", "ItemInGame_Hammer", 1, results.Add);
        // With no network, the notice appears at once, before any server call.
        Assert.Equal("Failure_Lnternet", connect.m_text.text);
        Click(connect, "Finish");

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A reply with "err" counts as a failed purchase.
        Kii.SetServerCodeHandler("buy_item_new", delegate(JsonObject a) { return new JsonObject().Put("err", "gold"); });
        connect.show("icon", "ItemInGame_Hammer", 1, results.Add);
        Engine.Step();
        Assert.Equal("Failure_connect", connect.m_text.text);
        Click(connect, "Finish");
        Assert.Equal(new bool[] { true, false, false }, results.ToArray());
        // Neither failure touches the 460 gold from the first purchase.
        Assert.Equal(460, DataManager.Instance.Gold);
    }

    [Fact]
    public void LeoPurchaseAndLogoutMessages()
    {
        OpenMap();
        LeoPublisher leo = new GameObject("Publisher").AddComponent<LeoPublisher>();
        // A leading 1 makes no change. A leading 0 credits 690: gold goes from 500 to 1190, and
        // moonCoin and localGold both record 690.
        leo.LeoPurchaseResponse("1#leo.fsmin.690.03");
        Assert.Equal(500, DataManager.Instance.Gold);
        leo.LeoPurchaseResponse("0#leo.fsmin.690.03");
        Assert.Equal(1190, DataManager.Instance.Gold);
        Assert.Equal(690, SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));
        Assert.Equal(690, SaveDataInJson.Instance.getAntiCheatValue("localGold", 0));

        leo.LeoLogoutResponse("0#1#name#leo");
        // The logout message takes the game back to the login scene, which has loaded after 90
        // frames.
        Engine.RunFrames(90);
        Assert.Equal("login", Application.loadedLevelName);
        Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
    }

    [Fact]
    public void ZalsaRixPayResultsReachTheStoreCell()
    {
        PaySdk();
        OpenMap();
        OpenStore();
        Component cell = UIStorePanel.Instance.m_smsGrid.transform.GetChild(0);
        Click(cell, "BuyBtn");
        Assert.True(UIWindowManager.Singleton.GetUIWindow("UIBuying").Visible);
        // A cancelled payment keeps the 500 gold and shows the failure message.
        ZalsaRixSDK.Singleton.OnTianhuiPayResult("fail_cancel");
        Assert.Equal(500, DataManager.Instance.Gold);
        Assert.Equal("PurchaseFailed", UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().GetChildComponent<UILabel>("MessageLabel").text);

        Click(cell, "BuyBtn");
        ZalsaRixSDK.Singleton.OnTianhuiPayResult("success");
        Assert.False(UIWindowManager.Singleton.GetUIWindow("UIBuying").Visible);
        // A successful payment adds 60 gold to the 500 and closes the buying window.
        Assert.Equal(560, DataManager.Instance.Gold);
    }
}
