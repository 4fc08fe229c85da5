/*
 * Drives the achievement list window: Start builds one list cell per active achievement target,
 * keeping m_displayList and m_cells as parallel lists where cell i shows entry i. show sorts the
 * entries and re-runs setup on each cell by index, so the cells always follow the sorted order,
 * then resets the scroll and optionally jumps to PointCell. refresh re-runs setup without
 * re-sorting, and resortDisplay only reorders the data until the next refresh or show. IsShow
 * guards show and hide, and hide finishes through doHide once the close tween ends. A static
 * Instance is set in Start and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAchivePanel : MonoBehaviour {
	static UIAchivePanel m_instance;

	public GameObject m_cellPrefab;
	public GameObject m_scroll;
	public GameObject m_anchor;
	public ShowSimpleUIEffect m_tween;

	public GameObject m_loading;
	public GameObject m_list;

	public Transform m_moonPos;
	public UILabel m_moonNum;
	public UIPanel m_dragPanel;

	public GameObject m_moonAnchor;
	public ShowSimpleUIEffect m_moonTween;

	public FlyIcon m_flyGold;
	public UISprite m_flyTexture;
	public TweenPosition m_flyTween;

	public GameObject m_failAnchor;
	public GameObject m_loadingAnchor;

	public Transform m_coinPos;
	public Transform m_heartPos;
	/// <summary>
	/// Packs two saved values rather than a point: x holds the drag panel's starting local y and y
	/// holds its starting clip offset y, both read in Start.
	/// </summary>
	Vector2 m_gridStartPos;
	List<AchiveState> m_displayList = new List<AchiveState>();
	List<UIAchiveCell> m_cells = new List<UIAchiveCell>();
	public UIGrid m_grid;

	public static UIAchivePanel Instance {
		get {
			return m_instance;
		}
	}

	/// <summary>
	/// AchievementType.max means no cell is pointed at; show only scrolls when another value is
	/// set, and hide resets it.
	/// </summary>
	public AchievementType PointCell {
		get;
		set;
	}

	public bool IsShow {
		get;
		set;
	}

	/// <summary>
	/// Switches between the loading view and the list, and always restores the loading anchor over
	/// the failure anchor, which reverses syncFail.
	/// </summary>
	public void setLoadingVisible(bool visible){
		m_loading.SetActive(visible);
		m_list.SetActive(!visible);
		m_loadingAnchor.SetActive(true);
		m_failAnchor.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
		m_instance = this;
		m_tween.CreateEffect();
		m_anchor.SetActive(false);
		// Groups are refreshed before the loop so each m_isActive check sees current data; a
		// target whose type has no group makes the dictionary lookup throw.
		DataManager.Instance.m_achives.RefreshEnable();
		foreach(AchiveState achive in DataManager.Instance.m_achiveTarget.Values){
			AchiveGroup group = DataManager.Instance.m_achives.m_dict[achive.m_type];
			if(group.m_isActive){
				m_displayList.Add(achive);
				GameObject cell = GameObject.Instantiate(m_cellPrefab) as GameObject;
				cell.transform.parent = m_grid.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localPosition = Vector3.zero;
				UIAchiveCell comp = cell.GetComponent<UIAchiveCell>();
				m_cells.Add(comp);
				// Forwards the cell's drag events to the scroll object so dragging a cell scrolls
				// the list.
				comp.m_forwardEvent.target = m_scroll;
			}
		}
		// Cells were all placed at zero; the grid lays them out on its next update.
		m_grid.repositionNow = true;
		m_gridStartPos.x = m_dragPanel.transform.localPosition.y;
		m_gridStartPos.y = m_dragPanel.clipOffset.y;
		PointCell = AchievementType.max;
		m_moonAnchor.SetActive(false);
		m_moonTween.CreateEffect();
	}

	/// <summary>
	/// 进入成就首页时指引到type的位置
	/// </summary>
	/// <param name="type">Type.</param>
	public void pointToCell(AchievementType type){
		// If the type is not in the list, index stays 0 and the first cell gets the hand; m_cells
		// must not be empty.
		int index = 0;
		for(int i = 0; i < m_displayList.Count; i++){
			if(m_displayList[i].m_type == type){
				index = i;
				break;
			}
		}
		m_cells[index].m_hand.SetActive(true);
		// Clamping to Count - 4 keeps the last screen full instead of scrolling past the end; with
		// 10 items and index 8 the scroll stops at row 6. With fewer than 4 items it stays at 0.
		index = Mathf.Max(Mathf.Min(index, m_displayList.Count - 4), 0);
		Vector3 pos = m_dragPanel.transform.localPosition;
		// Moving the panel up by index rows while moving the clip offset down by the same amount
		// scrolls the content without moving the visible window; with cellHeight 150 and index 3
		// both change by 450.
		pos.y = m_gridStartPos.x + index * m_grid.cellHeight;
		m_dragPanel.transform.localPosition = pos;
		Vector2 offset = m_dragPanel.clipOffset;
		offset.y = m_gridStartPos.y - index * m_grid.cellHeight;
		m_dragPanel.clipOffset = offset;
	}

	/// <summary>
	/// 网络错误
	/// </summary>
	public void syncFail(){
		m_loadingAnchor.SetActive(false);
		m_failAnchor.SetActive(true);
	}

	/// <summary>
	/// 重试
	/// </summary>
	public void onRetry(){
		// Logs in again with the heart window's handler as the callback and returns the view to
		// its loading state.
		UIMapHeart heart = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
		LoginManager.Instance.loginKii(heart.onShowArchivement);
		m_loadingAnchor.SetActive(true);
		m_failAnchor.SetActive(false);
	}

	/// <summary>
	/// 按已完成在上，正在完成其次，未开始其后排序
	/// </summary>
	/// <returns>The <see cref="System.Int32"/>.</returns>
	/// <param name="l">lift变量.</param>
	/// <param name="r">right变量.</param>
	int sort(AchiveState l, AchiveState r){
		// Entries with a higher m_state come first, because r minus l is negative when l is
		// larger; equal states fall back to the group's m_order ascending.
		if(l.m_state == r.m_state){
			AchiveGroup l_ = DataManager.Instance.m_achives.m_dict[l.m_type];
			AchiveGroup r_ = DataManager.Instance.m_achives.m_dict[r.m_type];
			return l_.m_order - r_.m_order;
		}
		return r.m_state - l.m_state;
	}

	/// <summary>
	/// 从kii同步之后，成就列表的重新排序
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void onReceiveAchive(bool success){
		UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
		wait.HideWindow();
		// Success re-runs setup in the current order without sorting; failure shows a one-button
		// message box.
		if(success){
			refresh();
		}else{
			UIMessageBox messageBox = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
			messageBox.SetString(Localization.Get("connect_Failure"));
			messageBox.setBtnNumber(1);
			messageBox.ShowWindow();
		}
	}

	void OnDestroy(){
		m_instance = null;
	}

	/// <summary>
	/// 显示成就列表
	/// </summary>
	public void show(){
		if(!gameObject.activeSelf){
			gameObject.SetActive(true);
		}
		// Runs on every call, even when the window is already showing and the rest is skipped.
		DataManager.Instance.addBanTip(0);
		if(IsShow){
			return;
		}
		CapsApplication.Singleton.BlurGameArea(true);
		m_moonAnchor.SetActive(true);
		m_moonTween.ShowEffect();
		m_displayList.Sort(sort);
		// The scroll is reset to its start before pointToCell, so pointing always measures from
		// the first row.
		Vector3 pos = m_dragPanel.transform.localPosition;
		pos.y = m_gridStartPos.x ;
		m_dragPanel.transform.localPosition = pos;
		Vector2 offset = m_dragPanel.clipOffset;
		offset.y = m_gridStartPos.y;
		m_moonNum.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
		m_dragPanel.clipOffset = offset;
		// The coin and heart targets are fetched again on each show from the heart window's
		// StoreBtn and HeartBtn, so fly can compare against the current store button.
		m_coinPos = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().GetChildComponent<UIButton>("StoreBtn").transform;
		m_heartPos = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().GetChildComponent<UIButton>("HeartBtn").transform;
		m_anchor.SetActive(true);
		IsShow = true;
		m_tween.ShowEffect();
		m_displayList.Sort(sort);
		// Cell i is rebuilt for the sorted entry i, and every hand marker is cleared before
		// pointToCell may turn one on.
		for(var i = 0; i < m_displayList.Count; i++){
			m_cells[i].setup(m_displayList[i].m_type);
			m_cells[i].m_hand.SetActive(false);
		}
		if(PointCell != AchievementType.max){
			pointToCell(PointCell);
		}
	}

	/// <summary>
	/// 从领取成就后，需要重新排序
	/// </summary>
	public void resortDisplay(){
		m_displayList.Sort(sort);
	}

	/// <summary>
	/// 创建我自己写的优雅的飞行组件
	/// </summary>
	/// <param name="from">起始点</param>
	/// <param name="to">目标点</param>
	/// <param name="sprite">飞行图标名</param>
	public void fly(Transform from, Transform to, string sprite){
		// The icon's home is "to"; it flies there from "from" (m_fromTarget is set in the view).
		m_flyGold.m_target = from;
		m_flyGold.transform.position = to.position;
		// The tween's end point is the icon's local position after it is placed at to, so it
		// records that spot before the flight begins.
		m_flyTween.to = m_flyGold.transform.localPosition;
		m_flyTexture.spriteName = sprite;
		m_flyTexture.MakePixelPerfect();
		if(GlobalVars.UseSFX){
			// The moonCoin sound plays only when the destination is the store button fetched in
			// show; any other destination plays Button.
			AudioController.Play(to == m_coinPos? "moonCoin" : "Button");
		}
		m_flyGold.m_finishCallback = onFlyFinish;
		m_flyGold.startFly();
	}

	/// <summary>
	/// 领月亮石飞行完成后，刷新数据
	/// </summary>
	public void onFlyFinish(){
		// Lifts the heart window's refresh block before asking it to refresh the achievement
		// count, then updates the moon total from saved data.
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = false;
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().refreshAchiveNum();
		m_moonNum.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
	}

	/// <summary>
	/// 刷新
	/// </summary>
	public void refresh(){
		for(var i = 0; i < m_displayList.Count; i++){
			m_cells[i].setup(m_displayList[i].m_type);
		}
	}

	/// <summary>
	/// 隐藏成就界面
	/// </summary>
	public void hide(){
		if(!IsShow){
			return;
		}
		IsShow = false;
		// IsShow is cleared first so a second hide during the tween returns early; the anchors
		// stay active until the tween calls doHide.
		CapsApplication.Singleton.BlurGameArea(false);
		m_tween.HideEffect(doHide);
		m_moonTween.HideEffect();
		PointCell = AchievementType.max;
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
	}

	public void doHide(){
		// Also clears the heart window's refresh block, so counts can update after the window
		// closes even without a flight.
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = false;
		m_anchor.SetActive(false);
		IsShow = false;
		m_moonAnchor.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
