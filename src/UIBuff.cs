/*
 * Plays the pre-game buff items at the start of a level. Other code registers each bought item
 * with flyToTarget, which gives a fly icon a target anchor and an effect callback, and marks three
 * readiness flags through setCanShowBuff. Once all three flags are set, Update runs a single time:
 * it gets the color block position from GameLogic, pauses game time and blocks moves, then
 * launches the icons one after another with startFly and, if a color buff exists, schedules
 * changeColor. init clears this state before the next level.
 */
using UnityEngine;
using System.Collections;

public class UIBuff : MonoBehaviour {
	public FlyIcon [] m_flyBuffs;
	public UISprite [] m_icons;
	public Transform m_scoreAnchor;
	public Transform m_stepAnchor;
	public Transform m_colorAnchor;

	public Color m_scoreBuffColor;
	public Color m_normalColor;

	public TweenScale m_bgEffect;

	public UILabel m_score;
	private int m_x;
	private int m_y;

	///飞行间隔
	public float m_flySpaceTime = 0.5f;
	bool m_hasShow = false;
	bool m_hasBuff = false;
	bool m_hasColor = false;

	/// <summary>
	/// One readiness flag per ShowBuffFlag value, indexed by the enum's integer value; Update waits
	/// until all three are true.
	/// </summary>
	bool[] m_canShowFlag = new bool[3];

	/// <summary>
	/// Converts a viewport point through the camera named CameraUI into world space, then into the
	/// local space of the color anchor's parent, with z flattened to 0; it needs that camera to
	/// exist.
	/// </summary>
	public void setColorPos(Vector3 v){
		Camera ui = null;
		foreach(Camera cam in Camera.allCameras){
			if(cam.name == "CameraUI"){
				ui = cam;
				break;
			}
		}
		v = ui.ViewportToWorldPoint(v);
		v = m_colorAnchor.parent.InverseTransformPoint(v);
		v.z = 0;
		m_colorAnchor.localPosition = v;
	}

	public void setColorBlock(int x, int y){
		m_x = x;
		m_y = y;
	}

	void refreshBlock(){
		GameLogic.Singleton.setColorBlock(m_x, m_y);
	}

	void refreshTime(){
		GameLogic.Singleton.AddGameTime(20);
	}

	void refreshStep(){
		// Adds seven steps to the current limit and tells the game head to show the new value.
		GameLogic.Singleton.PlayingStageData.StepLimit += 7;
		UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(GameLogic.Singleton.PlayingStageData.StepLimit);
	}

	void refreshScore(){
		m_score.color = m_scoreBuffColor;
	}

	public void setCanShowBuff(ShowBuffFlag flag){
		m_canShowFlag[(int)flag] = true;
	}

	public void init(){
		m_hasShow = false;
		m_hasBuff = false;
		for(int i = 0; i < m_canShowFlag.Length; i++){
			m_canShowFlag[i] = false;
		}
		m_score.color = m_normalColor;
		m_hasColor = false;
		// Clearing every target makes startFly and changeColor skip icons that were not given a
		// buff this level.
		foreach(FlyIcon fly in m_flyBuffs){
			fly.m_target = null;
		}
		m_bgEffect.gameObject.SetActive(false);
	}

	bool canShow(){
		foreach(bool b in m_canShowFlag){
			if(!b){
				return false;
			}
		}
		return true;
	}

	// Update is called once per frame
	void Update () {
		// m_hasShow makes this run once per init, even though the readiness check is repeated
		// every frame.
		if(!m_hasShow && canShow()){
			int x,y;
			Vector3 v = GameLogic.Singleton.initItem(this, out x, out y);
			if(m_hasBuff){
				// The tween is restarted from its beginning before it is shown and played forward.
				m_bgEffect.PlayForward();
				m_bgEffect.ResetToBeginning();
				m_bgEffect.gameObject.SetActive(true);
				m_bgEffect.Play(true);
			}
			GameLogic.Singleton.PauseTime = true;
			GameLogic.Singleton.m_blockMove = true;
			setColorBlock(x,y);
			StartCoroutine(startFly());
			if(m_hasColor){
				StartCoroutine(changeColor());
			}
			m_hasShow = true;
		}
	}

	IEnumerator changeColor(){
		// Finds the color icon's position among the icons that have targets; each launch is
		// m_flySpaceTime apart, so with flyTime 1.0, spacing 0.5 and the color icon second, the
		// wait is 0.8 + 0.5 × 1 = 1.3 seconds.
		float t = m_flyBuffs[0].m_flyTime - 0.2f;
		int index = -1;
		for(int i = 0; i < m_flyBuffs.Length; i++){
			if(m_flyBuffs[i].m_target != null){
				++index;
				if(m_flyBuffs[i].m_target == m_colorAnchor){
					break;
				}
			}
		}
		t += m_flySpaceTime * index;
		yield return new WaitForSeconds(t);
		refreshBlock();
	}

	IEnumerator startFly(){
		for(int i = 0; i < m_flyBuffs.Length; i++){
			if(m_flyBuffs[i].m_target != null){
				m_flyBuffs[i].startFly();
				yield return new WaitForSeconds(m_flySpaceTime);
			}
		}
		// With no buffs, play resumes right after the launch loop; with buffs, it resumes only
		// after the last flight and the background fade have had time to finish.
		if(!m_hasBuff){
			GameLogic.Singleton.PauseTime = false;
			GameLogic.Singleton.m_blockMove = false;
		}
		// The loop already waited one spacing after the last launch, so this wait ends when that
		// icon lands, at m_flyTime after its start.
		yield return new WaitForSeconds(m_flyBuffs[0].m_flyTime - m_flySpaceTime);
		m_bgEffect.Play(false);
		yield return new WaitForSeconds(m_flySpaceTime);
		if(m_hasBuff){
			GameLogic.Singleton.PauseTime = false;
			GameLogic.Singleton.m_blockMove = false;
		}
	}

	/// <summary>
	/// Maps an item to an anchor and an effect callback: color, then step or time, then score; any
	/// other item returns before a target is set, so that slot never flies.
	/// </summary>
	public void flyToTarget(int i, PurchasedItem item){
		Transform target = null;
		m_flyBuffs[i].m_deactiveWhenFinish = true;
		if(item == PurchasedItem.ItemPreGame_AddEatColor){
			target = m_colorAnchor;
			m_hasColor = true;
			m_flyBuffs[i].m_finishCallback = refreshBlock;
		}else if(item == PurchasedItem.ItemPreGame_AddStepLimit || item == PurchasedItem.ItemPreGame_PlusTime){
			target = m_stepAnchor;
			if(item == PurchasedItem.ItemPreGame_AddStepLimit){
				m_flyBuffs[i].m_finishCallback = refreshStep;
			}else{
				m_flyBuffs[i].m_finishCallback = refreshTime;
			}
		}else if(item == PurchasedItem.ItemPreGame_ExtraScore){
			target = m_scoreAnchor;
			m_flyBuffs[i].m_finishCallback = refreshScore;
		}else{
			return;
		}
		// The icon sprite is named after the enum value's text.
		m_icons[i].spriteName = item.ToString();
		m_hasBuff = true;
		m_flyBuffs[i].m_target = target;
	}
}
