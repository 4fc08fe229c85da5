/*
 * Builds the scene's UI windows at start, runs the back-key handling, and switches between the map
 * and gameplay; a second class drives a 3D map whose camera moves only along local z.
 * MainSceneState forwards Update and FixedUpdate to a GameState only while GlobalVars.CurAppFlow
 * is Game. StartGame and EndGame flip between modes by toggling GameRay and a cached list of map
 * panels. Map3D turns drags and MoveTo calls into a clamped target z that its Update eases toward,
 * and recomputes fog from that z. Its taps raycast from the map camera and dispatch on the hit
 * object's name.
 */
using System;
using UnityEngine;

public class MainSceneState : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so code reaching it after the scene object is
    /// destroyed gets null.
    /// </summary>
    public static MainSceneState Instance;
    /// <summary>
    /// Created in Start after DoInitState has built the windows; Update, FixedUpdate and the Game
    /// branch of OnBackKey forward to it.
    /// </summary>
    private GameState mGameState;

    /// <summary>
    /// Built on the first StartGame call and reused afterwards, so panel instances replaced later
    /// are not picked up. A null instance captured here stays in the list and is skipped by both
    /// loops.
    /// </summary>
    System.Collections.Generic.List<MonoBehaviour> mDisablePanels;

    public MainSceneState()
    {
    }

    /// <summary>
    /// Awake runs before any Start, so other objects can reach Instance from their own Start.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Windows are created before GameState is constructed, and the daily cloud check runs
        // between the two.
        DoInitState();
        //----------雲端寶箱-----------
        UICloudsDropItems.checkEveryDayGoldCloud();
        mGameState = new GameState();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void DoInitState()
    {
        float tmpTicker1 = Time.realtimeSinceStartup;

        UIMainMenu tmpMainMenu = UIWindowManager.Singleton.CreateWindow<UIMainMenu>(UIWindowManager.Anchor.BottomLeft, false, false);
        UIStageInfo tmpStageInfo = UIWindowManager.Singleton.CreateWindow<UIStageInfo>(UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBuying", UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIFriendStageInfo>(UIWindowManager.Anchor.Bottom, false, true);
        UIWindowManager.Singleton.CreateWindow<UIMapHeart>(UIWindowManager.Anchor.TopLeft, false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIServerNotice", UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIMessageBox>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIPurchaseNotEnoughMoney>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIHowToPlay>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIWait>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>(false, true);
        UIWindowManager.Singleton.CreateWindow<UINoMoreHearts>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIVIP>(false, true);

        // The background window is the only one shown immediately. The background controller then
        // picks the art for the current stage number.
        UIWindow prefab_bg = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIGameBackground", UIWindowManager.Anchor.Center, true, false);
        prefab_bg.ShowWindow();
        GameBgController.Instance.changeBg(GlobalVars.CurStageNum);

        UIGameBottom tmpGameBottom = UIWindowManager.Singleton.CreateWindow<UIGameBottom>(UIWindowManager.Anchor.Bottom, false, true);
        UIGameHead tmpGameHead = UIWindowManager.Singleton.CreateWindow<UIGameHead>(UIWindowManager.Anchor.Top, false, true);
        UIDialog tmpDialog = UIWindowManager.Singleton.CreateWindow<UIDialog>(UIWindowManager.Anchor.Bottom, false, true);
        UIWindowManager.Singleton.CreateWindow<UIGameEnd>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIStageTarget>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIRetry>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIPurchaseNoTarget>(UIWindowManager.Anchor.Bottom, false, true);
        UIWindowManager.Singleton.CreateWindow<UIPurchaseTarget>(UIWindowManager.Anchor.Bottom, false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBloomingTime", UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UICombo", UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBloomingtimeeffect", UIWindowManager.Anchor.Center, false, true);
        //技能出現即時性動畫
        UIWindowManager.Singleton.CreateWindow<UISkillEffect>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFlowerPower", UIWindowManager.Anchor.Center, true, true);
        UIWindowManager.Singleton.CreateWindow<UIMoonScrapFTUE>(UIWindowManager.Anchor.Center, false, true);
        // The FTUE window is created and hidden at once, so it starts out not shown.
        UIWindowManager.Singleton.CreateWindow<UIFTUE>(UIWindowManager.Anchor.Center, false, false).HideWindow();
        // The VIP popup is considered only when VIP is available and the previous scene was
        // "main". It opens if a sale popup is due, or if the player has a VIP level above zero and
        // has not yet collected the daily awards.
        if (VIP.IsAvailable() && CapsAppLaugher.Instance.m_preScene == "main")
        {
            if (VIP.Singleton.IsPopupSale() || (VIP.Singleton.GetCurrentLevel() > 0 && !VIP.Singleton.IsGotDailyAwards()))
            {
                UIWindowManager.Singleton.GetUIWindow<UIVIP>().PopSale(true);
            }
        }


        //==================================================
        if (GlobalVars.UseKiiCloud == true)
        {
            // The list is cleared first so a repeated DoInitState rebuilds it instead of adding to
            // the earlier entries.
            GlobalVars.m_activityItems.Clear();

            // Reads up to three slots, 0 to 2, and stops at the first slot with no start-date key.
            // If slots 0 and 2 exist but 1 is missing, only slot 0 is loaded. A stored date that
            // Convert.ToDateTime cannot parse throws, ending DoInitState before the music starts.
            for (int i = 0; i < 3; i++)
            {
                ActivityItem customItem = new ActivityItem();
                if (!PlayerPrefs.HasKey("ActivityStartDate" + i.ToString()))
                    break;
                customItem.StartDate = Convert.ToDateTime(PlayerPrefs.GetString("ActivityStartDate" + i.ToString()));
                customItem.EndDate = Convert.ToDateTime(PlayerPrefs.GetString("ActivityEndDate" + i.ToString()));
                customItem.Name = PlayerPrefs.GetString("ActivityName" + i.ToString());
                GlobalVars.m_activityItems.Add(customItem.Name, customItem);
            }
        }

        AudioController.PlayMusic("mainMap");
    }

    public void Update()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.Game)
        {
            mGameState.Update();
        }

        // GetKeyUp fires once on release. While the wait window is shown the press is ignored, so
        // back cannot dismiss anything during a wait.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (UIWindowManager.Singleton.GetUIWindow<UIWait>().m_isShow)
            {
                return;
            }
            OnBackKey();
        }
    }

    private void FixedUpdate()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.Game && mGameState != null)
        {
            mGameState.FixedUpdate();
        }
    }

    /// <summary>
    /// On the map, panels are checked in a fixed priority order; the first visible one is closed
    /// and the method returns, so one press closes at most one panel. If nothing is open, the quit
    /// confirmation is shown. If it is already visible, it is hidden instead, so repeated presses
    /// toggle it. In gameplay the key goes to GameState.
    /// </summary>
    public void OnBackKey()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.Map)
        {
            if (UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>() != null && UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>().Visible)
            {
                UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>().OnClose();
                return;
            }

            if ((UIInvitePopup.Instance != null) && (UIInvitePopup.Instance).IsShow)
            {
                UIInvitePopup.Instance.onClose();
                return;
            }
            if (GlobalVars.CurAppFlow == TAppFlow.Map)
            {
                // During the map tutorial the back key does nothing at all.
                if (GlobalVars.InMapFTUE)
                {
                    return;
                }
                if (UIMaxHeartPop.Instance.IsShow)
                {
                    UIMaxHeartPop.Instance.close();
                    return;
                }
                if (UISkill.Instance.IsShow)
                {
                    UISkill.Instance.hide();
                    return;
                }
                if (UIStorePanel.Instance.IsShow)
                {
                    UIStorePanel.Instance.onClose();
                    return;
                }
                if (UIWindowManager.Singleton.GetUIWindow<UIPurchaseNotEnoughMoney>().Visible)
                {
                    UIWindowManager.Singleton.GetUIWindow<UIPurchaseNotEnoughMoney>().OnCloseBtn();
                    return;
                }
                if (UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().Visible)
                {
                    UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().Close();
                    return;
                }
                if (UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>() != null && UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>().Visible)
                {
                    UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>().OnCloseBtn();
                    return;
                }
                if (UIAchivePanel.Instance.IsShow)
                {
                    UIAchivePanel.Instance.hide();
                    return;
                }
                // Closing stage info also moves the camera back out and restores the main menu,
                // undoing what opening the stage info set up.
                if (UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().Visible)
                {
                    MapController.Instance.Map.CameraMove(false);
                    UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().HideWindow();
                    UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
                    return;
                }
                // A visible message box swallows the key without closing, so it must be dismissed
                // through its own buttons.
                if (UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().Visible)
                {
                    return;
                }
                if (UIBuyItem.Instance.m_isShow)
                {
                    UIBuyItem.Instance.onClose();
                    return;
                }
                if (UIInventory.Instance.m_isShow)
                {
                    UIInventory.Instance.hide();
                    return;
                }
                if (UIUnlockStage.Instance.m_searchPanel.m_isShow)
                {
                    UIUnlockStage.Instance.m_searchPanel.onClickClose();
                    return;
                }
                if (UIUnlockStage.Instance.m_isShow)
                {
                    UIUnlockStage.Instance.onClose();
                    return;
                }
                var reportWindow = UIWindowManager.Singleton.GetUIWindow("UIReport");
                if (reportWindow != null && reportWindow.Visible)
                {
                    reportWindow.HideWindow();
                    return;
                }
                var vipWindow = UIWindowManager.Singleton.GetUIWindow<UIVIP>();
                if (vipWindow != null && vipWindow.Visible)
                {
                    vipWindow.OnClose();
                    return;
                }
                var settingWindow = UIWindowManager.Singleton.GetUIWindow<UISetting>();
                if (settingWindow != null && settingWindow.Visible)
                {
                    settingWindow.HideWindow();
                    return;
                }
                if (UIGift.Instance != null && UIGift.Instance.IsVisible())
                {
                    UIGift.Instance.hide();
                    return;
                }
                if (UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().Visible)
                {
                    UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().HideWindow();
                    return;
                }
            }

            UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().ShowWindow();
        }
        else if (GlobalVars.CurAppFlow == TAppFlow.Game)
        {
            mGameState.OnBackKey();
        }
    }

    /// <summary>
    /// Turns on the gameplay raycaster, initialises the game state, then deactivates every captured
    /// map panel. A panel stays inactive until EndGame reactivates it.
    /// </summary>
    public void StartGame()
    {
        GameRay.Instance.gameObject.SetActive(true);

        mGameState.DoInitState();

        if (mDisablePanels == null)
        {
            mDisablePanels = new System.Collections.Generic.List<MonoBehaviour>();
            mDisablePanels.AddRange(new MonoBehaviour[] {
                UIInventory.Instance,
                UISkill.Instance,
                UIPopup.Instance,
                UIStorePanel.Instance,
                UIPlayerLevelUp.Instance,
                UIUnlockItem.Instance,
                UIAskFriends.Instance,
                UIUnlockStage.Instance,
                UIInvitePopup.Instance,
                UIMapAnim.Instance,
                UIAchivePanel.Instance,
                UISkillConnect.Instance,
                UIGift.Instance,
                UIPromo.Instance
            });
        }
        foreach (var panel in mDisablePanels)
        {
            if (panel != null)
            {
                panel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reverses StartGame: the raycaster goes off, the player leaves the stage, and the flow
    /// returns to Map before the panels are reactivated. Then the map camera is moved back out if a
    /// map exists.
    /// </summary>
    public void EndGame()
    {
        GameRay.Instance.gameObject.SetActive(false);
        PlayerModel.mInstance.OnExitStage();

        GlobalVars.CurAppFlow = TAppFlow.Map;

        if (mDisablePanels != null)
        {
            foreach (var panel in mDisablePanels)
            {
                if (panel != null)
                {
                    panel.gameObject.SetActive(true);
                }
            }
        }

        if (MapController.Instance != null)
        {
            MapController.Instance.Map.CameraMove(false);
        }
    }
}
/// <summary>
/// MapImplement backed by scene objects found by name. Camera position is held as a single z value
/// between CAMERA_NEAREST and 3666.
/// </summary>
public class Map3D : MapImplement
{
    /// <summary>
    /// Lower bound for the camera target's local z. The upper bound 3666 is written out in MoveTo,
    /// clampZ and OnDrag.
    /// </summary>
    private const int CAMERA_NEAREST = 48;
    private Camera m_camera;
    private Transform cameraTarget;
    private Transform stageBtnsTrans;
    private GameObject m_map3DObj;
    /// <summary>
    /// One-based stage number parsed from the tapped button name, e.g. "Stage12" gives 12.
    /// </summary>
    private int m_curClickStageNumber;
    private int m_curClickFriendList;
    private bool m_bBlocked;
    private GameObject m_baseStageObject;
    private GameObject m_baseStoryStageObject;
    private bool m_bIsShown;
    private UIWindow.WindowEffectFinished m_clickStageFunc;
    private UIWindow.WindowEffectFinished m_clickFriendListFunc;
    /// <summary>
    /// Latched true during a drag once vertical movement exceeds 2 pixels; OnTap ignores taps while
    /// it is set.
    /// </summary>
    private bool m_isDragHold = false;

    /// <summary>
    /// Z value the camera target eases toward in Update; drags and MoveTo change this rather than
    /// the camera directly.
    /// </summary>
    private float m_targetZ = 61;

    private Animator mWinmillAnimator;

    /// <summary>
    /// Whether the camera is currently tweened in; CameraMove ignores a request for the state it is
    /// already in.
    /// </summary>
    private bool mIsIn = false;

    /// <summary>
    /// Looks up its scene objects by name when constructed. Unity's GameObject.Find returns only
    /// active objects, so these must exist and be active at that time. The ones dereferenced here
    /// throw if missing.
    /// </summary>
    public Map3D ()
    {
        m_map3DObj = GameObject.Find ("Map3D");
        cameraTarget = GameObject.Find ("CameraTarget").gameObject.transform;
        stageBtnsTrans = GameObject.Find ("StageObjs").gameObject.transform;
        m_camera = GameObject.Find ("Camera3D").GetComponent <Camera> ();
        m_baseStageObject = GameObject.Find ("StageObj");
        m_baseStoryStageObject = GameObject.Find ("StoryStageObj");
        mWinmillAnimator = GameObject.Find ("mission01_windmill2").GetComponent <Animator> ();
    }

    #region MapImplement interface

    void MapImplement.SetStageClickFunc (UIWindow.WindowEffectFinished clickFunc)
    {
        m_clickStageFunc = clickFunc;
    }

    void MapImplement.MoveTo (Vector3 pos)
    {
        // Clamps to the same range as clampZ, e.g. 4000 becomes 3666 and 10 becomes 48. It then
        // places the camera target at once as well as setting the target, so there is no easing.
        float z = pos.z;
        if (z > 3666)
        {
            z = 3666;
        }
        if (z < CAMERA_NEAREST)
        {
            z = CAMERA_NEAREST;
        }
        m_targetZ = z;
        cameraTarget.LocalPositionZ (m_targetZ);
    }

    void MapImplement.FindBtn (int index, out Transform trans)
    {
        // Index is zero-based, while button children are named from one, so index 0 finds
        // "Stage1".
        trans = stageBtnsTrans.Find ("Stage" + (index + 1));
        GameObject stageObj = null;
        bool isStoryStage = false;
        // Stage 0 reuses the template object itself; later stages get clones. Index 0 therefore
        // always uses the ordinary stage template, even if its type is 5.
        if (index != 0)
        {
            // Stage type 5 marks a story stage, which uses the story template and the story
            // position offset.
            if (CapsConfig.StageTypeArray [index] == 5)
            {
                stageObj = UnityEngine.Object.Instantiate (m_baseStoryStageObject) as GameObject;
                isStoryStage = true;
            }
            else
            {
                stageObj = UnityEngine.Object.Instantiate (m_baseStageObject) as GameObject;
            }
            stageObj.transform.parent = trans;
            stageObj.transform.localRotation = new Quaternion ();
            // Renamed so RefreshButton can find it with trans.Find("StageObj"). Unity would
            // otherwise name a clone with a "(Clone)" suffix.
            stageObj.name = "StageObj";
        }
        else
        {
            stageObj = m_baseStageObject;
        }
        stageObj.transform.localPosition = isStoryStage ? MapController.Instance.m_storyStagePos : MapController.Instance.m_stagePos;
        stageObj.transform.localScale = MapController.Instance.m_stageScale;
    }

    void MapImplement.FindHead (out Transform trans)
    {
        trans = UIToolkits.FindChild (m_map3DObj.transform, "HeadObj").gameObject.transform;
    }

	void MapImplement.ShowMap ()
	{
		m_bIsShown = true;
		m_map3DObj.SetActive (true);
		// Fog is applied on show so it is correct before the first Update.
		UpdateFog ();
    }

    void MapImplement.HideMap ()
    {
        m_bIsShown = false;
        m_map3DObj.SetActive (false);         
        // Hiding the map also turns global fog off, because the map's fog settings are scene-wide
        // render settings.
        RenderSettings.fog = false;
    }

	bool MapImplement.IsShown ()
	{
		return m_bIsShown;
	}

	/// <summary>
	/// Fog is refreshed every frame, even during animation or head movement, but camera easing is
	/// skipped in those states. Lerp with t = deltaTime * 5 closes about 8% of the gap per frame at
	/// 60 fps. Moving from 61 toward 161, the first frame reaches about 69.3.
	/// </summary>
	void MapImplement.Update ()
	{
		UpdateFog();

        if(MapController.Instance.CurState == MapState.animation || MapController.Instance.CurState == MapState.headMove)
        {
            return ;
        }

        cameraTarget.LocalPositionZ(Mathf.Lerp(cameraTarget.localPosition.z, m_targetZ, Time.deltaTime * 5f));
		freshTime -=Time.deltaTime;
		if (freshTime < 0)
		{
			freshTime = 1;
		}
	}

	int MapImplement.GetClickedStage ()
	{
		return m_curClickStageNumber;
	}

	int MapImplement.GetClickedFriendList()
	{
		return m_curClickFriendList;
	}

	void MapImplement.SetFriendListClickFunc(UIWindow.WindowEffectFinished f)
	{
		m_clickFriendListFunc = f;
	}

	void MapImplement.SetClickedStage (int stageNum)
	{
		m_curClickStageNumber = stageNum;
	}

	void MapImplement.SetStageHighLight (bool enable, int stage)
	{
	}

	Camera MapImplement.GetCamera ()
	{
		return cameraTarget.GetComponentInChildren <Camera> ();
	}

	Transform MapImplement.GetCameraTarget ()
	{
		return cameraTarget;
	}

	#endregion
	/// <summary>
	/// While set, OnTap and OnDrag ignore input.
	/// </summary>
	public void SetBlockInput (bool val)
	{
		m_bBlocked = val;
	}

	/// <summary>
	/// Same range as MoveTo and OnDrag; the lower bound is checked first.
	/// </summary>
	public static float clampZ (float z)
	{
		if (z < CAMERA_NEAREST)
		{
			return CAMERA_NEAREST;
		}
		else if (z > 3666)
		{
			return 3666;
		}
		else
		{
			return z;
		}
	}

	/// <summary>
	/// Updates one stage button, found by FindBtn, for availability and lock state. Unavailable
	/// buttons hide the number and label and disable the collider, so OnTap's raycast cannot select
	/// them.
	/// </summary>
	public void RefreshButton (Transform trans, int index, bool bAvailable, bool isUnlock)
	{
		Transform stageObj = trans.Find ("StageObj");
		int num_length = 1;
		// The shown number comes from GetStageNumber, not from index + 1.
		int stageNumber = CapsConfig.GetStageNumber (index);
        if (CapsConfig.StageTypeArray[index] != 5)
        {
            // num_length is the digit count of the stage number, e.g. 7 gives 1, 42 gives 2 and
            // 120 gives 3. Story stages skip this and keep 1.
            if (stageNumber >= 10)
            {
                num_length = 2;
            }
            if (stageNumber >= 100)
            {
                num_length = 3;
            }
            StageNumber3D stageNo = stageObj.FindComponent<StageNumber3D>("Number");
            if (bAvailable)
            {
                stageNo.gameObject.SetActive(true);
                stageNo.SetStageNumber(stageNumber);
            }
            else
            {
                stageNo.gameObject.SetActive(false);
            }
        }
        else
        {
            // Story stages show their number as a sprite, e.g. stage 3 uses "DairyDigi_3".
            MeshAtlas diaraNo = stageObj.FindComponent<MeshAtlas>("Number");
            if (bAvailable)
            {
                diaraNo.gameObject.SetActive(true);
                diaraNo.spriteName = "DairyDigi_" + stageNumber;
            }
            else
            {
                diaraNo.gameObject.SetActive(false);
            }
        }
        MeshAtlas stagePoint = stageObj.FindChild("Point").GetComponent<MeshAtlas>();
		Collider stageCollider = trans.GetComponent <Collider>();
		MeshAtlas labelBg = stageObj.FindChild ("labelBg").GetComponent <MeshAtlas>();
		Vector3 tmpScale = labelBg.scale;
		// Label width grows with digit count: 1 digit gives 1.2, 2 give 1.7, 3 give 2.2.
		tmpScale.x = 0.7f + 0.5f * num_length;
		labelBg.scale = tmpScale;
		if (bAvailable) {
			labelBg.gameObject.SetActive(true);
			if (CapsConfig.StageTypeArray[index] == 5)
			{
				stagePoint.spriteName =  "MapPoint_DairyNum1";
			}
			else if (index == GlobalVars.HeadStagePos - 1)
			{
				stagePoint.spriteName = "CurMapPoint_Type" + CapsConfig.StageTypeArray[index] 
										+ "Num1";
				labelBg.spriteName = "MapPoint_Board1";
			}
			else
			{
				stagePoint.spriteName = "MapPoint_Type" + CapsConfig.StageTypeArray[index] 
										+ "Num1";
				labelBg.spriteName = "MapPoint_Board2";
			}
			stageCollider.enabled = true;
		}
		else
		{
			labelBg.gameObject.SetActive(false);
			if (isUnlock)
			{
				if (CapsConfig.StageTypeArray[index] == 5)
				{
					// Indices 9 and 19 use a different disabled story sprite from other story
					// stages.
					if (index == 9 || index == 19)
					{
						stagePoint.spriteName = "MapPoint_DairyDisable";
					}
					else
					{
						stagePoint.spriteName = "MapPoint_DairyDisable1";
					}
				}
				else
				{
					stagePoint.spriteName = "MapPoint_NotOpen_Type"+CapsConfig.StageTypeArray[index];
				}
			}
			else
			{
				// Stages that are not unlocked all use the type 5 not-open sprite, whatever their
				// own type.
				stagePoint.spriteName = "MapPoint_NotOpen_Type5";
			}
			stageCollider.enabled = false;
		}
	}

	/// <summary>
	/// Guards run before the raycast: map animation, a blurred application, blocked input and a
	/// drag in progress each drop the tap. The first collider hit is then dispatched by its object
	/// name.
	/// </summary>
	public void OnTap ()
	{
        if (MapController.Instance.CurState == MapState.animation || MapController.Instance.CurState == MapState.headMove)
        {
            return;
        }

		if (CapsApplication.Singleton.Blured || m_bBlocked || m_isDragHold)
		{
			return;
		}

		Ray ray = m_camera.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, float.MaxValue)) {
			string name = hit.collider.gameObject.name;
			// A hit on "Stage12" yields "12" and stage 12, the same one-based naming FindBtn uses.
			// The callback from SetStageClickFunc is then invoked.
			if (name.Length >= 5 && name.Substring (0, 5).Equals ("Stage")) {
				string index = name.Substring (5);
				m_curClickStageNumber = Convert.ToInt32(index);
				m_clickStageFunc ();
			} else if (name.IndexOf("FirstFriendIcon3D") > -1) {
				int len = "FirstFriendIcon3D".Length;
				string index = name.Substring(len);
				m_curClickFriendList = Convert.ToInt32(index);
				m_clickFriendListFunc();
			} else if (name == "mission01_windmill1") {
				OnWindMillTaped ();
			} else {
				// Any other hit receives an OnTap message; DontRequireReceiver means no error if
				// nothing handles it.
				hit.transform.SendMessage ("OnTap", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Each tap adds 25 to the animator speed, and the slowdown chain is scheduled only when the
	/// windmill is at rest (speed 1). Three quick taps go 1, 26, 51, 76. The recorded rotation is
	/// the best truncated speed / 25, here 3. It is pushed into the achievement only when it
	/// exceeds the current target, and always saved.
	/// </summary>
	void OnWindMillTaped ()
	{
		if (mWinmillAnimator != null) {
			if (mWinmillAnimator.speed == 1) {
				Timer.AddDelayFunc (0.25f, SlowDownWinmill);
			}
			mWinmillAnimator.speed = mWinmillAnimator.speed + 25;
			GlobalVars.WindMillRotaion = (int)(mWinmillAnimator.speed / 25 > GlobalVars.WindMillRotaion ? mWinmillAnimator.speed / 25 : GlobalVars.WindMillRotaion);
			AchiveState state = DataManager.Instance.getAchivementState(AchievementType.WindMill);
			if (GlobalVars.WindMillRotaion > state.m_target) {
				state.m_target = GlobalVars.WindMillRotaion;
				state.refreshState(true);
			}
			SaveDataInJson.Instance.SetInt ("WindMillRotationSpeed", GlobalVars.WindMillRotaion);
		}
	}

	/// <summary>
	/// Every 0.25 s the speed is multiplied by 0.9 until it reaches 1 or less, then snapped to
	/// exactly 1. That lets the next tap start a new chain. From 26 this takes 31 steps, about 7.75
	/// seconds.
	/// </summary>
	void SlowDownWinmill ()
	{
		if (mWinmillAnimator != null) {
			mWinmillAnimator.speed *= 0.9f;
			if (mWinmillAnimator.speed > 1) {
				Timer.AddDelayFunc (0.25f, SlowDownWinmill);
			} else {
				mWinmillAnimator.speed = 1;
			}
		}
	}
    /// <summary>
    /// Pointer position from the previous drag event, used to compute per-event deltas.
    /// </summary>
    Vector3 old_position = Vector3.zero;

    /// <summary>
    /// Records the start point and clears the drag latch, so a tap after a finished drag counts
    /// again.
    /// </summary>
    public void OnDragStart()
    {
        if (MapController.Instance.CurState == MapState.animation || MapController.Instance.CurState == MapState.headMove)
        {
            return;
        }
        old_position = Input.mousePosition;
        m_isDragHold = false;
    }

    public void OnDrag()
    {
        if (MapController.Instance.CurState == MapState.animation || MapController.Instance.CurState == MapState.headMove)
        {
            return;
        }

        if (CapsApplication.Singleton.Blured || m_bBlocked)
        {
            return;
        }

        Vector3 delta = Input.mousePosition - old_position;
        // Only vertical movement matters; a drag of the full screen height moves 320 units. On a
        // 1080-pixel screen, 54 pixels up gives 16, lowering the target z by 16.
        float deltaZ = delta.y / Screen.height * 160 * 2;

        // Once set, this stays true until the next OnDragStart, even if the pointer stops.
        m_isDragHold = m_isDragHold || Mathf.Abs(delta.y) > 2;
        old_position = Input.mousePosition;


        // Only the target is changed here; Update eases the camera toward it, within the same 48
        // to 3666 range.
        float tmpZ = m_targetZ - deltaZ;
        if (tmpZ > 3666)
        {
            tmpZ = 3666;
        }
        else if (tmpZ < CAMERA_NEAREST)
        {
            tmpZ = CAMERA_NEAREST;
        }
        m_targetZ = tmpZ;
    }

	float freshTime = 2;
	/// <summary>
	/// Interpolates fog data for the camera target's current z from the fog table. The fog colour
	/// is tinted by the scene ambient and passed on to SceneSetting.
	/// </summary>
	void UpdateFog()
	{
		FogSettingData data = FogSettings.GetInterpValue(cameraTarget.localPosition.z , DataManager.Instance.m_fogSettings.mDatas);
		RenderSettings.fogColor = data.color * SceneSetting.Instance.m_ambient;
		RenderSettings.fogStartDistance = data.fog_start;
		RenderSettings.fogEndDistance = data.fog_end;
		SceneSetting.Instance.setFog(data);
	}

	public void CameraMove(bool is_in,float x_offset = 0)
	{
		// Repeated calls with the same state do nothing, so EndGame and OnBackKey can both request
		// the out position safely.
		if (is_in == mIsIn) {
			return;
		}
		mIsIn = is_in;
		TweenPosition tp = m_camera.GetComponent<TweenPosition> ();
		if (is_in) {
			// Only the inward move sets the tween's destination x. Moving out replays in reverse
			// toward the tween's start.
			tp.to.x = x_offset;
			tp.PlayForward();
			// The tween is reset to its beginning and played again, so the move always runs in
			// full from its start rather than resuming part way. The fog offset is switched to
			// match the new camera state.
			tp.ResetToBeginning();
			tp.PlayForward();
			SceneSetting.Instance.SetFogOffsetWhenCameraIn();
		} else {
			tp.PlayReverse();
			tp.ResetToBeginning();
			tp.PlayReverse();
			SceneSetting.Instance.SetFogOffsetWhenCameraOut();
		}
	}
}
