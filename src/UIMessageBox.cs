using System;
using UnityEngine;

/// <summary>
/// Message box with an OK button and, when set to two buttons, a Cancel button. A button hides the
/// box, then runs its function. Text, functions and button count last until the box hides.
/// </summary>
public class UIMessageBox : UIWindow
{
    UILabel m_label;
    GameObject m_cancelBtn;
    Action m_okFunc;
    Action m_cancelFunc;

    public override void OnCreate()
    {
        base.OnCreate();
        m_label = GetChildComponent<UILabel>("MessageLabel");
        m_cancelBtn = GetChildComponent<Transform>("CancelBtn").gameObject;
        AddChildComponentMouseClick("OKBtn", () => { Close(m_okFunc); });
        AddChildComponentMouseClick("CancelBtn", () => { Close(m_cancelFunc); });
        setBtnNumber(1);
    }

    public void SetString(string text)
    {
        m_label.text = text;
    }

    public void SetFunc(Action okFunc, Action cancelFunc)
    {
        m_okFunc = okFunc;
        m_cancelFunc = cancelFunc;
    }

    public void setBtnNumber(int num)
    {
        m_cancelBtn.SetActive(num > 1);
    }

    void Close(Action func)
    {
        HideWindow();
        if (func != null)
            func();
    }

    public override void OnHide()
    {
        base.OnHide();
        m_okFunc = null;
        m_cancelFunc = null;
        setBtnNumber(1);
    }
}
