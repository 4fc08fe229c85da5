/// <summary>
/// Invite-friends popup, offered on reaching the map at most once a week.
/// </summary>
public class UIInvitePopup : ScenePanel<UIInvitePopup>
{
    public void onClose()
    {
        hide();
    }
}
