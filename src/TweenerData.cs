/*
 * Stores tween settings on an object and copies them onto NGUI tweeners. Each SetTo method writes
 * the shared timing and curve fields, and the typed ones also write from and to.
 */
using UnityEngine;

public class TweenerData : MonoBehaviour {

	[HideInInspector]
    public UITweener.Style style;
	public Vector3 from;
	public Vector3 to;
	[HideInInspector]
    public float duration;
	[HideInInspector]
    public float delay;
	[HideInInspector]
    public int tweenGroup;
	[HideInInspector]
    public bool ignoreTimeScale;
	/// <summary>
	/// Default curve runs from 0 at time 0 to 1 at time 1 with unit slope at the inner tangents.
	/// </summary>
	[HideInInspector]
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	
	/// <summary>
	/// Copies only the timing, curve and group fields, leaving the tweener's endpoints unchanged.
	/// </summary>
	public void SetToWithoutFromAndTo(UITweener tw) {
		tw.style = style;
		tw.animationCurve = animationCurve;
		tw.duration = duration;
		tw.delay = delay;
		tw.tweenGroup = tweenGroup;
		tw.ignoreTimeScale = ignoreTimeScale;
	}
	
	public void SetToAlpha(TweenAlpha tw) {
	
		// Alpha is a single float, so only the x components of from and to are used.
		tw.from = from.x;
		tw.to = to.x;
		
		tw.style = style;
		tw.animationCurve = animationCurve;
		tw.duration = duration;
		tw.delay = delay;
		tw.tweenGroup = tweenGroup;
		tw.ignoreTimeScale = ignoreTimeScale;
		
	}
	
	public void SetToTweenScale(TweenScale tw) {
		tw.from = from;
		tw.to = to;
		
		tw.style = style;
		tw.animationCurve = animationCurve;
		tw.duration = duration;
		tw.delay = delay;
		tw.tweenGroup = tweenGroup;
		tw.ignoreTimeScale = ignoreTimeScale;
		
	}
	
	public void SetToTweenPosition(TweenPosition tw) {
		tw.from = from;
		tw.to = to;
		
		tw.style = style;
		tw.animationCurve = animationCurve;
		tw.duration = duration;
		tw.delay = delay;
		tw.tweenGroup = tweenGroup;
		tw.ignoreTimeScale = ignoreTimeScale;
		
	}
}
