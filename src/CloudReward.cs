using System;

// A reward code as the server describes it.
public class CloudReward
{
    public string RewardCode;
    public RewardType RewardTypeValue;
    public string Name;
    public string Value1;
    public string Value2;
    public DateTime StartTime;
    public DateTime EndTime;
}
