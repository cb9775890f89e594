// Stand-in for ELAN, the local-notification plugin: keeps the scheduled notifications in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScheduledNotification
{
    public DateTime UtcTime;
    public string Message;
}

public static class ELANManager
{
    public static int NotifID; // the notification the app was opened from (set by the host/tests)
    public static Dictionary<string, ScheduledNotification> Scheduled = new Dictionary<string, ScheduledNotification>();

    public static int GetNotifID()
    {
        return NotifID;
    }

    public static void ClearNotifID()
    {
        NotifID = 0;
    }

    public static void ScheduleNotification(string id, DateTime utcTime, string message)
    {
        Scheduled[id] = new ScheduledNotification() { UtcTime = utcTime, Message = message };
        Debug.Log("ELAN: " + id + " at " + utcTime.ToString("u") + ": " + message);
    }

    public static void CancelNotification(string id)
    {
        Scheduled.Remove(id);
    }
}
