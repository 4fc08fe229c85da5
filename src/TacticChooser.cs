/*
 * Loads a JSON resource whose ComebackList and FailDataList arrays each describe a range and a
 * weighted tactic list. GetTactic first tries a comeback entry that matches the days away and the
 * static use counter, and picks from it. Failing that, it uses the first fail entry whose count
 * range contains fail_count, or returns null. Modify can override each entry's range after
 * construction, by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticChooser
{
	string	mConfigFileName	=	string.Empty;
	private const string CONFIG_FILE_NAME	=	"Chooser_default";

	List<ComebackData> mComebackList= new List<ComebackData>();
	List<FailData>	mFailDataList	=	new List<FailData>();
	private ComebackData mLastComebackData;
	private bool mIsInComebackMode;
	
	private TextAsset mText;
	
	/// <summary>
	/// Holds an inclusive range of days away, a use limit and weighted tactics; MaxDay is optional
	/// and defaults to float.MaxValue.
	/// </summary>
	private class ComebackData
	{
		private float	mMinDays;
		private float	mMaxDays	=	float.MaxValue;
		private float	mMaxModeCount;
		
		private List<DefaultTestTactic> mTactics	=	new List<DefaultTestTactic>();
		private List<float> mChance	=	new List<float>();
		
		public ComebackData()
		{
		}
		
		public void Parse(Hashtable json)
		{
			mMinDays	=	int.Parse(json["MinDay"].ToString());
			if(json["MaxDay"] != null)
				mMaxDays	=	int.Parse(json["MaxDay"].ToString());
			mMaxModeCount	=	int.Parse(json["MaxUsingCount"].ToString());
			ArrayList json_tactics	=	json["Tactic"] as ArrayList;
			foreach(object tactic in json_tactics)
			{
				Hashtable json_tactic	=	tactic as Hashtable;
				string tactic_name		=	json_tactic["Name"].ToString();
				mTactics.Add(TacticReader.GetTactic(tactic_name));
				
				float	chance			=	float.Parse(json_tactic["Chance"].ToString());
				mChance.Add(chance);
			}
		}
		
		public void Modify(float max_using_count,float minday, float maxday = float.MaxValue)
		{
			mMaxModeCount	=	max_using_count;
			mMinDays		=	minday;

			mMaxDays		=	maxday;
		}
		
		/// <summary>
		/// Accepts usedTimes up to and including the limit, and days within the inclusive range.
		/// </summary>
		public bool IsCanUse(float interval_day,int usedTimes)
		{
			if(usedTimes > mMaxModeCount)
				return false;
			if(interval_day >= mMinDays && interval_day <= mMaxDays)
				return true;
			return false;
		}
		
		/// <summary>
		/// Cumulative-weight pick. Example: with chances 0.2, 0.5, 0.3 and a roll of 0.6, the
		/// running sum first reaches 0.7 at index 1. If the weights sum below the roll, the last
		/// tactic is returned; an empty list throws.
		/// </summary>
		public DefaultTestTactic GetTactic()
		{
			float value	=	UnityEngine.Random.Range(0.0f,1.0f);
			float chance_value = 0f;
			for(int i = 0 ; i<mChance.Count; ++i)
			{
				chance_value	+=	mChance[i];
				if(value <= chance_value)
				{
					return mTactics[i];
				}
			}
			return mTactics[mTactics.Count-1];
		}
	};

	/// <summary>
	/// Holds an inclusive range of fail counts, where MaxCount defaults to int.MaxValue, and
	/// weighted tactics picked the same way as ComebackData.
	/// </summary>
	private class FailData
	{
		private int mFailCountMin;
		private int mFailCountMax	=	int.MaxValue;
		
		private List<DefaultTestTactic> mTactics	=	new List<DefaultTestTactic>();
		private List<float> mChance	=	new List<float>();
		
		public FailData()
		{}
		
		public void Parse(Hashtable json)
		{
			mFailCountMin	=	int.Parse(json["MinCount"].ToString());
			
			if(json["MaxCount"] != null)
				mFailCountMax	=	int.Parse(json["MaxCount"].ToString());
			ArrayList json_tactics	=	json["Tactic"] as ArrayList;
			foreach(object tactic in json_tactics)
			{
				Hashtable json_tactic	=	tactic as Hashtable;
				string tactic_name		=	json_tactic["Name"].ToString();
				mTactics.Add(TacticReader.GetTactic(tactic_name));
				
				float	chance			=	float.Parse(json_tactic["Chance"].ToString());
				mChance.Add(chance);
			}
		}
		
		public bool IsCanUse(int fail_count)
		{
			if(fail_count>=mFailCountMin && fail_count <= mFailCountMax)
				return true;
			return false;
		}
		
		public DefaultTestTactic GetTactic()
		{
			// Reseeds Unity's shared global random state from the clock (ticks mod 1000000) before
			// every draw.
			UnityEngine.Random.seed	=	(int)(DateTime.Now.Ticks%1000000);
			float value	=	UnityEngine.Random.Range(0.0f,1.0f);
			float chance_value = 0f;
			for(int i = 0 ; i<mChance.Count; ++i)
			{
				chance_value	+=	mChance[i];
				if(value <= chance_value)
				{
					return mTactics[i];
				}
			}
			return mTactics[mTactics.Count-1];
		}
		
		public void Modify(int fail_count_min,int fail_count_max = int.MaxValue)
		{
			mFailCountMin	=	fail_count_min;
			mFailCountMax	=	fail_count_max;
		}
	};

	public TacticChooser(string filename)
	{
		if(filename != string.Empty)
			mText	=	Resources.Load("PlayerModelConfig/"+filename) as TextAsset;
		if(mText==null)
		{
			Debug.LogError("PlayerModel: Load tactic chooser file error: "+filename);
			mConfigFileName	=	CONFIG_FILE_NAME;
			mText	=	Resources.Load("PlayerModelConfig/Chooser_default") as TextAsset;
		}
		else
		{
			mConfigFileName	=	filename;
		}
		
		if(mText!=null)
		{
			Debug.Log("PlayerModel: Load tactic chooser file success: "+mConfigFileName);
		}
		// Both arrays must be present, since each is enumerated without a null check.
		Hashtable root_dict	=	JSON.JsonDecode(mText.text) as Hashtable;
		
		ArrayList	data_list	=	root_dict["ComebackList"] as ArrayList;
		foreach(object data in data_list)
		{
			Hashtable json_data	=	data as Hashtable;
			ComebackData cb_data	=	new ComebackData();
			cb_data.Parse(json_data);
			mComebackList.Add(cb_data);
		}
		
		data_list	=	root_dict["FailDataList"] as ArrayList;
		foreach(object data in data_list)
		{
			Hashtable json_data	=	data as Hashtable;
			FailData fail_data	=	new FailData();
			fail_data.Parse(json_data);
			mFailDataList.Add(fail_data);
		}
	}
	
	/// <summary>
	/// Static, so it is shared by every chooser; it is incremented on each comeback pick and
	/// checked against each entry's use limit.
	/// </summary>
	public static int mComebackModeUsingCount	=	0;
		
	
	public DefaultTestTactic GetTactic(float comeback_days, int fail_count)
	{
		DefaultTestTactic	test_tactic	=	null;
		ComebackData cd	=	GetValidComebackData(comeback_days);
		if(cd != null)
		{
			test_tactic	=	cd.GetTactic();
			++mComebackModeUsingCount;
			return test_tactic;
		}
		
		FailData fd		=	GetValidFailData(fail_count);
		if(fd != null)
		{
			test_tactic	=	fd.GetTactic();
			return test_tactic;
		}
		
		return null;
		
	}
	/// <summary>
	/// The first valid entry is cached. Later calls recheck only that entry and return null once it
	/// stops matching, without trying the others again.
	/// </summary>
	private ComebackData GetValidComebackData(float comeback_interval_days)
	{
		if(mLastComebackData != null)
		{
			if(mLastComebackData.IsCanUse(comeback_interval_days,mComebackModeUsingCount))
			{
				return mLastComebackData;
			}
			
			return null;
		}
		
		for(int i = 0; i<mComebackList.Count; ++i)
		{
			if(mComebackList[i].IsCanUse(comeback_interval_days,mComebackModeUsingCount))
			{
				mLastComebackData	=	mComebackList[i];
				break;
			}
		}
		
		return mLastComebackData;
	}
	
	/// <summary>
	/// Returns the first entry in list order whose range contains fail_count.
	/// </summary>
	private FailData GetValidFailData(int fail_count)
	{
		for(int i = 0; i<mFailDataList.Count; ++i)
		{
			if(mFailDataList[i].IsCanUse(fail_count))
			{
				return mFailDataList[i];
			}
		}		
		return null;
	}
	
	/// <summary>
	/// Entries are separated by ':' and apply by position; extra entries on either side are
	/// ignored. Comeback items are "limit,minDays[,maxDays]", e.g. "3,0.5,2", and fail items are
	/// "min[,max]". Items with other field counts are skipped, and the literal "null" disables
	/// either override.
	/// </summary>
	public void Modify(string comeback_modify,string fail_modify="")
	{
		if(comeback_modify != "null" && !string.IsNullOrEmpty(comeback_modify))
		{
			string[] array	=	comeback_modify.Split(':');
			for(int i = 0; i<mComebackList.Count && i < array.Length;++i)
			{
				string elem	=	array[i];
				string[] ary_elem	=	elem.Split(',');
				if(ary_elem.Length==3)
					mComebackList[i].Modify(float.Parse(ary_elem[0], System.Globalization.CultureInfo.InvariantCulture),float.Parse(ary_elem[1], System.Globalization.CultureInfo.InvariantCulture),float.Parse(ary_elem[2], System.Globalization.CultureInfo.InvariantCulture));
				else if (ary_elem.Length==2)
					mComebackList[i].Modify(float.Parse(ary_elem[0], System.Globalization.CultureInfo.InvariantCulture),float.Parse(ary_elem[1], System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		if(fail_modify!="null" && !string.IsNullOrEmpty(fail_modify))
		{
			string[] array	=	fail_modify.Split(':');
			for(int i = 0; i<mFailDataList.Count && i < array.Length;++i)
			{
				string elem	=	array[i];
				string[] ary_elem	=	elem.Split(',');
				if(ary_elem.Length==1)
					mFailDataList[i].Modify(int.Parse(ary_elem[0]));
				else if (ary_elem.Length==2)
					mFailDataList[i].Modify(int.Parse(ary_elem[0]),int.Parse(ary_elem[1]));
			}
		}
	}
};
