// The scenes' own objects, made as the engine would when a level loads (no scene files exist):
// scene objects that the code finds by name, and the panels that sat in a scene's UI root.
using UnityEngine;

public static class Scenes
{
    static readonly string[] LoginPanels = { "FacebookPanel", "UICheckTime", "UIChangeDevice", "UITip", "UIPopup", "UIFacebookBind" };
    static readonly string[] MainPanels = { "UIStorePanel", "UIAchivePanel", "UIBuyItem", "UIBuyMoon", "UIBuyConnect", "UITip",
        "UIPopup", "UISmsGold", "UISkill", "UISkillConnect", "UIInventory", "UIGift", "UIPromo", "UIMaxHeartPop", "UIInvitePopup",
        "UIUnlockStage", "UIUnlockItem", "UIMapAnim", "UIPlayerLevelUp", "UIAskFriends", "UICheckTime", "UIChangeDevice",
        "UIFacebookBind", "UIBuff", "UICloudsDropItems" };

    public static void Build(string level)
    {
        if (level == "login")
        {
            new GameObject("FlowerPartilce").AddComponent<ParticleSystem>();
            AddPanels(LoginPanels);
        }
        else if (level == "main")
        {
            // MainSceneState starts first: it makes the windows the others use.
            new GameObject("MainSceneState").AddComponent<MainSceneState>();
            AddPanels(MainPanels);
            // The map's places for the daily gold cloud.
            UICloudsDropItems.vecArray.Add(new Vector3(-120, 300, 0));
            UICloudsDropItems.vecArray.Add(new Vector3(150, 220, 0));
            new GameObject("SceneSetting").AddComponent<SceneSetting>();
            new GameObject("GameRay").AddComponent<GameRay>();
            BuildMap3D();
            new GameObject("MapController").AddComponent<MapController>();
        }
    }

    static void AddPanels(string[] names)
    {
        foreach (string name in names)
            Object.Instantiate(Resources.Load("UI/" + name));
    }

    // The 3D map: Stage<n> buttons (10-unit colliders) 30 apart along z, a camera looking down on them that
    // follows CameraTarget (camera3DAnchor), the base stage objects the buttons copy, the windmill.
    static void BuildMap3D()
    {
        GameObject map = new GameObject("Map3D");
        map.SetActive(false);
        Transform target = Child(map, "CameraTarget").transform;
        GameObject anchor = Child(map, "camera3DAnchor");
        anchor.AddComponent<CameraAttach>().m_attach = target;
        GameObject cam = Child(anchor, "Camera3D");
        cam.transform.localPosition = new Vector3(0, 100, 0);
        cam.transform.localRotation = Quaternion.FromToRotation(new Vector3(0, 0, 1), new Vector3(0, -1, 0));
        Camera camera = cam.AddComponent<Camera>();
        // the zoom to a tapped stage: out at height 100, in at 60
        TweenPosition zoom = cam.AddComponent<TweenPosition>();
        zoom.from = cam.transform.localPosition;
        zoom.to = new Vector3(0, 60, 0);
        zoom.enabled = false;
        cam.AddComponent<CameraRay>().m_rayTestCamera = new Camera[0];
        cam.AddComponent<CameraFov>().m_highLight = camera;
        Child(map, "HeadObj");
        GameObject stages = Child(map, "StageObjs");
        for (int i = 1; i <= CapsConfig.StageTypeArray.Length; i++)
        {
            GameObject stage = Child(stages, "Stage" + i);
            stage.transform.localPosition = new Vector3(0, 0, 30 * i);
            stage.transform.localScale = new Vector3(10, 10, 10);
            stage.AddComponent<BoxCollider>();
        }
        GameObject stageObj = Child(stages.transform.GetChild(0).gameObject, "StageObj");
        stageObj.AddComponent<BillBoard>().m_trans = new Transform[0];
        Child(stageObj, "Number").AddComponent<StageNumber3D>();
        GameObject story = Child(map, "StoryStageObj");
        Child(story, "Number").AddComponent<MeshAtlas>();
        foreach (GameObject o in new GameObject[] { stageObj, story })
        {
            Child(o, "Point").AddComponent<MeshAtlas>();
            Child(o, "labelBg").AddComponent<MeshAtlas>();
        }
        Child(map, "mission01_windmill1").AddComponent<BoxCollider>();
        Child(map, "mission01_windmill2").AddComponent<Animator>();
        map.SetActive(true);
    }

    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
