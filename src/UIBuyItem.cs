/*
 * Runs the item purchase dialog, with one scene object per role: the instance marked m_isBuyMoon
 * sells moon coins, and the other sells items. While shown, game time is frozen; it resumes only
 * when a close path sets m_resumeTime before onHide runs. refreashText prices the chosen quantity
 * and compares it with gold, or with moon coins for moon-priced items. onClickBuy sends an
 * affordable buy to UIBuyConnect with onRefresh as the result handler. A shortfall opens the moon
 * dialog, SMS or gray payment, or the store, with m_removeCallback cleared so the callback
 * survives the hide and the item dialog can reappear through justShow.
 */
using UnityEngine;
using ZalsaRix.Config;

[System.Serializable]
public class BuyState{
	public DataItem m_item;
	public int m_num;
	public System.Action<DataItem> m_callback;
}

public class UIBuyItem : MonoBehaviour {
	static UIBuyItem m_instance;
	static UIBuyItem m_moonInstance;

	public UILabel m_name;
	public GameObject m_anchor;
	public UISprite m_icon;
	public UISprite m_coinIcon;
	public UILabel m_moonTotal;
	public UILabel m_num;
	public UILabel m_skillMoonNum;
	public UILabel m_skillCoinNum;
	public UILabel m_price;
	public ShowSimpleUIEffect m_tween;

	public GameObject m_moonAnchor;
	public GameObject m_skillAnchor;
	public FlyIcon m_flyIcon;
	public UILabel m_des;
	public UILabel m_coinNum;

	public GameObject m_loadingBtn;
	public GameObject m_buyBtn;
	public UILabel m_firstChargeText;
	public GameObject m_firstChargeAnchor;
	public UILabel m_grayText;
	public bool m_removeCallback = true;
	/// <summary>
	/// BuyState here holds an item, a count and a callback, but the methods shown never read or
	/// write this field.
	/// </summary>
	BuyState m_savedState = new BuyState();
	public bool m_isBuyMoon = false;
	bool m_resumeTime = false;
	public ShowSimpleUIEffect [] m_playlist;
	public System.Action<DataItem> m_callBack = null;
	DataItem m_item;
	public int m_currentNum;
	AntiCheat m_currenPrice;
	bool m_isFly = false;
	public bool m_isShow = false;
	bool blurToLimit = false;
	public bool m_isShowBuyCoin = false;
	DataItem m_smsIapItem = null;

	public static UIBuyItem Instance{
		get{
			return m_instance;
		}
	}

	public static UIBuyItem MoonInstance{
		get{
			return m_moonInstance;
		}
	}
	/// <summary>
	/// Each object claims one of the two static slots by its m_isBuyMoon flag, but OnDestroy clears
	/// both slots.
	/// </summary>
	void Awake(){
		if(m_isBuyMoon){
			m_moonInstance = this;
		}else{
			m_instance = this;
		}
		m_anchor.SetActive(false);
		m_tween.CreateEffect();
		m_currenPrice = new AntiCheat (999999999);//最大值，不可能有买1亿个item的情况发生
		for(int i = 0; i < m_playlist.Length; i++){
			m_playlist[i].CreateEffect();
		}
	}

	public void setFlyPosition(Transform t){
		m_flyIcon.m_target = t;
		m_isFly = true;
	}

	void OnDestroy(){
		m_instance = null;
		m_moonInstance = null;
	}

	//通过购物弹出，需要刷新
	public void show(DataItem item, System.Action<DataItem> callback){
		show(item, callback, false);
	}
	
	//通过游戏消除弹出，不用刷新
	public void show(DataItem item, System.Action<DataItem> callback, int currentNum){
		m_callBack = callback;
		m_item = item;
		m_name.text = Localization.Get(item.m_name);
		m_des.text = Localization.Get(item.m_des);
		m_currentNum = currentNum;
		m_icon.spriteName = item.m_texture;
		// Both overloads freeze time, and it is restored in onHide only when a close path set
		// m_resumeTime.
		Time.timeScale = 0;
		m_resumeTime = false;
		//血月活动 提示金币匮乏的时候不显示道具统一的背景
		m_isShowBuyCoin = true;
		justShow();
	}

	//通过点击购物栏外含冰块弹出
	public void show(DataItem item, System.Action<DataItem> callback, bool needBlur){
		m_callBack = callback;
		m_item = item;
		m_name.text = Localization.Get(item.m_name);
		m_des.text = Localization.Get(item.m_des);
		m_currentNum = 1;
		m_icon.spriteName = item.m_texture;
		Time.timeScale = 0;
		m_resumeTime = false;
		//血月活动 提示金币匮乏的时候不显示道具统一的背景
		m_isShowBuyCoin = true;
		justShow();
	}

	public void justShow(){
		m_isShow = true;
		m_anchor.SetActive(true);
		m_tween.ShowEffect();
		// While the skill window is open, the skill balance block replaces the moon balance block.
		if(UISkill.Instance != null && UISkill.Instance.IsShow){
			m_moonAnchor.SetActive(false);
			m_skillAnchor.SetActive(true);
		}else{
			m_moonAnchor.SetActive(true);
			m_skillAnchor.SetActive(false);
		}
		for(int i = 0; i < m_playlist.Length; i++){
			m_playlist[i].ShowEffect();
		}
		if(m_item.m_moonPriceSafe.RealValue > 0){
			m_coinIcon.spriteName = "moon";
		}else{
			m_coinIcon.spriteName = "CoinBig";
		}
		m_coinNum.text = DataManager.Instance.Gold.ToString();
		m_moonTotal.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
		m_skillCoinNum.text = DataManager.Instance.Gold.ToString();
		m_skillMoonNum.text = m_moonTotal.text;
		refreashText();
		// blurToLimit makes sure the blur is switched on once per open and switched off once in
		// onHide, even when justShow runs again.
		if(!blurToLimit){
			CapsApplication.Singleton.BlurGameArea(true);
			blurToLimit = true;
		}
		m_removeCallback = true;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// While a user sync is running, a loading button replaces the buy button, checked every
		// frame.
		m_loadingBtn.SetActive(LoginManager.Instance.IsInSyncUser);
		m_buyBtn.SetActive(!LoginManager.Instance.IsInSyncUser);
	}

	void refreashText(){
		m_num.text = m_currentNum.ToString();
		// Stored in an AntiCheat wrapper; the total comes from DataManager for the current
		// quantity, so it may not be a plain unit price times count.
		m_currenPrice.RealValue = DataManager.Instance.getItemPrice(m_item, m_currentNum);
		m_price.text = m_currenPrice.RealValue.ToString();
		int totalMoney = DataManager.Instance.Gold;
		if (m_item.m_moonPriceSafe.RealValue > 0) {
			AntiCheat c = new AntiCheat (0);
			SaveDataInJson.Instance.readAntiCheat ("moonCoin", c, 0);
			totalMoney = c.RealValue;
		}
		Color color = totalMoney < m_currenPrice.RealValue? Color.red : Color.white;
		m_price.color = color;
		m_firstChargeAnchor.SetActive(false);
		m_grayText.gameObject.SetActive(false);
		if(totalMoney < m_currenPrice.RealValue){
			if(ZalsaRixSDK.IsEnable() && ZalsaRixSDK.Singleton.IsFunctionOpen("function_gray_pay")){
				m_grayText.gameObject.SetActive(true);
				// The gray payment offer applies only when the shortfall is at most 690;
				// m_smsIapItem is set only here, and onClickBuy's gray payment path reads that
				// value.
				bool leftValueSafe = m_currenPrice.RealValue - totalMoney <= 690;
				// The first-charge banner needs the firstCharge save value to be zero or lower.
				m_firstChargeAnchor.SetActive(leftValueSafe && SaveDataInJson.Instance.GetInt("firstCharge") <= 0);
				if(leftValueSafe){
					m_smsIapItem = UISmsGold.findSmsIap(m_currenPrice.RealValue - totalMoney);
					m_firstChargeText.text = string.Format(Localization.Get("Shop_first"), m_smsIapItem.m_coinPriceSafe.RealValue);
					ZalsarixConfig config = ZalsaRixSDK.Singleton.m_arkToZalsarix[m_smsIapItem.m_productId];
					m_grayText.text = string.Format(Localization.Get("ZalsarixBuyNum"), config.m_price, m_smsIapItem.m_coinPriceSafe.RealValue);
				}else{
					m_grayText.text = Localization.Get("ZalsarixBuyNum2");
				}
			}
		}
	}

	public void hide(){
		m_isShow = false;
		// On every close the callback receives null; after a successful buy it has already
		// received the item in onRefresh.
		if (m_callBack != null) {
			m_callBack (null);
		}
		// Closing the moon dialog reopens the item dialog unless the close came from a shortfall
		// that set m_removeCallback to false.
		if (m_isBuyMoon && m_removeCallback && m_isShowBuyCoin) {
			Instance.justShow();
		} 
		m_tween.HideEffect(onHide);
		for(int i = 0; i < m_playlist.Length; i++){
			m_playlist[i].HideEffect();
		}
	}

	DataItem computeMoonItem(out int num, int need){
		int [] nums = new int[DataManager.Instance.m_allItems.m_moonItems.Count];
		int minTotalMoon = 1000000;
		int minIndex = 0;
		for(int i = 0; i < nums.Length; i++){
			DataItem item = DataManager.Instance.m_allItems.m_moonItems[i];
			// Packs needed is need divided by pack size, rounded up and capped at 99; with need 25
			// and packs of 10 and 20, it costs 3 × 10 = 30 or 2 × 20 = 40, so the 10-pack is
			// chosen. Ties keep the earlier pack because the test is strictly less than.
			nums[i] = need/item.m_number;
			if(need > item.m_number * nums[i]){
				nums[i]++;
			}
			if(nums[i] > 99){
				nums[i] = 99;
			}
			int totalMoon = item.m_number * nums[i];
			if(totalMoon >= 0 && totalMoon < minTotalMoon){
				minTotalMoon = totalMoon;
				minIndex = i;
			}
		}
		num = nums[minIndex];
		return DataManager.Instance.m_allItems.m_moonItems[minIndex];
	}

	public void openBuyMoon(int needNum){
		int num = 0;
		DataItem item = computeMoonItem(out num, needNum);
		show(item, null, num);
	}

	//动画结束后调用，清理对GameObject的引用
	public void onHide(){
		m_anchor.SetActive(false);
		// A shortfall hide keeps the callback and fly target, so the item dialog can reopen and
		// still deliver its result.
		if(m_removeCallback){
			m_callBack = null;
			m_isFly = false;
		}
		if(m_resumeTime){
			Time.timeScale = 1;
		}
		if(blurToLimit){
			CapsApplication.Singleton.BlurGameArea(false);
			blurToLimit = false;
		}
	}

	//关闭道具提示框
	public void onClose(){
		m_resumeTime = true;
		hide();
	}

	public void onClickAdd(){
		// The quantity stays between 1 and 99, and each change recomputes price and colors.
		if(m_currentNum >= 99){
			return;
		}
		m_currentNum ++;
		refreashText();
	}
	
	public void onClickSub(){
		if(m_currentNum <= 1){
			return;
		}
		m_currentNum --;
		refreashText();
	}

	//点击购买按钮，或者月亮石购买成功之后回调
	void onRefresh(bool success){
		if(success){
			// Ids that contain MoonScrap report 1 to the player model, and every other id reports
			// -1.
			if(m_item.m_id.Contains("MoonScrap")){
				PlayerModel.mInstance.OnBuyItem(1);
			}else{
				PlayerModel.mInstance.OnBuyItem(-1);
			}

			if(m_callBack != null){
				m_callBack(m_item);
			}
			// The fly icon runs only when setFlyPosition gave it a target since the last removing
			// hide.
			if(m_isFly){
				m_flyIcon.GetComponent<UISprite>().spriteName = m_item.m_texture;
				m_flyIcon.startFly();
			}
			SaveDataInJson.Instance.SaveFile("ArkEncodingData");
			//买道具统计
			TalkingDataGASDK.PurchaseLog(m_name.text,System.Convert.ToInt32(m_num.text),System.Convert.ToDouble(m_currenPrice.RealValue));
			//买道具日志
			Debug.Log ("购买道具的名称:" + m_name.text + ", 购买道具的数量:" + m_num.text +", 消耗的数量(金币或月亮石):" + m_currenPrice.RealValue.ToString());
			hide();
		}
	}

	public void onBuyGoldBySms(object [] datas){
		m_resumeTime = true;
		// The datas argument is ignored; the purchase is retried through UIBuyConnect with the
		// current item and quantity.
		UIBuyConnect.Instance.show(m_item.m_texture, m_item.m_id, m_currentNum, onRefresh);
	}

	//点击购买按钮
	public void onClickBuy(){
		if(!m_isShow){
			return;
		}
		// Owned plus chosen may not exceed 99; owning 95 and choosing 5 gives 100, which shows the
		// limit popup.
		if(m_currentNum + DataManager.Instance.getItemNumber(m_item.m_id) > 99){
			UIPopup.Instance.show("buy_item_number_limit", false, null);
			return;
		}
		int totalMoney = DataManager.Instance.Gold;
		if(m_item.m_moonPriceSafe.RealValue > 0){
			totalMoney = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0);
		}
		if(totalMoney >= m_currenPrice.RealValue){//如果现有的金币大于总价
			//点击连接之后，会刷新连接界面，这是必须的，所以，需要在刷新界面的时候隐藏道具框，这就需要hide可以回调，点击关闭的时候既要恢复时间，还要清空。
			m_resumeTime = true;
			UIBuyConnect.Instance.show(m_item.m_texture, m_item.m_id, m_currentNum, onRefresh);
		}else{
			m_removeCallback = false;
			if(!m_isBuyMoon && m_item.m_moonPriceSafe.RealValue > 0){
				// On the item dialog a moon-priced item opens the moon dialog for the exact
				// shortfall; the moon dialog itself never takes this branch.
				MoonInstance.openBuyMoon(m_currenPrice.RealValue - totalMoney);
			}else{
				// These global hooks let the payment flows reopen this dialog on cancel and
				// reprice it after a purchase.
				GlobalVars.OnCancelFunc = justShow;//购买界面取消的时候，道具界面会出来
				GlobalVars.OnPurchaseFunc = refreashText;//购买成功的时候，回到道具界面
				if(ZalsaRixSDK.IsEnable() && m_currenPrice.RealValue - totalMoney <= 690){
					if(ZalsaRixSDK.Singleton.IsFunctionOpen("function_gray_pay")){
						ZalsarixConfig config = ZalsaRixSDK.Singleton.m_arkToZalsarix[m_smsIapItem.m_productId];
						ZalsaRixSDK.Singleton.Pay(config.m_goodId, ZalsaRixSDK.PayType.SMS, onGrayPayResult);
					}else{
						UISmsGold.Callback callback = onBuyGoldBySms;
						UISmsGold.Instance.show(m_currenPrice.RealValue - totalMoney, m_item.m_id, m_currentNum, new []{(object)callback});
					}
				}else if(Publisher.IsEnable()){
					if(Publisher.Instance.IsShowGamePayView()){
						UIStorePanel.Instance.show();
					}
				}else{
					UIStorePanel.Instance.show();
				}

			}
			hide();
		}
	}

	void onGrayPayResult(bool result){
		// Always reopens the item dialog first. On success, the coin amount is doubled when no
		// first charge is recorded, so a 100-coin pack gives 200 the first time and 100 after
		// that, and then the purchase runs.
		GlobalVars.OnCancelFunc();
		if(result){
			int extraMoney = 2;
			if(SaveDataInJson.Instance.GetInt("firstCharge") > 0){
				extraMoney = 1;
			}
			int coin = m_smsIapItem.m_coinPriceSafe.RealValue * extraMoney;
			DataManager.Instance.addGold(coin);
			DataManager.Instance.addLocalGold(coin);
			SaveDataInJson.Instance.SetInt("firstCharge", 1);
			SaveDataInJson.Instance.SaveFile("ArkEncodingData");//存储到本地  防止作弊
			GlobalVars.OnPurchaseFunc();
			m_resumeTime = true;
			UIBuyConnect.Instance.show(m_item.m_texture, m_item.m_id, m_currentNum, onRefresh);
		}
	}
}
