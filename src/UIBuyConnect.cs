/*
 * Shows the connect-and-buy dialog. show records the purchase request and checks reachability:
 * with no network it shows the failure view at once, otherwise it shows loading and calls connect,
 * which logs in when needed and then goes to onLoginIn. onLoginIn buys hearts through buyHeart and
 * any other id through startBuy, and both report to onBuy. A success calls onClick straight away,
 * while a failure leaves the failure view up until the player clicks; onClick passes m_isSuccess
 * to the stored callback and then hides.
 */
using UnityEngine;

public class UIBuyConnect : MonoBehaviour {
	public GameObject m_anchor;
	public ShowSimpleUIEffect m_tween;
	public UILabel m_text;

	public GameObject m_loading;
	public GameObject m_finish;
	public UISprite m_icon;
	public GameObject m_slash;

	static UIBuyConnect m_instance;

	string m_buyId;
	int m_num;
	System.Action<bool> m_onFinish;
	/// <summary>
	/// Reset on each show, so a click on a failure or no-network view reports false to the
	/// callback.
	/// </summary>
	bool m_isSuccess = false;
	int m_extra;
	bool m_needDiscount;
	public static UIBuyConnect Instance{
		get{
			return m_instance;
		}
	}
	// Use this for initialization
	void Awake () {
		m_instance = this;
		m_tween.CreateEffect();
		m_anchor.SetActive(false);
	}

	void Start(){
	}
	// Update is called once per frame
	void Update () {
	
	}

	public void show(string sprite, string buyId, int num, System.Action<bool> finish, int extra = 0, bool needDiscount = false){
		m_buyId = buyId;
		m_num = num;
		m_anchor.SetActive(true);
		m_tween.ShowEffect();
		m_onFinish = finish;
		m_isSuccess = false;
		m_extra = extra;
		m_needDiscount = needDiscount;
		Debug.Log("internet " + Application.internetReachability);
		if(Application.internetReachability == NetworkReachability.NotReachable){
			showNoNet();
		}else{
			showLoading(sprite);
		}
	}

	void OnDestroy(){
		m_instance = null;
	}

	public void hide(){
		// The callback is dropped before the close tween, so it cannot be called twice for one
		// show.
		m_onFinish = null;
		m_tween.HideEffect(doHide);
	}

	void doHide(){
		m_anchor.SetActive(false);
	}

	void connect(){
		if(LoginManager.Instance.IsKiiLogin){
			onLoginIn(true);
		}else{
			LoginManager.Instance.loginKii(onLoginIn);
		}
	}

	void onLoginIn(bool success){
		if(success){
			if(m_buyId == "heart"){
				// For hearts the item count is not sent; a count of zero is passed only as the
				// last flag.
				LoginManager.Instance.buyHeart(onBuy, m_needDiscount, true, m_num == 0);
			}else{
				LoginManager.Instance.startBuy(m_buyId, m_num, onBuy, m_extra, m_needDiscount);
			}
		}else{
			showFinish(false);
		}
	}

	void onBuy(bool success){
		m_isSuccess = success;
		if(success){
			onClick();
		}else{
			showFinish(false);
		}
	}

	public void showNoNet(){
		m_loading.SetActive(false);
		m_finish.SetActive(true);
		m_slash.SetActive(true);
		m_icon.spriteName = "Failure_connect";
		m_text.text = Localization.Get("Failure_Lnternet");
	}

	void showLoading(string sprite){
		m_loading.SetActive(true);
		m_finish.SetActive(false);
		m_icon.spriteName = sprite;
		m_text.text = Localization.Get("login_wating");
		connect();
	}

	void showFinish(bool isSuccess){
		m_loading.SetActive(false);
		m_finish.SetActive(true);
		m_slash.SetActive(!isSuccess);
		if(!isSuccess){
			m_icon.spriteName = "Failure_connect_item";
		}
		// On failure the failure text is shown; the icon is changed only on failure and keeps the
		// item sprite on success.
		m_text.text = Localization.Get(isSuccess? string.Empty : "Failure_connect");
	}

	//click的回调函数
	public void onClick(){
		if(m_onFinish != null){
			m_onFinish(m_isSuccess);
		}
		hide();
	}
}
