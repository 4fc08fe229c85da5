using UnityEngine;
using Xunit;

// The small effect components (BillBoard, CameraFov and the like), each on
// objects made as a scene or view holds them, run by the frame loop.
public class EffectsTests
{
    public EffectsTests() { TestWorld.Fresh(); }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // Its camera, made in a screen of this size; Awake runs as it turns active.
    static Camera FovCamera(int height)
    {
        Screen.height = height;
        GameObject go = Inactive("Camera3D");
        Camera cam = go.AddComponent<Camera>();
        go.AddComponent<CameraFov>().m_highLight = new GameObject("HighLight").AddComponent<Camera>();
        go.SetActive(true);
        return cam;
    }

    // A tall screen (640x1136) gets 55 degrees, a 640x960 one 52, on the camera and its highlight.
    // The stage object's front turns toward Camera3D about its x axis only, and so do its m_trans.
    [Fact]
    public void CameraFovByAspectAndBillBoardFacesTheCamera()
    {
        Camera tall = FovCamera(1136), wide = FovCamera(960);
        Assert.Equal(55f, tall.fieldOfView);
        Assert.Equal(55f, tall.GetComponent<CameraFov>().m_highLight.fieldOfView);
        Assert.Equal(52f, wide.fieldOfView);
        wide.gameObject.SetActive(false);

        Transform cam = tall.transform;
        cam.localRotation = Quaternion.FromToRotation(new Vector3(0, 0, 1), new Vector3(0, -1, 0));
        GameObject stage = new GameObject("Stage1");
        GameObject obj = Inactive("StageObj");
        obj.transform.parent = stage.transform;
        Transform number = new GameObject("Number").transform;
        obj.AddComponent<BillBoard>().m_trans = new Transform[] { number };
        obj.SetActive(true);
        Engine.Step();
        Assert.Equal(new Vector3(0, 1, 0), obj.transform.rotation * new Vector3(0, 0, -1));

        cam.localRotation = Quaternion.FromToRotation(new Vector3(0, 0, 1), new Vector3(1, -1, 1));
        Engine.Step();
        Vector3 front = new Vector3(0, 1, -1).normalized;
        Assert.Equal(front, obj.transform.rotation * new Vector3(0, 0, -1));
        Assert.Equal(front, number.localRotation * new Vector3(0, 0, -1));
    }

    // The background grows by its travel range, then eases against the tilt and stays inside
    // Width and Up; inverted, it goes with the tilt. Its depth is kept.
    [Fact]
    public void GravityParallaxFollowsTheTiltWithinBounds()
    {
        GameObject go = new GameObject("BG");
        UISprite sprite = go.AddComponent<UISprite>();
        MoveWithGravity mwg = go.AddComponent<MoveWithGravity>();
        mwg.Width = 50; mwg.Up = 30; mwg.Down = 20;
        go.transform.localPosition = new Vector3(0, 0, 5);
        Input.acceleration = new Vector3(0.5f, -1.5f, 0);
        Engine.RunFrames(60);
        Assert.Equal(200, sprite.width);
        Assert.Equal(150, sprite.height);
        Assert.Equal(new Vector3(-25, 30, 5), go.transform.localPosition);

        mwg.bInvert = true;
        Engine.RunFrames(60);
        Assert.Equal(new Vector3(25, -30, 5), go.transform.localPosition);
    }

    // The background's layer editor, drawn with OnGUI once switched on: a layer's button chooses
    // it, its width is typed in and its invert flipped; close switches the editor off.
    [Fact]
    public void LayerEditorTunesTheChosenLayer()
    {
        GameObject bg = new GameObject("BG");
        bg.AddComponent<BGCheat>();
        MoveWithGravity[] layers = new MoveWithGravity[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject layer = new GameObject("Layer" + i);
            layer.transform.parent = bg.transform;
            layers[i] = layer.AddComponent<MoveWithGravity>();
        }
        BGCheat.m_isUse = true;
        BGCheat.refresh();
        GUI.pressed.Add("Layer1");
        GUI.typed["width"] = "40";
        GUI.flipped.Add("invert");
        Engine.Step();
        Assert.Equal(40f, layers[1].Width);
        Assert.True(layers[1].bInvert);
        Assert.Equal(100f, layers[0].Width);
        Engine.Step();
        Assert.Equal(40f, layers[1].Width);
        Assert.True(layers[1].bInvert);

        GUI.pressed.Add("close");
        Engine.Step();
        Assert.False(BGCheat.m_isUse);
    }

    // TweenerData set up on a label's alpha tween (x of from/to) and on its scale tween: after the
    // delay they run over the duration; the label's glow alpha follows at 0.6 of it, glow colour kept.
    [Fact]
    public void TweenerDataDrivesTheLabelGlow()
    {
        GameObject go = new GameObject("Label");
        UILabel label = go.AddComponent<UILabel>();
        label.effectColor = Color.red;
        TweenerData data = go.AddComponent<TweenerData>();
        data.from = new Vector3(0, 9, 9);
        data.to = new Vector3(1, 2, 2);
        data.duration = 1f;
        data.delay = 0.5f;
        data.ignoreTimeScale = true;
        data.SetToAlpha(go.AddComponent<TweenAlpha>());
        data.SetToTweenScale(go.AddComponent<TweenScale>());
        go.AddComponent<TweenAlphaLabelEffect>();

        Engine.RunFrames(30);
        Assert.Equal(0.5f, go.GetComponent<TweenAlpha>().value, 3);
        Assert.Equal(0.3f, label.effectColor.a, 3);
        Assert.Equal(1f, label.effectColor.r);
        Engine.RunFrames(20);
        Assert.Equal(0.6f, label.effectColor.a, 3);
        Assert.Equal(new Vector3(1, 2, 2), go.transform.localScale);
    }

    // Each axis reads its own curve at the tween's factor times its scale; z goes to 0.
    [Fact]
    public void ShakeTakesItsPositionFromTheCurves()
    {
        GameObject go = new GameObject("Shake");
        go.transform.localPosition = new Vector3(0, 0, 3);
        UITweenShake shake = go.AddComponent<UITweenShake>();
        AnimationCurve linear = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        shake.m_xCurve = shake.m_yCurve = linear;
        shake.m_xTo = 10; shake.m_yFrom = 2; shake.m_yTo = -4;
        shake.m_factorScaleX = 1; shake.m_factorScaleY = 2;
        Engine.RunFrames(15);
        Assert.Equal(new Vector3(5, -4, 0), go.transform.localPosition);
    }

    // A tap that the map passes on plays the Animator state.
    [Fact]
    public void TapPlaysTheAnimatorState()
    {
        GameObject go = new GameObject("mission01_tree");
        Animator animator = go.AddComponent<Animator>();
        go.AddComponent<SimpleInteractionPlayer>().animatorState = "Shake";
        go.transform.SendMessage("OnTap", SendMessageOptions.DontRequireReceiver);
        Assert.Equal("Shake", animator.state);
    }

    // Stone shows its strength up to 10; chocolate its kind; other flags have no sprite.
    [Fact]
    public void GridSpriteForEachFlag()
    {
        Assert.Equal("Stone", GridUtil.GetGridSpriteName(GridFlag.Stone));
        Assert.Equal("Stone_3", GridUtil.GetGridSpriteName(GridFlag.Stone, 3));
        Assert.Equal("Stone_10", GridUtil.GetGridSpriteName(GridFlag.Stone, 15));
        Assert.Equal("Chocolate", GridUtil.GetGridSpriteName(GridFlag.Chocolate, 0));
        Assert.Equal("curlicue", GridUtil.GetGridSpriteName(GridFlag.Chocolate, 1));
        Assert.Equal("BlackChocolate2", GridUtil.GetGridSpriteName(GridFlag.Chocolate, 11));
        Assert.Equal("BlackChocolate1", GridUtil.GetGridSpriteName(GridFlag.Chocolate, 10));
        Assert.Equal("", GridUtil.GetGridSpriteName(GridFlag.Jelly, 1));
    }
}
