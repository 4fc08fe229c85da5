/*
 * An ordered list of tactic names consumed from the front; the last entry is never removed, so
 * GetTactic keeps returning it. Colon gives an independent copy. ToString strips "TestTactic" and
 * joins with commas, the form LMN.ParseTacticList restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TacticList
{
	List<string> data	=	new List<string>();

	public TacticList()
	{}
	
	public TacticList Colon()
	{
		TacticList ret	=	new TacticList();
		ret.data	=	new List<string>();
		ret.data.AddRange(data);
		return ret;
	}
	
	public void Add(string t)
	{
		data.Add(t);
	}
	
	public string GetTactic()
	{
		if(data.Count==0)
			return null;
		string return_tactic	=	data[0];
		if(data.Count>1)
			data.RemoveAt(0);
		return return_tactic;
	}

	public int GetTacticCount()
	{
		if(data!=null)
			return data.Count;
		return 0;
	}

	/// <summary>
	/// Replaces the contents with the last count entries of source, or all of them if fewer; e.g. 5
	/// entries with count 3 copies indices 2 to 4.
	/// </summary>
	public void GenMoreTactic(TacticList source, int count)
	{
		data.Clear();
		int real_new_count	=	count;
		if(source.data.Count<count)
			real_new_count	=	source.data.Count;
		
		for(int i = source.data.Count - real_new_count; i<source.data.Count; ++i)
		{
			data.Add(source.data[i]);
		}
	}

	public string ToString()
	{
		string ret	=	string.Empty;
		for(int i = 0; i < data.Count; ++i)
		{
			ret	+=	data[i].Replace("TestTactic",string.Empty)+",";
		}
		ret	=	ret.TrimEnd(',');
		return ret;
	}
};
