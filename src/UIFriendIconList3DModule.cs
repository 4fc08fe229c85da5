/*
 * Builds 3D friend head icons under a new GameObject and toggles them between a tight diagonal
 * stack and an expanded layout. SetData creates up to seven friend icons, plus one "more" icon
 * when there are more friends, and places each at its closed offset. OnClickFirstHead then moves
 * every icon with iTween to its expanded or closed offset, converted to world space. Fog updates
 * go only to the friend icons.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendIconList3DModule : ModuleBase {

    /// <summary>
    /// True while the icons are expanded; flipped by OnClickFirstHead after each move starts.
    /// </summary>
    private bool mIsExpand = false;
    private List<GameObject> mFriendIcons = new List<GameObject>();
    /// <summary>
    /// Friend icons only; the "more" icon is in mFriendIcons but not here.
    /// </summary>
    private List<UIFriendIcon3D> mIcons = new List<UIFriendIcon3D>();

    /// <summary>
    /// Depth step per icon index, used by both layouts so each icon gets its own z.
    /// </summary>
    private float zoffset = 0.5f;

    public UIFriendIconList3DModule() { }

    /// <summary>
    /// Creates a new GameObject named Friendlist with this module attached; no icons exist until
    /// SetData.
    /// </summary>
    public static UIFriendIconList3DModule Create(MonoBehaviour owner) {
        GameObject go = new GameObject("Friendlist");
        UIFriendIconList3DModule comp = go.AddComponent<UIFriendIconList3DModule>();
        return comp;
    }
    
    public void SetData(List<FriendData> users, int stage_index)
    {
        // Indices 0 to 6 get friend icons; at index 7 a single "more" icon is added and the loop
        // stops, so 10 friends produce 8 objects.
        for (int i = 0; i < users.Count; i++) {
            Vector3 offset = GetIconClosedOffsetByIndex(i);
            if (i < 7) {
                var prefab = Resources.Load(i==0? "UIFriendIconFirst3D" : "UIFriendIcon3D");
                GameObject go = Instantiate(prefab) as GameObject;
                mFriendIcons.Add(go);
                 
                UIFriendIcon3D fri = go.AddComponent<UIFriendIcon3D>();
                mIcons.Add(fri);

                // With a full login the icon shows a loading state until the friend's picture
                // arrives; the user id is looked up in SocialFriends.
                if (LoginManager.Instance.IsFullLogin)
                {
                    fri.SetToLoading();
                    LoginManager.Instance.SocialFriends[users[i].m_userId].attachIcon(fri.onFinishLoadIcon);
                }

                go.transform.parent = transform;

                if (i == 0) {
                    go.transform.localPosition = offset;

                    // Only the first icon gets a collider, on its first child, and a name that
                    // includes the stage index.
                    go.transform.GetChild(0).gameObject.AddComponent<BoxCollider>();
                    go.transform.GetChild(0).gameObject.name = "FirstFriendIcon3D" + stage_index;
                }
                else if (i % 2 == 0) {
                    go.transform.localPosition = offset;
                }
                else {
                    go.transform.localPosition = offset;
                }
            }
            else {
                var prefab = Resources.Load("UIFriendIconMore3D");
                GameObject go = Instantiate(prefab) as GameObject;
                go.transform.parent = transform;
                go.transform.localPosition = offset;
                mFriendIcons.Add(go);
                break;
            }
        }
    }

    public void OnClickFirstHead() {
        if (mIsExpand) {
            CloseIcons();
        } else {
            ExpandIcons();
        }
        mIsExpand = !mIsExpand;
    }

    public Vector3 GetIconExpandOffsetByIndex(int index) {
        float offset = 6.5f;
        if (index == 0)
            return Vector3.zero;
        // Even indices climb along y and odd ones extend along x, with integer division before the
        // multiply: 1 → (6.5, 0), 2 → (0, 6.5), 3 → (13, 0), 4 → (0, 13); z is index * 0.5.
        if (index % 2 == 0)
            return new Vector3(0, index / 2 * offset, index * zoffset);
        else
            return new Vector3((index + 1) / 2 * offset, 0, index * zoffset);
    }

    public Vector3 GetIconClosedOffsetByIndex(int index) {
        // Closed icons sit on a diagonal 0.3 apart, e.g. index 2 at (0.6, 0.6, 1.0).
        return new Vector3(index*0.3f,index*0.3f,index*zoffset);
    }

    private void ExpandIcons() {
        for (int i = 0; i < mFriendIcons.Count; i++) {
            Vector3 offset = GetIconExpandOffsetByIndex(i);
            // The cast to Vector4 sets w to 0, so the matrix applies only rotation and scale;
            // adding transform.position then gives the world target.
            Vector3 world_position =
            (Vector3)(transform.localToWorldMatrix * (Vector4)offset);
            // Move duration comes from CapsConfig.FacebookIcon3dMoveTime.
            iTween.MoveTo(mFriendIcons[i], transform.position + world_position, CapsConfig.FacebookIcon3dMoveTime);
        }
    }

    private void CloseIcons() {
        for (int i = 0; i < mFriendIcons.Count; i++) {
            Vector3 offset = GetIconClosedOffsetByIndex(i);
            Vector3 world_position =
            (Vector3)(transform.localToWorldMatrix * (Vector4)offset);
            iTween.MoveTo(mFriendIcons[i], transform.position + world_position, CapsConfig.FacebookIcon3dMoveTime);
        }
    }

    public void UpdateFogSetting(Color c,Vector2 v){
        // Passes the fog settings to each friend icon.
        foreach (UIFriendIcon3D i in mIcons)
        {
            i.UpdateFogSetting(c, v);
        }
    }
}
