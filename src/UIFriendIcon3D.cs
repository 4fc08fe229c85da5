/*
 * Drives a 3D friend-icon object that has an Icon child and an optional loading child, and swaps
 * between them while a texture loads. SetToLoading shows the loading child, and onFinishLoadIcon
 * shows the icon with the received texture. That callback is removed from LoginManager when the
 * object is destroyed. Both children's materials are gathered in Awake so UpdateFogSetting can
 * push fog values to them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendIcon3D : MonoBehaviour {

	private Transform mIcon;
	private Transform mLoading;
	private bool mInLoading;
    public bool m_isResetScale;
    private List<Material> m_materias = new List<Material>();

	// Use this for initialization
	void Awake () {
        mIcon = transform.Find("Icon");
		mLoading = transform.Find("loading");
		mInLoading = false;
		
		mIcon.gameObject.SetActive(true);
		m_materias.Add(mIcon.renderer.material);
		if(mLoading != null){
			mLoading.gameObject.SetActive(false);
			m_materias.Add(mLoading.renderer.material);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (m_isResetScale)
        {
            // While m_isResetScale is set, the scale is forced to 0.4 every frame, which overrides
            // any other scale change.
            transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
	}
	
	void OnDestroy() {
		LoginManager.Instance.removeCallback(onFinishLoadIcon);
	}
	
	public void onFinishLoadIcon(Texture2D tex)
	{
		SetStatus(false);
		SetTexture(tex);
		
	}
	
	public void SetTexture(Texture2D tex)
	{
		mIcon.renderer.material.mainTexture = tex;
	}
	public void SetToLoading()
	{
		SetStatus(true);
		mLoading.renderer.material.mainTexture = Resources.Load("loading") as Texture2D;
	}
	
	void SetStatus(bool is_loading)
	{
		// Returning early on an unchanged state skips repeat activation calls.
		if(is_loading == mInLoading)
		{
			return;
		}
		
		mInLoading = is_loading;
		mIcon.gameObject.SetActive(!mInLoading);
		mLoading.gameObject.SetActive(mInLoading);
	}

    public void UpdateFogSetting(Color c, Vector2 v)
    {
        // The icon's and the loading child's materials, gathered in Awake, receive the fog values.
        foreach (var item in m_materias)
        {
            item.SetVector("_FogSetting", v);
            item.SetColor("_FogColor", c);
        }
    }
}
