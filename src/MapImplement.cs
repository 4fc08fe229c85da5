/*
 * Declares what a map offers its controller: finding stage buttons and the head, showing, hiding
 * and updating, and reporting taps through callbacks.
 */
using UnityEngine;

/// <summary>
/// What MapController asks of a map (Map3D implements it explicitly).
/// </summary>
public interface MapImplement
{
    void SetStageClickFunc(UIWindow.WindowEffectFinished clickFunc);
    void MoveTo(Vector3 pos);
    void FindBtn(int index, out Transform trans);
    void FindHead(out Transform trans);
    void ShowMap();
    void HideMap();
    bool IsShown();
    void Update();
    /// <summary>
    /// MapController reads this inside its stage-click callback, after calling SetClickedStage when
    /// it opens a stage itself.
    /// </summary>
    int GetClickedStage();
    int GetClickedFriendList();
    void SetFriendListClickFunc(UIWindow.WindowEffectFinished f);
    void SetClickedStage(int stageNum);
    void SetStageHighLight(bool enable, int stage);
    Camera GetCamera();
    Transform GetCameraTarget();
}
