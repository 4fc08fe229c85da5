/*
 * Handles tappable clouds on the map: each tap raises a saved collect count, and a gold cloud also
 * flies a coin and grants 5 gold after a short delay. The gold cloud registers its transform in
 * static state. checkEveryDayGoldCloud uses that state, comparing server time with the saved time
 * of the last gold collect to decide whether a new day has begun. On a new day it moves the cloud
 * to a random position from vecArray.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UICloudsDropItems : MonoBehaviour 
{
    //蒲公英
    Transform m_flyCoinTarget;
	FlyIcon m_Add5CoinFly;
	GameObject m_cloudCoin;
    public bool isGoldCloud;
    private static bool newDay=false;
    /// <summary>
    /// Candidate positions for the gold cloud, shared by all instances.
    /// </summary>
    public static List<Vector3> vecArray=new List<Vector3>();
    /// <summary>
    /// Transform of the gold cloud, set in Awake; checkEveryDayGoldCloud does nothing while it is
    /// null.
    /// </summary>
    static Transform m_insTransform;

	//---------------------------------------
	//---------------wonder start------------
	//---------------------------------------
	void Awake()
	{
		if(isGoldCloud) {
			m_insTransform=transform;
		}
	}
	void Start ()
	{
		if(isGoldCloud==false) {
			return;
		}
		m_flyCoinTarget = transform;
	}
    void OnDestroy()
    {
        // Any instance being destroyed, gold or not, clears the shared transform and the position
        // list.
        m_insTransform = null;	
        vecArray.Clear();
    }
    public static void checkEveryDayGoldCloud()
    {
        if (m_insTransform == null) {
            return;
        }
        // Without a Kii login the check stops here and the cloud is not moved.
        if (!LoginManager.Instance.IsKiiLogin) {
            newDay = false;
            return;
        } else {
            newDay = true;
        }
        int index;
        // With no saved collect time, newDay stays true from above, so the cloud is relocated.
        if (SaveDataInJson.Instance.HasKeyInt("EveryDayGoldCloud")) {
            DateTime lastTime=DateTime.Parse(SaveDataInJson.Instance.GetString("EveryDayGoldCloud"));
            DateTime serverTime=LoginManager.Instance.ServerTime;
                
            // Only a later server time on a different calendar date counts: saved 23:50 one day
            // and server 00:10 the next is a new day, while two times on the same date are not.
            if (serverTime>lastTime&&(lastTime.Year!=serverTime.Year||lastTime.Month!=serverTime.Month||lastTime.Day!=serverTime.Day)) { //不同一天显示
                newDay=true; 
            }else  {
                newDay=false;
            }
        }else {
        }

        if (newDay && vecArray.Count > 0) {    
            // Reseeding from the current second means calls within the same second pick the same
            // index.
            UnityEngine.Random.seed= System.DateTime.Now.Second;
            // Range excludes its max: index runs 1..Count.
            index= UnityEngine.Random.Range(1,vecArray.Count+1);
       
            // index - 1 gives a list index from 0 to Count - 1.
            m_insTransform.localPosition=vecArray[index-1];    
        }
               
    }
    public void OnCloudClicked()
    {
		//---Achi check---
		AchiveState s = DataManager.Instance.getAchivementState(AchievementType.CloudChaser);
		// Every tap, gold or not, counts toward the CloudChaser achievement and is saved before
		// the gold-only branch.
		GlobalVars.CloudCollectNum++;
		SaveDataInJson.Instance.SetInt("CollectGoldCloudNum",GlobalVars.CloudCollectNum);
		s.m_target = GlobalVars.CloudCollectNum;
		s.refreshState(true);

        if (isGoldCloud == false)
        {
			return;
		}
		m_cloudCoin=UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().cloudCoin;

		m_Add5CoinFly = m_cloudCoin.GetComponent<FlyIcon>();
		m_Add5CoinFly.m_target=m_flyCoinTarget;
		m_Add5CoinFly.startFly();
		// Gold is granted 1.2 s after the coin starts flying, and then the user record is pushed.
		Timer.AddDelayFunc(1.2f,delegate(){

			DataManager.Instance.addGold(5);
            DataManager.Instance.addLocalGold(5);
            LoginManager.Instance.updateUser(true);
		});
      
        // Saves the collect time that checkEveryDayGoldCloud reads back to decide whether a day
        // has passed.
        SaveDataInJson.Instance.SetString("EveryDayGoldCloud",LoginManager.Instance.ServerTime.ToString());

        if (SaveDataInJson.Instance.HasKeyInt("CollectGoldCloudNum")) {
            GlobalVars.CloudCollectNum = SaveDataInJson.Instance.GetInt("CollectGoldCloudNum");
            // The tap was counted above; the count is capped at 10.

            if (GlobalVars.CloudCollectNum >= 10)
                GlobalVars.CloudCollectNum = 10;

            SaveDataInJson.Instance.SetInt("CollectGoldCloudNum",GlobalVars.CloudCollectNum);

        } else {
            
            SaveDataInJson.Instance.SetInt("CollectGoldCloudNum",1);
            GlobalVars.CloudCollectNum = 1;
        }
        // The cloud hides itself after a gold collect; plain clouds return earlier and stay
        // visible.
        gameObject.SetActive(false);
	}
	//---------------------------------------
	//---------------wonder end--------------
	//---------------------------------------
}
