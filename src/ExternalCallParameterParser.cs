/*
 * Reads typed values from a message whose fields are joined by '#', one field per Parse call and
 * in order. Callers must request fields in the order the message lists them.
 */
using UnityEngine;

public class ExternalCallParameterParser
{
	private const char ParamSeparater = '#';
	
	private int paramIdx;
	private string[] parameters;
	
	public ExternalCallParameterParser(string paramString)
	{
		if(paramString != null)
		{
			parameters = paramString.Split(ParamSeparater);
		}
		// Null input leaves an empty array, so every Parse returns false. An empty string instead
		// gives one empty field.
		if(parameters == null)
		{
			parameters = new string[]{};
		}
		paramIdx = 0;
	}
	
	public bool Parse(out bool value)
	{
		double tempNumer;
		// A field that fails to convert is not consumed, so the next call reads the same field
		// again.
		if(paramIdx < parameters.Length && double.TryParse(parameters[paramIdx], out tempNumer))
		{
			// Any nonzero number is true: "2" gives true, "0" gives false.
			value = tempNumer != 0;
			++paramIdx;
			return true;
		}
		else
		{
			value = false;
			return false;
		}
	}
	
	public bool Parse(out int value)
	{
		double tempNumer;
		if(paramIdx < parameters.Length && double.TryParse(parameters[paramIdx], out tempNumer))
		{
			// The cast drops any fraction, rounding toward zero.
			value = (int)tempNumer;
			++paramIdx;
			return true;
		}
		else
		{
			value = 0;
			return false;
		}
	}
	
	public bool Parse(out uint value)
	{
		double tempNumer;
		if(paramIdx < parameters.Length && double.TryParse(parameters[paramIdx], out tempNumer))
		{
			value = (uint)tempNumer;
			++paramIdx;
			return true;
		}
		else
		{
			value = 0;
			return false;
		}
	}
	
	public bool Parse(out long value)
	{
		long tempNumer;
		if(paramIdx < parameters.Length && long.TryParse(parameters[paramIdx], out tempNumer))
		{
			value = tempNumer;
			++paramIdx;
			return true;
		}
		else
		{
			value = 0;
			return false;
		}
	}
	
	public bool Parse(out string value)
	{
		if(paramIdx < parameters.Length)
		{
			value = parameters[paramIdx];
			++paramIdx;
			return true;
		}
		else
		{
			value = string.Empty;
			return false;
		}
	}	
}
