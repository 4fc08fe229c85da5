/*
 * Maps stage names to chooser specs read from a JSON resource under PlayerModelConfig, falling
 * back to StageChooserList_default when the named file cannot be loaded. GetTactic looks up the
 * stage and builds a TacticChooser from the first space-separated word of its spec. It passes the
 * optional second and third words as comeback and fail overrides and returns that chooser's pick;
 * unknown stages yield null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageChooserList
{
	string mConfigFileName	=	string.Empty;
	public string ConfigFileName
	{
		get{return mConfigFileName;}
	}
	private const string CONFIG_FILE_NAME	=	"StageChooserList_default";
	Dictionary<string,string> mStageMap	=	new Dictionary<string,string>();
	TextAsset mText;
	TacticChooser	mChooserBuff;
	public string	mNameForReport	=	string.Empty;
	public StageChooserList(string filename=CONFIG_FILE_NAME)
	{
		if(filename != string.Empty)
			mText	=	Resources.Load("PlayerModelConfig/"+filename) as TextAsset;
		if(mText==null)
		{
			Debug.Log("PlayerModel: Load StageChooserList file error: "+filename);
			mConfigFileName	=	CONFIG_FILE_NAME;
			mText	=	Resources.Load("PlayerModelConfig/StageChooserList_default") as TextAsset;
		}
		else
		{
			mConfigFileName	=	filename;
		}
		
		// The report name is the text after the last underscore, e.g. "StageChooserList_default"
		// gives "default".
		string[] name_parts	=	mConfigFileName.Split('_');
		mNameForReport		=	name_parts[name_parts.Length-1];
		if(mText!=null)
		{
			Debug.Log("PlayerModel: Load StageChooserList file success: "+mConfigFileName);
		}
		
		// If parsing throws, the error is logged and the map keeps whatever entries were added
		// before the failure.
		try
		{
			Hashtable root_dict	=	JSON.JsonDecode(mText.text) as Hashtable;
			foreach(var s in root_dict.Keys)
			{
				mStageMap.Add((string)s,root_dict[(string)s].ToString());
			}
		}
		catch(Exception)
		{
			Debug.Log("PlayerModel: Parse xml error "+mConfigFileName);
		}
	}
	public DefaultTestTactic GetTactic(string stage, float comeback_days, int fail_times)
	{
		UnityEngine.Debug.Log("********************[PlayerModel]Call function GetTactic(stage "+stage+", "+comeback_days +" days, failtimes "+fail_times+")");
		
		if(mStageMap.ContainsKey(stage))
		{
			string chooser_name	=	mStageMap[stage];
			
			string[] sp_array	=	chooser_name.Split(' ');
			// A new chooser is built on every call, so only the static comeback counter persists
			// between calls.
			mChooserBuff		=	new TacticChooser(sp_array[0]);
			
			if(sp_array.Length>=3)
				mChooserBuff.Modify(sp_array[1],sp_array[2]);
			else if(sp_array.Length==2)
				mChooserBuff.Modify(sp_array[1],string.Empty);
		}
		else
		{
			return null;
		}
		return mChooserBuff.GetTactic(comeback_days,fail_times);
	}
};
