using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ask-friends panel (hearts and keys); hidden while a level runs. It lists the player's friends
/// as cells to check; Send asks the checked ones. Closing, or sending, goes back to the window it
/// came from.
/// </summary>
public class UIAskFriends : ScenePanel<UIAskFriends>
{
    public UIGrid m_grid;
    public UIButton m_selectAllBtn;
    public UIButton m_sendBtn;

    private AskFrinedType m_type;
    private Action m_back;
    private List<UIFriendCell> m_cells = new List<UIFriendCell>();

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Set(m_selectAllBtn.onClick, onSelectAll);
        EventDelegate.Set(m_sendBtn.onClick, onSend);
    }

    /// <summary>
    /// Opens for one kind of ask; back reopens the window it came from.
    /// </summary>
    public void show(AskFrinedType type, Action back)
    {
        m_type = type;
        m_back = back;
        foreach (UIFriendCell cell in m_cells)
        {
            Destroy(cell.gameObject);
        }
        m_cells.Clear();
        foreach (SocialUser user in LoginManager.Instance.SocialFriends.Values)
        {
            UIFriendCell cell = Utils.CreateGO("UIFriendCell").GetComponent<UIFriendCell>();
            cell.transform.parent = m_grid.transform;
            cell.transform.localPosition = Vector3.zero;
            cell.setup(user, type);
            m_cells.Add(cell);
        }
        m_grid.repositionNow = true;
        show();
    }

    void onSelectAll()
    {
        foreach (UIFriendCell cell in m_cells)
        {
            cell.setSelect(true);
        }
    }

    // The checked friends are those whose check mark shows: a friend who cannot be asked shows none.
    void onSend()
    {
        List<SocialUser> users = new List<SocialUser>();
        foreach (UIFriendCell cell in m_cells)
        {
            if (cell.m_checkObj.activeSelf)
            {
                users.Add(cell.User);
            }
        }
        if (m_type == AskFrinedType.heart)
        {
            LoginManager.Instance.askForHeart(users);
        }
        else
        {
            LoginManager.Instance.askForKey(users);
        }
        hide();
    }

    public override void hide()
    {
        base.hide();
        if (m_back != null)
        {
            m_back();
        }
    }
}
