/// <summary>
/// Invitation on the title screen to log in with the social service. A manual login hides it.
/// </summary>
public class FacebookPanel : ScenePanel<FacebookPanel>
{
    public UIButton m_loginBtn;

    protected override void Awake()
    {
        base.Awake();
        EventDelegate.Set(m_loginBtn.onClick, () => {
            LoginManager.Instance.manuLogin(string.Empty, UIWindowManager.Singleton.GetUIWindow<UILogin>().onLogin, true);
        });
    }
}
