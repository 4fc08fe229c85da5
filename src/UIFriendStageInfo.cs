/*
 * A leaderboard window that lists the scores of the player's social friends, and the player's own
 * score, for the current stage. OnShow clears the old rows and, when fully logged in, requests the
 * friends' level data with OnGetFriendsLevelData as the callback. When not logged in, it shows a
 * login button; a successful login either ends the running game or closes the stage info window
 * and refreshes the map head icons. The callback sorts the scores from high to low and builds one
 * UIFriendScoreModule row per entry in a grid. It also remembers the player's row so the Me button
 * can scroll to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendStageInfo : UIWindow
{
	public GameObject						m_listDrag;
	private Vector3							mInitScrollPos;
    private UIGrid                          mGrid;
    private List<UIFriendScoreModule>       mFirends = new List<UIFriendScoreModule>();
    private GameObject                      mHeadPrefab;
    public int                              mCurrentStage;
    private UIButton                        mLoginBtn;
    private UIButton                        mMeBtn;
    private UIScrollView                    mScroll;
    private bool                            mHasSetFriendInfo;
    /// <summary>
    /// Width assumed for each row; OnClickMeBtn adds it to the x offset once for each missing row
    /// after the player's.
    /// </summary>
    private int                             mModuleWidth = 200;
    /// <summary>
    /// Counts the rows built after the player's row in OnGetFriendsLevelData; reset on each show.
    /// </summary>
    private int                             mFriendCountAfterMe;

	//vip
	private Transform						m_vipRoot;
	private UILabel							m_vipTitle;
	private UILabel							m_vipDesc;
	private UILabel							m_vipPrice;
	private UIButton						m_vipBuyBtn;
	private UIButton						m_vipUpgradeBtn;

	//normal
	private Transform						m_normalRoot;

	//m_Root
	private Transform						m_Root;

	/// <summary>
	/// Set once the player's row is built, so every later row increments mFriendCountAfterMe.
	/// </summary>
	private bool							mSetMe;
	private Transform						mLoadingLabel;
	private UILabel							m_NoDataLabel;

	public override void OnCreate()
	{
		base.OnCreate();
        mGrid = GetChildComponent<UIGrid>("grid");
        mLoginBtn = GetChildComponent<UIButton>("LoginBtn");
       
            EventDelegate.Set(mLoginBtn.onClick, OnClickLoginBtn);

        mMeBtn = GetChildComponent<UIButton>("MeBtn");
        EventDelegate.Set(mMeBtn.onClick, OnClickMeBtn);
        mScroll = GetChildComponent<UIScrollView>("list");
        mInitScrollPos = mScroll.transform.localPosition;
		mLoadingLabel = GetChildComponent<Transform>("loading");
		m_listDrag = UIToolkits.FindChild(mUIObject.transform, "list_drag").gameObject;

		//vip
		m_vipRoot = GetChildComponent<Transform>("VIPRoot");
		m_vipTitle = GetChildComponent<UILabel>("VIPTitle");
		m_vipDesc = GetChildComponent<UILabel>("VIPDesc");
		m_vipPrice = GetChildComponent<UILabel>("VIPPrice");
		m_vipBuyBtn = GetChildComponent<UIButton>("VIPBuyBtn");
		m_vipUpgradeBtn = GetChildComponent<UIButton>("VIPUpgradeBtn");

		m_normalRoot = GetChildComponent<Transform>("NormalRoot");

		m_Root = GetChildComponent<Transform>("effect");

        m_NoDataLabel = GetChildComponent<UILabel>("NoDataLabel");
		AddChildComponentMouseClick("VIPBuyBtn", OnClickVIPButton);
		AddChildComponentMouseClick("VIPUpgradeBtn", OnClickVIPButton);
	}
	
	public override void OnShow()
	{
		base.OnShow();
		//normal
		m_normalRoot.gameObject.SetActive(true);
		
		LoginManager.Instance.checkDay();
		
		mFriendCountAfterMe = 0;
		
		mSetMe = false;
		
		mFirends.Clear();
		
		// Destroy takes effect at the end of the frame, so looping up to childCount while
		// destroying still reaches every old row.
		for(int i = 0;i<mGrid.transform.childCount;++i)
		{
			GameObject.Destroy(mGrid.transform.GetChild(i).gameObject);
		}
		
		// Reset so the next data callback builds the list again; further callbacks in the same
		// showing only reset the scroll.
		mHasSetFriendInfo = false;		
		var isLogin = LoginManager.Instance.IsFullLogin;
		mLoginBtn.gameObject.SetActive(!isLogin);
		mLoadingLabel.gameObject.SetActive(isLogin);
		mMeBtn.gameObject.SetActive(false);

        m_NoDataLabel.gameObject.SetActive(false);
		if(isLogin)
		{
			// mCurrentStage is one-based: the callback reads index mCurrentStage-1 in both the
			// friends' level dictionaries and GlobalVars.StageScoreArray.
			LoginManager.Instance.getFriendsLevelData(mCurrentStage, OnGetFriendsLevelData);
		}

        if (!SocialManager.Instance.IsEnable())
        {
            Utils.SetFacebookToComingsoon(mLoginBtn, "Background", "Facebook", "Namefacebook");
        }

		refreshVIP();

        // All the set-up above still runs; the window then hides itself when social features are
        // disabled.
        if (!SocialManager.Instance.IsEnable())
        {
            m_Root.gameObject.SetActive(false);
            HideWindow();
        }
	}
	
	void OnClickLoginBtn()
	{
		Debug.Log("OnClickLoginBtn");
		
		LoginManager.Instance.manuLogin(string.Empty, OnLoginFinish, true);
	}
	
	void OnLoginFinish(bool is_successful)
	{
		if(!is_successful)
		{
			Debug.Log("login fail");
        }
        else
        {
            //Since friends might have paid in the game - check it
            if(GlobalVars.CurAppFlow == TAppFlow.Game) {
                // The coroutine is started on CapsApplication.Singleton, not on this window.
                CapsApplication.Singleton.StartCoroutine(CapsAppLaugher.Instance.EndGame());
            } else {
                var stage_info_win = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
                stage_info_win.OnCloseClicked();
                this.HideWindow();
                //attach 3d icon to node
                MapController.Instance.RefreshHeadIcons();
			}
		}
	}

	Transform mMeModule;
	void OnClickMeBtn()
	{
		if(mMeModule == null)
			return;
		
		// With three rows or fewer, the Me button does no scrolling.
		if(mFirends.Count <= 3)
		{
			return;
		}
		
		// This first move brings the scroll view back to its origin, so the offset below is
		// applied from a known position.
		mScroll.MoveRelative(-mScroll.transform.localPosition);
		
		// With fewer than two rows after the player's, the x offset gains (2 - count) ×
		// mModuleWidth: one row after gives 200, none gives 400. The -140 in y matches the offset
		// used when data arrives.
		if(mFriendCountAfterMe < 2)
		{
			//move pos
			mScroll.MoveRelative(-mMeModule.transform.localPosition + new Vector3((2 - mFriendCountAfterMe)* mModuleWidth,-140));
		}
		else
		{
			mScroll.MoveRelative(-mMeModule.transform.localPosition + new Vector3(0,-140));
		}
	}
	
	public override void OnHide()
	{
		base.OnHide();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		if(this.uiWindowState != UIWindow.UIWindowState.Show)
			return;
	}

	public void OnGetFriendsLevelData()
	{
		// The scroll is reset before the guard, so a repeat callback still returns the view to its
		// starting offset.
		mScroll.MoveRelative(-mScroll.transform.localPosition + new Vector3(0,-140));
		if(mHasSetFriendInfo)
		{
			return;
		}
		
		mLoadingLabel.gameObject.SetActive(false);
		mHasSetFriendInfo = true;
		
		var list = new List<KeyValuePair<string, int>>();		
		foreach(var item in LoginManager.Instance.SocialFriends.Keys)
		{
			// A friend is listed only if they have a record for this stage; the dictionary is
			// keyed from zero.
			if( LoginManager.Instance.SocialFriends[item].m_levelDict.ContainsKey(mCurrentStage-1) )
			{
				list.Add(new KeyValuePair<string, int>(item, LoginManager.Instance.SocialFriends[item].m_levelDict[mCurrentStage-1].m_score));
			}
		}
		
		if(GlobalVars.StageScoreArray[mCurrentStage-1] > 0)
		{
			mMeBtn.gameObject.SetActive(true);
			// The player's entry uses a marker key, which is checked again below to pick the
			// SetData overload; it is added only when the stored score is positive.
			list.Add(new KeyValuePair<string, int>("\n[myself]\n", GlobalVars.StageScoreArray[mCurrentStage-1]));
		}
		else
			mMeBtn.gameObject.SetActive(false);
		
		
		// Sorts by score, highest first: b.Value - a.Value is positive when b scores higher, so b
		// comes first. List.Sort is unstable, so equal scores have no fixed order.
		list.Sort((a, b)=>{return b.Value - a.Value;});

        m_NoDataLabel.gameObject.SetActive(list.Count == 0);
		
		for(int i =0;i<list.Count;++i)
		{
			if(mSetMe)
			{
				// The check runs before the current row is built, so the player's own row is not
				// counted.
				mFriendCountAfterMe++;
			}

			var friend = UIFriendScoreModule.Create(null);
			// The last row drops its separator line.
			if(i==list.Count-1)
            {
				friend.RemoveLine();
			}
			
			if(list[i].Key != "\n[myself]\n"){
				// The rank is the one-based position i+1 after sorting.
				friend.SetData(LoginManager.Instance.SocialFriends[list[i].Key], i+1, list[i].Value);	
			}
			else
			{
                mMeModule = friend.transform;
				// The player's row gets its rank and GlobalVars.CurStageNum instead of the score
				// taken from the list.
				friend.SetData(i+1, GlobalVars.CurStageNum);
				mSetMe = true;
			}
			
			friend.transform.parent = mGrid.transform;
			friend.transform.localPosition = Vector3.zero;
			friend.transform.localScale = new Vector3(1f, 1f, 1f);
			mFirends.Add(friend);
		}
		
		// Every row was placed at the origin, so the grid is asked to lay them all out.
		mGrid.repositionNow = true;
	}
	
	public void refreshVIP()
	{
		// The VIP panel is always hidden here and the normal panel shown, including after a
		// successful upgrade.
		m_normalRoot.gameObject.SetActive(true);
		m_vipRoot.gameObject.SetActive(false);
	}
	
	
	public void OnClickVIPButton()
	{
		VIP.Singleton.OperationUpgrade(OnUpgradeResult);
	}
	
	private void OnUpgradeResult(bool result)
	{
		// A failed upgrade leaves the panels unchanged.
		if(result)
		{
			VIP.Singleton.OnUpgradeSuccess();
			refreshVIP();
		}
	}
}
