/*
 * Each frame sets the label's effect color alpha to 0.6 times the tween's current value, keeping
 * its RGB.
 */
using UnityEngine;

public class TweenAlphaLabelEffect : MonoBehaviour
{
    UILabel label;
    TweenAlpha tween;

    void Awake()
    {
        label = GetComponent<UILabel>();
        tween = GetComponent<TweenAlpha>();
    }

    void Update()
    {
        label.effectColor = new Color(label.effectColor.r, label.effectColor.g, label.effectColor.b, tween.value * 0.6f);
    }
}
