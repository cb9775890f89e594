// Stand-in for the analytics service: prints each event with its data and keeps the event names.
using System.Collections.Generic;
using UnityEngine;

public class StatsManager
{
    public static readonly StatsManager Instance = new StatsManager();

    public string GameLocation;
    public List<string> Events = new List<string>();

    public void QuickEvent(string name)
    {
        LogEvent(name, null);
    }

    public void QuickEvent(string name, bool immediate)
    {
        LogEvent(name, null);
    }

    public void LogEvent(string name, Dictionary<string, object> data)
    {
        Events.Add(name);
        Debug.Log("Stats [" + GameLocation + "] " + name + " " + MiniJSON.Json.Serialize(data));
    }

    public void LogEvent(string name, Dictionary<string, object> data, bool immediate, long value, bool heartbeat)
    {
        LogEvent(name, data);
    }

    public void AppendHeartbeatStatsData(string flow, string source, double amount)
    {
        LogEvent("Heartbeat" + flow, new Dictionary<string, object>() { { source, amount } });
    }

    public void SessionStart()
    {
        LogEvent("SessionStart", null);
    }

    public void SendExperimentStats()
    {
        LogEvent("ExperimentStats", null);
    }
}
