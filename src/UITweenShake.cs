/*
 * Tweens the local position: each axis evaluates its own curve at the tween factor times that
 * axis's scale, then interpolates between that axis's from and to values; z is always 0.
 */
using UnityEngine;

public class UITweenShake : UITweener
{
    public float m_xFrom;
    public float m_xTo;
    public float m_yFrom;
    public float m_yTo;
    public AnimationCurve m_xCurve;
    public AnimationCurve m_yCurve;
    public float m_factorScaleX;
    public float m_factorScaleY;

    Transform m_trans;

    void Awake()
    {
        m_trans = transform;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // For example, a factor of 0.5 with m_factorScaleX 2 samples the curve at 1.0. Mathf.Lerp
        // then clamps the key to the 0 to 1 range.
        float key = m_xCurve.Evaluate(factor*m_factorScaleX);
        float x = Mathf.Lerp(m_xFrom, m_xTo, key);

        key = m_yCurve.Evaluate(factor*m_factorScaleY);
        float y = Mathf.Lerp(m_yFrom, m_yTo, key);

        m_trans.localPosition = new Vector3(x, y, 0);
    }
}
