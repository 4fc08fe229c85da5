using System;

// A server activity (event) and the dates it runs.
public class ActivityItem
{
    public string Name;
    public DateTime StartDate;
    public DateTime EndDate;
}
