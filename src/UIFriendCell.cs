/*
 * A selectable list cell that shows one social user's icon and name for a heart or key request.
 * setup stores the user and the request type, starts the icon fetch and clears the check. A click
 * toggles the check only while LoginManager still allows asking that user. updateBg redraws the
 * background and the check mark from both facts.
 */
using UnityEngine;

public class UIFriendCell : MonoBehaviour 
{

	public UISprite							m_bg;
	public UITexture						m_icon;
	public UILabel							m_name;
	public UIButton							m_button;
	public UIForwardEvents					m_drag;
	public GameObject						m_checkObj;
	public bool								m_checked;
	
	private SocialUser						m_user;
	private AskFrinedType					m_type;
	
	public SocialUser User{get{return m_user;}}
	
	// Use this for initialization
	void Awake () 
	{
		EventDelegate.Set(m_button.onClick, onClick);
	}
	
	void Start () 
	{
		
	}
	
	
	public void updateBg()
	{
		bool canAsk = false;
		// Any type other than heart or key leaves canAsk false, so the cell is drawn as
		// unavailable.
		if(m_type == AskFrinedType.heart)
		{
			canAsk = LoginManager.Instance.canAskForHeart(m_user);
		}
		else if(m_type == AskFrinedType.key)
		{
			canAsk = LoginManager.Instance.canAskForKey(m_user);
		}
		
		// A user who can't be asked shows the disabled board and no check mark, even when
		// m_checked is true, for example after setSelect(true).
		if(!canAsk)
		{
			m_bg.spriteName = "MailBoard_b";
			m_checkObj.SetActive(false);
		}
		else
		{
			if(m_checked)
			{
				m_bg.spriteName = "MailBoard_a";
			}
			else
			{
				m_bg.spriteName = "MailBoard";
			}
			m_checkObj.SetActive(m_checked);
		}
	}
	public void setup(SocialUser user, AskFrinedType type)
	{
		m_user = user;
		m_type = type;
		m_user.attachIcon(onGetIcon);
		m_name.text = m_user.Name;
		
		m_checked = false;
		updateBg();
	}
	void onGetIcon(Texture2D tex)
	{
		m_icon.mainTexture = tex;
	}
	public void clear()
	{
		m_icon.mainTexture = null;
	}
	
	void onClick()
	{
		// These are the same permission checks updateBg uses, so a click on a user who can't be
		// asked leaves the check unchanged.
		if(m_type == AskFrinedType.heart && !LoginManager.Instance.canAskForHeart(m_user))
		{
			return;
		}
		else if(m_type == AskFrinedType.key && !LoginManager.Instance.canAskForKey(m_user))
		{
			return;
		}
		
		m_checked = !m_checked;
		updateBg();	
	}
	
	public void setSelect(bool select)
	{
		m_checked = select;
		updateBg();
	}
	
	 // Update is called once per frame
	void Update () 
	{
	
	}
}
