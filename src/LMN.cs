/*
 * Tracks a floating progress value mFx against a queue of integer targets mEFx, and uses both,
 * along with a fail log, to decide which tactic name to hand out for the current stage. Load
 * restores this state from PlayerPrefs or, if nothing usable is saved, calls Reset for the
 * farthest stage. Reset scales that stage's L, M and N config values by a band chosen from
 * back_time and by random factors, and TranslateLMN expands them into the target queue.
 * OnFailStage raises mFx. OnPassStage consumes the head target and carries 70% of the unmet gap
 * into the next one. OnModify reshapes the head targets. Most state-changing methods end with
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class LMN
{
	/// <summary>
	/// One row of the LMNList config, keyed by level name: the sizing values L, M and N, the jump
	/// flag, and the fail and pass tactic lists.
	/// </summary>
	public class Data
	{
		public string mLevel;
		public int L;
		public int M;
		public float N;
		public bool mIsJump;
		public TacticList mToFailTactices;
		public TacticList mToPassTactices;
		
		public Data(string level,int l, int m, float n, bool is_jump,TacticList to_fail,TacticList to_pass)
		{
			mLevel = level;
			L = l;
			M = m;
			N = n;
			mIsJump = is_jump;
			mToFailTactices	=	to_fail;
			mToPassTactices	=	to_pass;
		}
	};
	
	public enum ModifyType{
		ValidBuy,BigBack,SmallBack
	}
	/// <summary>
	/// A half-open band [min, max) of back_time mapped to an integer dv; Reset uses the first band
	/// that matches.
	/// </summary>
	public struct DVData{
		public float min;
		public float max;
		public int dv;
		
		public DVData(float _min, float _max, int _dv)
		{
			min	=	_min;
			max	=	_max;
			dv	=	_dv;
		}
	}
	/// <summary>
	/// Grows with each failure and is compared against the head target mEFx[0] in IsFailTactic.
	/// </summary>
	private float mFx;
	private List<Data> mLMNDatas	=	new List<Data>();
	private List<DVData> mDVList	=	new List<DVData>();
	/// <summary>
	/// Queue of integer targets in which index 0 belongs to the current stage; passing a stage
	/// removes or rewrites the head.
	/// </summary>
	private List<int> mEFx = new List<int>();
	private TacticList mToFailTactices;
	private TacticList mToPassTactices;
	/// <summary>
	/// OnFailStage clears this and OnPassStage sets it; while it is true, IsFailSpecialSituation
	/// returns true.
	/// </summary>
	private bool mIsFirstPlay=true;
	/// <summary>
	/// A bucket holding the failures counted since time, in seconds; AddFailLog opens a new bucket
	/// once the latest is older than SAVE_INTERVAL.
	/// </summary>
	private class FailLogData
	{
		public long time;
		public int fail_count;

		public FailLogData(long t, int count)
		{
			time		=	t;
			fail_count	=	count;
		}
		/// <summary>
		/// Written as "time,count"; SaveFailLog joins the buckets with commas, so LoadFailLog reads
		/// them back as consecutive pairs.
		/// </summary>
		public string ToString()
	{
			return time.ToString()+","+fail_count.ToString();
	}
		public void AddLog()
		{
			++fail_count;
		}
};
	List<FailLogData>	mFailLog	=	new List<FailLogData>();
	/// <summary>
	/// Bucket length in seconds (1800 = 30 minutes) for the fail log.
	/// </summary>
	int SAVE_INTERVAL 	= 1800;
	/// <summary>
	/// Second at which the comeback branch of IsFailSpecialSituation last fired; it starts at 0, so
	/// the first check passes the three-hour test.
	/// </summary>
	private long mComback3Hours;
	/// <summary>
	/// Set by OnValidBuy; a purchase within the past hour keeps the out-of-hearts branch of
	/// IsFailSpecialSituation true.
	/// </summary>
	private long mValidBuyHeartTime;
	
	
	/// <summary>
	/// Both configs are read once, when Singleton first creates the instance.
	/// </summary>
	public LMN()
	{
		LoadDVConfig("DVList");
		LoadLNMConfig("LMNList");
	}
	private static LMN _singelton = null;
    public static LMN Singleton()
    {
        if (_singelton == null)
        {
            _singelton = new LMN();
        }
        return _singelton;
    }
	/// <summary>
	/// Each value has six space-separated fields, "L M N jump failList passList", where the lists
	/// are comma-separated numbers. Example: "10 5 2.5 0 1,3 4" gives L=10, M=5, N=2.5, not jump,
	/// fail [TestTactic1, TestTactic3] and pass [TestTactic4]. Rows are stored in GetKeys order,
	/// and GetNextData treats that order as stage order.
	/// </summary>
	void LoadLNMConfig(string file)
	{
		Webgame.Utility.ConfigOperator config	=	new Webgame.Utility.ConfigOperator(file);
		config.Read();
		
		foreach(string key in config.GetKeys())
		{
			string value	=	config.GetStringValue(key);
			
			string[] array	=	value.Split(' ');
			
			int _l	=	int.Parse(array[0]);
			int _m	=	int.Parse(array[1]);
			float _n =	float.Parse(array[2], System.Globalization.CultureInfo.InvariantCulture);
			bool is_jump	=	array[3] == "1";
			TacticList failList	=	ParseTacticList(array[4]);
			TacticList passList =	ParseTacticList(array[5]);
			
			mLMNDatas.Add(new Data(key,_l,_m,_n,is_jump,failList.Colon(),passList.Colon()));
		}
	}
	
	/// <summary>
	/// Prefixes each comma-separated item with "TestTactic", reversing TacticList.ToString so Load
	/// can restore saved lists. An empty string splits to one empty item and yields the single
	/// entry "TestTactic".
	/// </summary>
	TacticList ParseTacticList(string s)
	{
		TacticList pass_list	=	new TacticList();
		
		string[] array_list	=	s.Split(',');
		for(int i = 0; i<array_list.Length; ++i)
		{
			pass_list.Add("TestTactic"+array_list[i]);
		}
		return pass_list;
	}
	/// <summary>
	/// Each line is "min max dv"; "NaN" in either bound makes that side open by using
	/// float.MinValue or float.MaxValue.
	/// </summary>
	void LoadDVConfig(string file)
	{
		string[] configs	=	Utils.ReadTextFileToArray(file);
		
		foreach(string config in configs)
		{
			DVData dv_data	=	new DVData();
			
			string[] array	=	config.Split(' ');
			if(array[0]=="NaN")
				dv_data.min	=	float.MinValue;
			else
				dv_data.min	=	float.Parse(array[0], System.Globalization.CultureInfo.InvariantCulture);
			
			if(array[1]=="NaN")
				dv_data.max	=	float.MaxValue;
			else
				dv_data.max	=	float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
			dv_data.dv	=	int.Parse(array[2]);
			
			mDVList.Add(dv_data);
		}
	}
	
	/// <summary>
	/// Builds L entries. Every second entry gets a value that alternates between floor(0.66N) and
	/// floor(1.33N), and the rest get 0; M is appended last. Example with L=4, N=3: i=1 gives
	/// floor(1.98)=1, i=3 gives floor(3.99)=3, so the list is [0,1,0,3,M].
	/// </summary>
	void TranslateLMN(Data lmn)
	{
		mEFx.Clear();
		
		float	efx	=	0;
		for(int i = 0; i<lmn.L; ++i)
		{
			int v	=	0;
			if((i+1)%2==0)
			{
				efx	+=	lmn.N;
				if(((i+1)/2)%2==0)
					v	=	Mathf.FloorToInt(1.33f*lmn.N);
				else
					v	=	Mathf.FloorToInt(0.66f*lmn.N);
			}
			
			mEFx.Add(v);
			
			efx	-=	v;
		}

		mEFx.Add(lmn.M);

		// Whenever L is at least 1 the list has two or more entries, so the first stage's target
		// is forced to 0.
		if(mEFx.Count>=2)
			mEFx[0]	=	0;
		
		SetStageList(lmn);

		Save();
	}
	
	/// <summary>
	/// Picks dv from back_time, then scales the stage row: a larger dv shrinks L and grows M and N,
	/// and each value gets an independent random factor from 0.8 to 1.2. Adding 0.5 before the int
	/// cast rounds to nearest. Example with v=5 and a factor of 1.0: both multipliers are 1.0, so
	/// L, M and N equal the config values; with v=0, L is ×1.2 and M is ×0.5.
	/// </summary>
	public void Reset(string cur_stage,float back_time)
	{
		mFx	=	0; // 场景的数值被重置了
		int v	=	0;
		// The first matching band wins; if no band matches, v stays 0.
		foreach(DVData dv_data in mDVList)
		{
			if(back_time >= dv_data.min && back_time < dv_data.max)
			{
				v	=	dv_data.dv;
				break;
			}
		}
		
		Data level_data	=	GetData(cur_stage);
		if(level_data!=null)
		{
			int L	=	(int)(0.5+(1.2f-v/25.0f)*level_data.L*UnityEngine.Random.Range(0.8f,1.2f));
			int M	=	(int)(0.5+(0.5f+v/10.0f)*level_data.M*UnityEngine.Random.Range(0.8f,1.2f));
			float N =	(0.5f+v/10.0f)*UnityEngine.Random.Range(0.8f,1.2f)*level_data.N;
			// Copies the tactic lists, so consuming them later leaves the config row intact.
			TranslateLMN(new Data(cur_stage,L,M,N,level_data.mIsJump,level_data.mToFailTactices.Colon(),level_data.mToPassTactices.Colon()));
		}
	}
	
	int GetDataIndex(string level_name)
	{
		for(int i = 0;i<mLMNDatas.Count;++i)
		{
			if(mLMNDatas[i].mLevel==level_name)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// An unknown name falls back to the "Level0" row; if that row is also missing, the index is -1
	/// and the list indexer throws ArgumentOutOfRangeException.
	/// </summary>
	Data GetData(string level_name)
	{
		int idx	=	GetDataIndex(level_name);
		return idx==-1 ? mLMNDatas[GetDataIndex("Level0")] : mLMNDatas[idx];
	}
	
	/// <summary>
	/// Returns the row after level_name in config order, or null for an unknown name or the last
	/// row.
	/// </summary>
	Data GetNextData(string level_name)
	{
		int idx	=	GetDataIndex(level_name);
		if(idx==-1)
			return null;
		if(idx+1 < mLMNDatas.Count)
			return mLMNDatas[idx+1];
		
		return null;
	}
	
	/// <summary>
	/// True while the accumulated mFx is still below the current target; false when there are no
	/// targets.
	/// </summary>
	public bool IsFailTactic()
	{
		if(mEFx.Count<1)
			return false;
		return mFx	<	mEFx[0];
	}
	
	/// <summary>
	/// Lifts mFx to the head target so IsFailTactic turns false; this needs a non-empty mEFx.
	/// </summary>
	public void SetCurStagePass()
	{
		mFx	=	mEFx[0];
		Save();
	}
	
	/// <summary>
	/// The step shrinks with the total failures kept in the log: 1.3 up to 5 failures, then
	/// linearly down to 0.5 at 90, and 0.5 beyond that. Example with 47 failures: 1.3 - 42/85*0.8 ≈
	/// 0.905.
	/// </summary>
	public void OnFailStage()
	{
		int total_fail_count	=	0;
		for(int i = 0 ; i < mFailLog.Count; ++i)
			total_fail_count	+=	mFailLog[i].fail_count;
		if(total_fail_count<=5)
			mFx	+=		1.3f;
		else if(total_fail_count<=90)
			mFx +=  1.3f - (total_fail_count - 5)/85.0f*0.8f;
		else
			mFx +=	0.5f;
		mIsFirstPlay	=	false;

		Save();
	}

	/// <summary>
	/// On the last configured stage the targets are cleared, and Save writes an empty list that
	/// Load later treats as no saved state.
	/// </summary>
	public void OnPassStage()
	{
		string cur_stage	=	GlobalVars.CurStageData.mConfigFile;
		Data next_data		=	GetNextData(cur_stage);
		if(GetData(cur_stage) == null || next_data == null)// final stage
		{
			mEFx.Clear();
			mFx	=	0;
			Save();
			return;
		}
		else
		{
			if(mEFx.Count==0)
				return;
			
			// Carries 70% of the unmet gap forward. Example: target 10 and mFx 4 give
			// (int)(6*0.7)=4. If mFx has passed the target, the value is zero or negative.
			int efx_left	=	(int)( (mEFx[0] - mFx) *0.7f);
			mIsFirstPlay	=	true;
			
			// Leaving a jump stage for a normal one drops the jump target, discards the carry and
			// loads the next stage's tactic lists.
			if(GetData(cur_stage).mIsJump && ! next_data.mIsJump)//after jump stage back to the normal
			{
				efx_left	=	0;
				mEFx.RemoveAt(0);
				mFx	=	0;
				SetStageList(next_data);
				mIsFirstPlay	=	true;
			}
			else if(GetData(cur_stage).mIsJump && next_data.mIsJump)
			{
				mFx	=	0;
				mToPassTactices	=	next_data.mToPassTactices.Colon();
			}
			else
			{
				bool is_just_jump	=	(!GetData(cur_stage).mIsJump && next_data.mIsJump);
				
				mEFx.RemoveAt(0);
				mFx	=	0;
				
				// With no carry and no targets left, a fresh queue is built for the next stage
				// with back_time 0; otherwise the carry is added to the next target, or becomes
				// the only one.
				if(efx_left <= 0 && mEFx.Count == 0)
				{
					if(next_data != null)
						Reset(next_data.mLevel , 0);
				}
				else
				{	
					if(mEFx.Count>0)
						mEFx[0]	+=	efx_left;
					else
						mEFx.Add(efx_left);
					SetStageList(next_data);
				}
				
				// On entering a jump stage, a 0 target is pushed in front of the carried targets.
				if(is_just_jump)
					AddJumpStage(next_data);
			}
		}
		Save();
	}
	/// <summary>
	/// Replaces the current lists only when the row has a fail list; otherwise the current lists
	/// are kept.
	/// </summary>
	void SetStageList(Data data)
	{
		if(data!=null && data.mToFailTactices!=null) // history user has no strategy
		{
			mToPassTactices	=	data.mToPassTactices.Colon();
			mToFailTactices	=	data.mToFailTactices.Colon();
		}
	}
	/// <summary>
	/// Targets are stored comma-joined and tactic lists in TacticList.ToString form. Both tactic
	/// lists must be non-null here, or ToString throws NullReferenceException.
	/// </summary>
	public void Save()
	{
		string s	=	string.Empty;
		for(int i = 0; i<mEFx.Count; ++i)
		{
			s	+=	mEFx[i]+",";
		}
		
		s	=	s.TrimEnd(',');
		
		PlayerPrefs.SetFloat("LMNFx",mFx);
		PlayerPrefs.SetString("LMNEFx", s);
		PlayerPrefs.SetString("LMNFT",mToFailTactices.ToString());
		PlayerPrefs.SetString("LMNPT",mToPassTactices.ToString());
		PlayerPrefs.SetInt("IsFirstPlay",mIsFirstPlay ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Appends to mEFx, so it expects to run once, on an empty queue. An empty saved target string
	/// sends it down the Reset path for the farthest stage.
	/// </summary>
	public void Load()
	{
		if(PlayerPrefs.HasKey("LMNEFx") && PlayerPrefs.GetString("LMNEFx").Length>0)
		{
			mEFx.AddRange(Utils.ParseIntArray(PlayerPrefs.GetString("LMNEFx").Split(',')));
			mFx	=	PlayerPrefs.GetFloat("LMNFx");
			mToFailTactices	=	ParseTacticList(PlayerPrefs.GetString("LMNFT"));
			mToPassTactices	=	ParseTacticList(PlayerPrefs.GetString("LMNPT"));
			mIsFirstPlay		=	PlayerPrefs.GetInt("IsFirstPlay") == 1;
		}
		else
		{
			string farthest_stage	=	StageData.GetFarthestStage();
			Reset(farthest_stage,0);
		}
	}
	
	/// <summary>
	/// Assigns the row's lists without copying, so tactics drawn afterwards are removed from that
	/// Data row's lists as well.
	/// </summary>
	public void AddJumpStage(Data lmn)
	{
		mEFx.Insert(0,0);
		mFx	=	0;
		mToPassTactices	=	lmn.mToPassTactices;
		mToFailTactices	=	lmn.mToFailTactices;
	}
	
	/// <summary>
	/// Draws from the fail list with 80% probability in a special situation and 20% otherwise; the
	/// remaining draws return "TestTactic2".
	/// </summary>
	public string GetFailTactic()
	{
		bool	is_special	=	IsFailSpecialSituation();
		if(is_special)
			return UnityEngine.Random.Range(0f,1f) < 0.8f ? mToFailTactices.GetTactic() : "TestTactic2";
		else
			return UnityEngine.Random.Range(0f,1f) < 0.2f ? mToFailTactices.GetTactic() : "TestTactic2";
	}
	
	/// <summary>
	/// Sums whole buckets whose start lies inside the window, so the result has 1800-second
	/// granularity.
	/// </summary>
	public int GetFailCountInLastSeconds(long span)
	{
		int c = 0;
		
		long now_sec	=	DateTime.UtcNow.Ticks/TimeSpan.TicksPerSecond;
		long last_min	=	now_sec - span;
		
		for(int i = 0; i<mFailLog.Count;++i)
		{
			if(mFailLog[i].time >= last_min)
			{
				c	+=	mFailLog[i].fail_count;
			}
		}
		return c;
	}
	
	/// <summary>
	/// Checked in order: first play; a comeback of more than 0.125 days with no firing in the last
	/// three hours; or no hearts and none to receive, combined with either fewer failures in the
	/// last hour than MaxHeartCount or a valid purchase in that hour.
	/// </summary>
	private bool IsFailSpecialSituation()
	{
		if(mIsFirstPlay)
			return true;
		long now_sec	=	DateTime.UtcNow.Ticks/TimeSpan.TicksPerSecond;
		if(mComback3Hours < now_sec - 3600*3 && GlobalVars.ComebackDays > 0.125f)
		{
			mComback3Hours	=	now_sec;
			return true;
		}
		if(GlobalVars.HeartCount == 0 && LoginManager.Instance.ReceiveHeart.Count==0 )
		{
			int fail_count	=	GetFailCountInLastSeconds(3600);
			
			long last_hour	=	DateTime.UtcNow.Ticks/TimeSpan.TicksPerSecond - 3600;
			
			if(fail_count < GlobalVars.MaxHeartCount || mValidBuyHeartTime > last_hour)
				return true;
		}
		
		return false;
	}

	public void OnValidBuy()
	{
		mValidBuyHeartTime	=	DateTime.UtcNow.Ticks/TimeSpan.TicksPerSecond;
		if(!PlayerPrefs.HasKey("ValidBuyCount"))
		{
			PlayerPrefs.SetInt("ValidBuyCount",0);
		}
		PlayerPrefs.SetInt("ValidBuyCount",PlayerPrefs.GetInt("ValidBuyCount")+1);
	}
	
	public string GetPassTactic()
	{
		return mToPassTactices.GetTactic();
	}
	
	/// <summary>
	/// Splits the saved string into time/count pairs and ignores an odd trailing item; an empty
	/// string yields no entries. It then prunes old buckets and rewrites the key.
	/// </summary>
	public void LoadFailLog()
	{
		mFailLog.Clear();
		string data	=	PlayerPrefs.GetString("FLog").Trim(',');
		string[] array	=	data.Split(',');
		for(int i = 0;i<array.Length/2; ++i)
		{
			mFailLog.Add(new FailLogData(long.Parse(array[i*2]),int.Parse(array[i*2+1])));
		}
		DeleteLongBefore();
		SaveFailLog();
	}
	
	public void SaveFailLog()
	{
		string v	=	string.Empty;
		for(int i = 0;i<mFailLog.Count;++i)
		{
			v	+=	mFailLog[i].ToString()+",";
		}
		v	=	v.TrimEnd(',');
		PlayerPrefs.SetString("FLog",v);
	}
	
	/// <summary>
	/// The first entry starts at count 0 and is then incremented. Example: the latest bucket starts
	/// at 1000 and now is 2900; 1000+1800 &lt; 2900, so a new bucket opens.
	/// </summary>
	public void AddFailLog()
	{
		long now		=	DateTime.UtcNow.Ticks/TimeSpan.TicksPerSecond;
		if(mFailLog.Count==0)
		{
			mFailLog.Add(new FailLogData(now,0));
		}
		
		if(mFailLog[mFailLog.Count-1].time + SAVE_INTERVAL < now)
		{
			mFailLog.Add(new FailLogData(now,0));
		}
		FailLogData log	=	mFailLog[mFailLog.Count-1];
		log.AddLog();
		
		DeleteLongBefore();
		
		SaveFailLog();
	}

	/// <summary>
	/// Buckets are appended in time order, so removal stops at the first one no more than 3 days
	/// old.
	/// </summary>
	public void DeleteLongBefore()
	{
		long now_sec	=	DateTime.UtcNow.Ticks/TimeSpan.TicksPerSecond;
		long left_bound	=	now_sec - 3*86400;
		int d	=	0;
		for(int i = 0; i <mFailLog.Count ; ++i)
		{
			if(mFailLog[i].time < left_bound)
				++d;
			else break;
		}
		if(d>0)
			mFailLog.RemoveRange(0,d);
	}

	/// <summary>
	/// A purchase is recorded even when no targets remain. With two or more targets, every type
	/// sets the head to mFx - 3N and adds 2.1N to the next target. Example: mFx=4, N=2, [10,6]
	/// becomes [-2,10]. With one target, 70% of the gap is queued as a new target and the head is
	/// set to mFx or mFx+1..2; Range(1,3) on ints yields 1 or 2.
	/// </summary>
	public void OnModify(ModifyType t)
	{
		if(t==ModifyType.ValidBuy)
			OnValidBuy();
		if(mEFx.Count==0) // the final stage is passed: no target left to lower
			return;
		
		if(t==ModifyType.ValidBuy)
		{
			Data cur_stage	=	GetData(StageData.GetFarthestStage());
			if(cur_stage == null)
				return;
			
			if(mEFx.Count>1)
			{
				mEFx[0]	=	(int)(mFx - cur_stage.N*3);
				mEFx[1]	=	(int)(mEFx[1] + cur_stage.N*2.1f);
			}
			else if(PlayerPrefs.GetInt("ValidBuyCount")<=2)
			{
				mEFx.Add((int)((int)(mEFx[0] - mFx) *0.7f));
				mEFx[0]	=	(int)mFx;
			}
			else
			{
				mEFx.Add((int)((mEFx[0] - mFx)*0.7f+5));
				if(UnityEngine.Random.Range(0.0f,1.0f)<0.7f)
				{
					mEFx[0]	=	(int)mFx;
				}
				else
				{
					mEFx[0]	=	(int)mFx + UnityEngine.Random.Range(1,3);
				}
			}
		}
		else if(t == ModifyType.BigBack)
		{
			Data cur_stage	=	GetData(StageData.GetFarthestStage());
			if(cur_stage == null)
				return;
			
			if(mEFx.Count>1)
			{
				mEFx[0]	=	(int)(mFx - cur_stage.N*3);
				mEFx[1]	=	(int)(mEFx[1] + cur_stage.N*2.1f);
			}	
			else
			{
				mEFx.Add((int)((mEFx[0] - mFx) * 0.7f+5));
				if(UnityEngine.Random.Range(0.0f,1.0f)<0.3f)
				{
					mEFx[0]	=	(int)mFx;
				}
				else
				{
					mEFx[0]	=	(int)mFx + UnityEngine.Random.Range(1,3);
				}
			}
		}
		else if(t == ModifyType.SmallBack)
		{
			Data cur_stage	=	GetData(StageData.GetFarthestStage());
			if(cur_stage == null)
				return;
			if(mEFx.Count>1)
			{
				mEFx[0]	=	(int)(mFx - cur_stage.N*3);
				mEFx[1]	=	(int)(mEFx[1] + cur_stage.N*2.1);
			}
			else
			{
				mEFx.Add((int)((mEFx[0] - mFx) * 0.7f+5));
				mEFx[0]	=	(int)mFx + UnityEngine.Random.Range(1,3);
			}
		}
		
		Save();
	}

	/// <summary>
	/// When a non-jump stage has one pass tactic left, it refills the list with 2 to 4 entries
	/// (Range(2,5) on ints) taken from the end of the stage's configured pass list.
	/// </summary>
	public void OnAlmostPassStage()
	{
		Data cur_stage	=	GetData(StageData.GetFarthestStage());
		if(! cur_stage.mIsJump &&  mToPassTactices.GetTacticCount()==1)
		{
			mToPassTactices.GenMoreTactic(cur_stage.mToPassTactices,UnityEngine.Random.Range(2,5));
			Save();
		}
	}
};
