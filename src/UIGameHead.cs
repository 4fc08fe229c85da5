using UnityEngine;

/// <summary>
/// Top bar in a level: the steps left and the anchor the item bar's title widgets follow.
/// </summary>
public class UIGameHead : UIWindow
{
    UILabel m_stepLabel;
    Transform m_titleAnchor;

    public override void OnCreate()
    {
        base.OnCreate();
        m_stepLabel = GetChildComponent<UILabel>("StepLabel");
        m_titleAnchor = GetChildComponent<Transform>("TitleAnchor");
    }

    public void OnChangeStep(int step)
    {
        m_stepLabel.text = step.ToString();
    }

    public Transform getTitleAnchor()
    {
        return m_titleAnchor;
    }
}
