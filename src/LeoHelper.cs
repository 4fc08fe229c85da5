/// <summary>
/// Splits response messages into named string fields with ExternalCallParameterParser, in a fixed
/// order for each message kind. Each helper uses &amp;= rather than &amp;&amp;, so every Parse call
/// still runs and every out value is assigned. The result is true only if all fields were present.
/// For example, "0#42#x" gives login result "0", userId "42", userName "x", an empty accountType
/// and false.
/// </summary>
public static class LeoHelper
{
	public static bool ParseLoginResponse(string message, out string result, out string userId, out string userName, out string accountType)
	{
		ExternalCallParameterParser paramParser = new ExternalCallParameterParser(message);
		bool ret = true;
		ret &= paramParser.Parse(out result);
		ret &= paramParser.Parse(out userId);
		ret &= paramParser.Parse(out userName);
		ret &= paramParser.Parse(out accountType);
		return ret;
	}
	
	public static bool ParseIAPListenerResponse(string message, out string result, out string productId)
	{
		ExternalCallParameterParser paramParser = new ExternalCallParameterParser(message);
		bool ret = true;
		ret &= paramParser.Parse(out result);
		ret &= paramParser.Parse(out productId);
		return ret;
	}
	
	public static bool ParseJiFenQiangResponse(string message, out string result, out string placementId, out string rewardName, out string rewardAmount, out string totalRewardAmount)
	{
		ExternalCallParameterParser paramParser = new ExternalCallParameterParser(message);
		bool ret = true;
		ret &= paramParser.Parse(out result);
		ret &= paramParser.Parse(out placementId);
		ret &= paramParser.Parse(out rewardName);
		ret &= paramParser.Parse(out rewardAmount);
		ret &= paramParser.Parse(out totalRewardAmount);
		return ret;
	}
}
