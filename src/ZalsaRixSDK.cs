/*
 * Links the game's purchase, login, channel and feature-switch calls to a Java payment class on
 * Android. Awake indexes the configured items twice, by product id when set and by goods id, so an
 * id of either kind works. Pay stores the goods id, pay type and callback, shows UIBuying and
 * starts Java billing. The Java side answers through OnTianhuiPayResult, which calls OnPayResult.
 * That hides the window, shows a message, runs the callback and logs analytics on success. The
 * first instance becomes the static Singleton checked by IsEnable.
 */
using UnityEngine;
using ZalsaRix.Config;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ZalsaRixSDK : MonoBehaviour{
    public ZalsarixConfig[] m_configs;
    public Texture2D[] mIcons;
    public PayCallback mCallback;
    private ZalsarixConfig mItemConf;     //请求购买的物品
    private PayType mPayType;            //请求的交易方式。短信或者当代付。
    private string mChannelName;  //渠道名
    //For İnternal Test
    public bool TestPaySuccess = true;
    /// <summary>
    /// Keyed by m_productId; items with an empty product id are left out.
    /// </summary>
    public Dictionary<string, ZalsarixConfig> m_arkToZalsarix = new Dictionary<string,ZalsarixConfig>();
    /// <summary>
    /// Keyed by m_goodId; a later config with the same goods id replaces an earlier one.
    /// </summary>
    public Dictionary<string, ZalsarixConfig> m_zalsaRixToArk = new Dictionary<string,ZalsarixConfig>();
    string mGoodsId = "0";
    void Awake() {
        // Later instances still index their own configs but do not replace the Singleton.
        if (Singleton == null){
            Singleton = this;
        }
        for (int i = 0; i < m_configs.Length; i++){
            if (!String.IsNullOrEmpty(m_configs[i].m_productId)){
                m_arkToZalsarix[m_configs[i].m_productId] = m_configs[i];
            }
            m_zalsaRixToArk[m_configs[i].m_goodId] = m_configs[i];
        }
    }
    string status = string.Empty;
    // Use this for initialization
    void Start() {

    }


    void OnGUI() {
    }
    public AndroidJavaClass GetTHClass() {
        return new AndroidJavaClass("com.garsatro.bloomblast.ZalsarixPayForFF");
    }

    public static ZalsaRixSDK Singleton = null;

    public static bool IsEnable() {
        // False until an instance has woken, or while its component is disabled.
        return Singleton != null && Singleton.enabled;
    }


    public delegate void PayCallback(bool result);
    public enum PayType {
        SMS,
        Chanel
    }

    //goods_id 商品的计费点
    //pay_type 购买的方式

    #region 计费逻辑
    public void Pay(string goods_id, PayType pay_type, PayCallback fun) {

        mGoodsId = goods_id;
        Debug.Log("Pay() mGoodsId=" + mGoodsId);

        mPayType = pay_type;
        Debug.Log("Pay() mPayType=" + mPayType);
        // Tries the product id first, then the goods id; the second lookup throws if neither
        // matches.
        if (!m_arkToZalsarix.TryGetValue(goods_id, out mItemConf)) {
            mItemConf = m_zalsaRixToArk[goods_id];
        }
        UIWindow buyWindow = UIWindowManager.Singleton.GetUIWindow("UIBuying");
        // The buying window is created on first use and reused afterwards.
        if (buyWindow == null) {
            buyWindow = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBuying", UIWindowManager.Anchor.Center, false, true);
        }
        buyWindow.ShowWindow();
        mCallback = fun;
        AndroidJavaClass mPayForFFJava = GetTHClass();

        // Java receives the goods id parsed as an int and the pay type as its enum value (SMS 0,
        // Chanel 1). int.Parse throws for a goods id that is not numeric.
        mPayForFFJava.CallStatic("DoBilling", int.Parse(mItemConf.m_goodId), (int)pay_type);
    }

    public void OnTianhuiPayResult(string log)
    {
        status = log;
          
        // Results other than "success" or a "fail" prefix are only kept in status, so the buying
        // window stays open.
        if (log == "success")
        {
            OnPayResult(true);
        }
        else if (log.StartsWith("fail", StringComparison.Ordinal))
        {
            OnPayResult(false);
        }
    }

    public void OnPayResult(bool is_success)
    {
        // Any exception is logged, and the steps after the one that threw are skipped.
        try
        {
            Debug.Log("1");
            UIWindow buyWindow = UIWindowManager.Singleton.GetUIWindow("UIBuying");
            buyWindow.HideWindow();
            Debug.Log("2");
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get(is_success ? "PurchaseSucceed" : "PurchaseFailed"));
            Debug.Log("3");
            if (mCallback != null)
            {
                Debug.Log("4");
                mCallback(is_success);
                Debug.Log("5");
            }
            Debug.Log("mGoodsId=" + mGoodsId);
            Debug.Log("m_zalsaRixToArk.Count" + m_zalsaRixToArk.Count);
            Debug.Log("m_arkToZalsarix.Count" + m_arkToZalsarix.Count);
            if (is_success)
            {
                // Resolves the config again from the stored goods id, because mItemConf may have
                // changed since Pay.
                if (!m_arkToZalsarix.TryGetValue(mGoodsId, out mItemConf))
                {
                    mItemConf = m_zalsaRixToArk[mGoodsId];
                }
                GA.API.Business.NewEvent("PurchaseByMessage:" + mGoodsId + "_" + mItemConf.m_productId, "USD", 1);
                string temp = mItemConf.m_price;
                // Removes the yuan signs before parsing; text that fails to parse leaves money at
                // 0.
                temp = temp.Replace("元", string.Empty).Replace("￥", string.Empty);
                double money = 0;
                double.TryParse(temp, out money);

                // The amount is sent in hundredths: a price of "6元" parses to 6 and is sent as
                // "600".
                LogUploader.Instance().NewPayLog((money * 100.0f).ToString(), "CNY", mGoodsId, "TH_" + GetChannelName());
                TalkingDataGASDK.PayLog(mGoodsId, money, mPayType.ToString());
            }
            Debug.Log("6");
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }
    #endregion

    #region 接口功能
    public ZalsarixConfig GetGoodesByGoodsId(string goods_id) {
        // Throws for an id that is not a configured goods id; product ids are not looked up here.
        return m_zalsaRixToArk[goods_id];
    }
    //退出游戏
    public void QuitApplication() {
        AndroidJavaClass mPayForFFJava = GetTHClass();
        mPayForFFJava.CallStatic("exitGame");
    }
    public bool IsFunctionOpen(string function_name) {
        // A missing key counts as closed.
        if (PlayerPrefs.HasKey(function_name)) {
            return PlayerPrefs.GetString(function_name) == "open";
        }
        return false;
    }
    public void SetFunctionOpen(string function_status) {
        // Expects "key+value". For example, "share+open" stores "open" under share, and any other
        // value stores "close". Input without '+' throws at states[1].
        string[] states = function_status.Split(new char[] { '+' });
        string key = states[0];
        string value = states[1];
        bool open = value == "open";
        PlayerPrefs.SetString(key, open ? "open" : "close");
        Debug.Log(key + ":" + PlayerPrefs.GetString(key));
    }
    public void SetChannelName(string channel) {
    }

    public string GetChannelName() {
        // Debug builds always report "Debug" without asking Java.
        if (Debug.isDebugBuild) {
            return "Debug";
        }
        else {
            // The name is cached after the first non-empty answer. After an exception,
            // "GetChannelNameError" is returned uncached, so the next call asks Java again.
            if (string.IsNullOrEmpty(mChannelName)) {
                Debug.Log("Begin GetChannelName");
                try {
                    mChannelName = GetTHClass().CallStatic<string>("GetChannelName");
                }
                catch (System.Exception) {
                    
                    return "GetChannelNameError";
                }
                Debug.Log("end GetChannelName:" + mChannelName);
            }
            return mChannelName;
        }
    }

    public void GetMoreName() {
        Debug.Log("Begin GetMoreName");
        try
        {
            GetTHClass().CallStatic("moreGame");
        }
        catch (System.Exception)
        {
            Debug.Log("end GetChannelName:" + mChannelName);
        }
    }

    public void Login()
    {
        GetTHClass().CallStatic("login");
    }
    public void loginGame(String result)
    {
        // Any result other than "success" shows the failure message.
        if (result == "success")
        {
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("LoginSuccess"));
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("LoginFailure"));
        }
    }
    #endregion
}
