using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the 3D stage map of the main scene: builds Map3D from the scene's objects, lays out and
/// refreshes the stage buttons, keeps the player's head on HeadStagePos, hangs the friends' icons
/// on their stages and opens stage info on a tap.
/// </summary>
public class MapController : MonoBehaviour
{
    public static MapController Instance;
    // Set when Play on the login screen leads to the map: once the camera has arrived, the
    // current stage opens by itself.
    public static bool m_isPressPlay = false;

    public Vector3 m_stagePos;
    public Vector3 m_storyStagePos;
    public Vector3 m_stageScale = Vector3.one;
    // Where a stage's friend icons stand, in the stage button's space: beside it, so that the
    // heads do not cover the stage's own collider.
    public Vector3 m_friendIconOffset = new Vector3(1.2f, 0, 0);
    public float m_headMoveTime = 1f;

    private Map3D m_map;
    // The same object through the interface, whose members Map3D implements explicitly.
    private MapImplement m_impl;
    private List<Transform> m_stageBtns = new List<Transform>();
    private Transform m_head;
    private int m_headStage = 0;
    private List<UIFriendIconList3DModule> m_friendIcons = new List<UIFriendIconList3DModule>();

    /// <summary>
    /// Map3D itself, for its own members (CameraMove, SetBlockInput, OnTap, OnDrag...).
    /// </summary>
    public Map3D Map
    {
        get { return m_map; }
    }

    public MapState CurState { get; set; }

    // Map panels ignore their buttons while the map animates.
    public bool BlockUI
    {
        get { return CurState != MapState.idle; }
    }

    void Awake()
    {
        Instance = this;
        m_map = new Map3D();
        m_impl = m_map;
        m_impl.SetStageClickFunc(OnStageClicked);
        m_impl.SetFriendListClickFunc(OnFriendListClicked);
        // The scene opens with the camera's arrival (CameraAttach.PlayStartMove).
        CurState = MapState.animation;
    }

    void Start()
    {
        for (int i = 0; i < CapsConfig.StageTypeArray.Length; i++)
        {
            Transform btn;
            m_impl.FindBtn(i, out btn);
            if (btn == null)
                break;
            m_stageBtns.Add(btn);
        }
        m_impl.FindHead(out m_head);
        RefreshHeadIcons();
        RefreshPlayerHeadIcon();
        Transform cur = GetStageBtn(GlobalVars.HeadStagePos);
        if (cur != null)
            m_impl.MoveTo(cur.position);
        // The map's windows come from MainSceneState's Start, which runs first.
        ShowMap();
    }

    void Update()
    {
        m_impl.Update();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    // stage is 1-based.
    private Transform GetStageBtn(int stage)
    {
        if (stage < 1 || stage > m_stageBtns.Count)
            return null;
        return m_stageBtns[stage - 1];
    }

    /// <summary>
    /// Redraws every stage button from the saved progress and puts the head on HeadStagePos.
    /// Stages past TotalStageCount are not out yet and show as such.
    /// </summary>
    public void refresh()
    {
        for (int i = 0; i < m_stageBtns.Count; i++)
        {
            m_map.RefreshButton(m_stageBtns[i], i, i < GlobalVars.AvailabeStageCount, i < GlobalVars.TotalStageCount);
        }
        PlaceHead();
    }

    /// <summary>
    /// The first time the head stands on its stage at once; when HeadStagePos has moved since, it
    /// walks there and the map waits (headMove) until it arrives.
    /// </summary>
    private void PlaceHead()
    {
        Transform btn = GetStageBtn(GlobalVars.HeadStagePos);
        if (m_head == null || btn == null || m_headStage == GlobalVars.HeadStagePos)
            return;
        if (m_headStage == 0)
        {
            m_head.position = btn.position;
        }
        else
        {
            CurState = MapState.headMove;
            iTween.MoveTo(m_head.gameObject, btn.position, m_headMoveTime);
            Timer.AddDelayFunc(m_headMoveTime, OnHeadArrived);
        }
        m_headStage = GlobalVars.HeadStagePos;
    }

    private void OnHeadArrived()
    {
        if (CurState == MapState.headMove)
            CurState = MapState.idle;
    }

    // A newly released stage. The caller has just run refresh, which drew its button; there is
    // no opening effect to play.
    public void OpenNewButton(int stage)
    {
    }

    /// <summary>
    /// Rebuilds the friends' icon stacks: each friend stands on the stage they are on.
    /// </summary>
    public void RefreshHeadIcons()
    {
        foreach (UIFriendIconList3DModule m in m_friendIcons)
        {
            if (m != null)
                Destroy(m.gameObject);
        }
        m_friendIcons.Clear();
        if (LoginManager.Instance == null || !LoginManager.Instance.IsFullLogin)
            return;

        Dictionary<int, List<FriendData>> byStage = new Dictionary<int, List<FriendData>>();
        foreach (FriendData f in LoginManager.Instance.m_kiiFriends)
        {
            if (GetStageBtn(f.m_currentLevel) == null)
                continue;
            if (!byStage.ContainsKey(f.m_currentLevel))
                byStage[f.m_currentLevel] = new List<FriendData>();
            byStage[f.m_currentLevel].Add(f);
        }
        foreach (KeyValuePair<int, List<FriendData>> pair in byStage)
        {
            UIFriendIconList3DModule module = UIFriendIconList3DModule.Create(this);
            module.transform.parent = GetStageBtn(pair.Key);
            module.transform.localPosition = m_friendIconOffset;
            // Taps on the first icon come back as "FirstFriendIcon3D<index in m_friendIcons>".
            module.SetData(pair.Value, m_friendIcons.Count);
            m_friendIcons.Add(module);
        }
    }

    // The head shows the player's own picture once the social platform has it.
    public void RefreshPlayerHeadIcon()
    {
        if (m_head == null || LoginManager.Instance == null || !LoginManager.Instance.IsFullLogin || !SocialManager.Instance.IsEnable() || !SocialManager.Instance.CurrentPlatform.IsLogin)
            return;
        LoginManager.Instance.GetMySelfHeadPhoto(OnGetHeadPhoto);
    }

    private void OnGetHeadPhoto(Texture2D tex)
    {
        if (tex == null || m_head == null)
            return;
        Renderer r = m_head.GetComponentInChildren<Renderer>();
        if (r != null)
            r.material.mainTexture = tex;
    }

    // After the camera's arrival the map takes input again.
    public void cameraMoveFinish()
    {
        if (CurState == MapState.animation)
            CurState = MapState.idle;
        if (m_isPressPlay)
        {
            m_isPressPlay = false;
            m_impl.SetClickedStage(GlobalVars.HeadStagePos);
            OnStageClicked();
        }
    }

    public void ShowMap()
    {
        m_impl.ShowMap();
        refresh();
        SetWindowVisible<UIGameBottom>(false);
        SetWindowVisible<UIGameHead>(false);
        SetWindowVisible<UIMainMenu>(true);
        SetWindowVisible<UIMapHeart>(true);
    }

    public void HideMap()
    {
        m_impl.HideMap();
        // UIMapHeart shows the main menu again as it hides, so it goes first.
        SetWindowVisible<UIMapHeart>(false);
        SetWindowVisible<UIMainMenu>(false);
        SetWindowVisible<UIStageInfo>(false);
        SetWindowVisible<UIFriendStageInfo>(false);
    }

    private void SetWindowVisible<T>(bool show) where T : UIWindow
    {
        T w = UIWindowManager.Singleton.GetUIWindow<T>();
        if (w == null || w.Visible == show)
            return;
        if (show)
            w.ShowWindow();
        else
            w.HideWindow();
    }

    /// <summary>
    /// A tapped stage becomes the current one: the camera zooms in and its info opens in place of
    /// the main menu (the back key undoes this).
    /// </summary>
    private void OnStageClicked()
    {
        if (BlockUI)
            return;
        int stage = m_impl.GetClickedStage();
        GlobalVars.CurStageNum = stage;
        GlobalVars.CurStageData = StageData.CreateStageData();
        GlobalVars.CurStageData.LoadStageData(stage);
        m_map.CameraMove(true);
        SetWindowVisible<UIMainMenu>(false);
        SetWindowVisible<UIStageInfo>(true);
        UIFriendStageInfo friends = UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>();
        if (friends != null)
        {
            friends.mCurrentStage = stage;
            friends.ShowWindow();
        }
    }

    private void OnFriendListClicked()
    {
        int index = m_impl.GetClickedFriendList();
        if (index >= 0 && index < m_friendIcons.Count)
            m_friendIcons[index].OnClickFirstHead();
    }
}
