using UnityEngine;

/// <summary>
/// Plays the named Animator state when the object receives an OnTap message.
/// </summary>
public class SimpleInteractionPlayer : MonoBehaviour {

	//interaction property
	public string animatorState;
	
	//go private property
	private Animator m_animator;
	
	void Awake()
	{
		m_animator = this.GetComponent<Animator>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	//change animator state
	void OnTap()
	{
		m_animator.Play(animatorState);
	}
	
	void OnDestroy()
	{
	}
}
