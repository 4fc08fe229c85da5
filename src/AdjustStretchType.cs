/*
 * When the object has a UIStretch, Awake makes it stretch horizontally and has the UITexture
 * derive its height from its width at a fixed ratio.
 */
using UnityEngine;

public class AdjustStretchType : MonoBehaviour {

	// Use this for initialization
	void Awake () {

        UIStretch us = gameObject.GetComponent<UIStretch>();
        UITexture ut = gameObject.GetComponent<UITexture>();

        if (us != null)
        {
            us.style = UIStretch.Style.Horizontal;
            ut.aspectRatio = 0.5649123f;
            ut.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        }
    }
}
