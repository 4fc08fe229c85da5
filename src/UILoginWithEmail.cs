/*
 * Email dialog with two modes chosen by m_bRegister. Register checks the confirmation field and
 * calls CloudStore.BindEmail, and login calls CloudStore.LoginWithEmail. Each request starts the
 * shared UIWait window, passing 5f and a result lambda, and hands UIWait's EndWait to CloudStore
 * as its callback, so the KiiState result reaches that lambda. On success the dialog hides and
 * UILogin.RefreshLoginUI updates the login screen. On failure the state's name is used as a
 * localization key for the message label.
 */
using UnityEngine;
using System;


public class UILoginWithEmail : UIWindow
{
    private UILabel m_email;
    private UILabel m_password;
    private UILabel m_message;
    private UILabel m_confirmLabel;
    private UILabel m_confirmInput;
    private UIButton m_registerBtn;
    private UIButton m_loginBtn;

    /// <summary>
    /// True means register mode. OnCreate sets it, so the dialog first opens for registration, and
    /// LoginBtn or RegisterBtn switch modes.
    /// </summary>
    private bool m_bRegister = false;

    override public void OnCreate()
    {
        base.OnCreate();
        m_email = GetChildComponent<UILabel>("EmailInput");
        m_password = GetChildComponent<UILabel>("PasswordInput");
        m_message = GetChildComponent<UILabel>("MessageLabel");

        m_confirmLabel = GetChildComponent<UILabel>("ConfirmLabel");
        m_confirmInput = GetChildComponent<UILabel>("ConfirmInput");

        m_registerBtn = GetChildComponent<UIButton>("RegisterBtn");
        m_loginBtn = GetChildComponent<UIButton>("LoginBtn");
        AddChildComponentMouseClick("OKBtn", () => {
            // The message label reappears on every OK click. RefreshUI hides it again when the
            // mode changes or the dialog shows.
            m_message.gameObject.SetActive(true);
            if (m_bRegister) {
                // Registration stops here with an error message when the password and confirmation
                // texts differ, and no request is sent.
                if(!m_password.text.Equals(m_confirmInput.text)) {
                    m_message.text = Localization.Get("PasswordConfirmError");
                    return;
                }
                UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWaitWithParam(5f, Localization.Get("WaitRegister"), (state) =>
                {
                    Debug.Log("Register with email, result = " + state.ToString());
                    UIWindowManager.Singleton.GetUIWindow<UIWait>().HideWindow();
                    if (state == KiiState.BindEmailSuccess)
                    {
                        HideWindow();
                        UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI();
                    }
                    else
                    {
                        m_message.text = Localization.Get(state.ToString());
                    }
                    // RefreshLoginUI runs for every register result, so a success calls it twice.
                    UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI();
                }, null);
                CloudStore.Instance.BindEmail(m_email.text, m_password.text, UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait);
            }
            else {
                UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWaitWithParam(5f, Localization.Get("WaitLogin"), (state) =>
                {
                    Debug.Log("Login with email, result = " + state.ToString());
                    // On success this branch hides the dialog but leaves the wait window to the
                    // download call. On failure it hides the wait window itself.
                    if (state == KiiState.Success)
                    {
                        HideWindow();
                        // 直接覆盖本地进度
                        UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI();
                        CloudStore.Instance.DownloadProgressData(() => {

                        });
                    }
                    else {
                        m_message.text = Localization.Get(state.ToString());
                        UIWindowManager.Singleton.GetUIWindow<UIWait>().HideWindow();
                    }
                }, null);
                CloudStore.Instance.LoginWithEmail(m_email.text, m_password.text, UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait);
            }
        });

        AddChildComponentMouseClick("CloseBtn", () => {
            HideWindow();
        });

        AddChildComponentMouseClick("LoginBtn", () => {
            m_bRegister = false;
            RefreshUI();
        });
        AddChildComponentMouseClick("RegisterBtn", () => {
            m_bRegister = true;
            RefreshUI();
        });

        m_bRegister = true;
    }

    public override void OnShow() {
        base.OnShow();
        RefreshUI();
    }

    /// <summary>
    /// Shows the button for the other mode. The confirmation fields appear only in register mode.
    /// </summary>
    void RefreshUI() {
        if (m_bRegister)
        {
            m_registerBtn.gameObject.SetActive(false);
            m_loginBtn.gameObject.SetActive(true);

            m_confirmInput.gameObject.SetActive(true);
            m_confirmLabel.gameObject.SetActive(true);

        }
        else
        {
            m_registerBtn.gameObject.SetActive(true);
            m_loginBtn.gameObject.SetActive(false);
            m_confirmInput.gameObject.SetActive(false);
            m_confirmLabel.gameObject.SetActive(false);
        }

        m_message.gameObject.SetActive(false);
    }

    public override void OnHide()
    {
        base.OnHide();
    }
}
