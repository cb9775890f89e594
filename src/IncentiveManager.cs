/*
 * Every scheduling path goes through Replace, which cancels the notification with the same id
 * before scheduling the new one at the time Util.EnsureGoodTiming returns. CheckAppLink logs which
 * notification opened the app and clears that id. Triggered notifications come from the
 * IncentiveConfig section of the platform config.
 */
using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// Incentives are local notifications (ELANManager), each replaced by id and moved into waking hours.
/// </summary>
public class IncentiveManager
{
    public static readonly IncentiveManager Instance = new IncentiveManager();

    public void CheckAppLink()
    {
        int id = ELANManager.GetNotifID();
        // An id of zero or less means the app was not opened from a notification.
        if (id > 0)
        {
            StatsManager.Instance.LogEvent("NotificationOpened", new Dictionary<string, object>() { { "notifId", id } });
            ELANManager.ClearNotifID();
        }
    }

    public void ScheduleTriggeredNotifications<TTrigger, TParams>(TParams triggerParams) where TTrigger : Trigger
    {
        IncentiveConfig config = PlatformConstants.GetConfig<IncentiveConfig>();
        if (config == null || config.Notifications == null)
            return;
        foreach (TriggeredNotification n in config.Notifications)
        {
            // Matched by the trigger type's name; triggerParams is not read.
            if (n.Trigger == typeof(TTrigger).Name)
                Replace(n.Id, DateTime.UtcNow.AddMinutes(n.DelayMinutes), n.Message);
        }
    }

    public void FlushAndCreateNoonIncentive()
    {
        DateTime noon = DateTime.Today.AddHours(12);
        // At 15:00 today's noon has passed, so tomorrow's noon is used.
        if (noon <= DateTime.Now)
            noon = noon.AddDays(1);
        Replace("Noon", Util.ConvertToUTC(noon), "Free credits are waiting for you!");
    }

    public void FlushAndCreateWelcomeBackIncentive(int amount)
    {
        Replace("WelcomeBack", DateTime.UtcNow.AddHours(24), "Welcome back! Collect your " + amount + " bonus credits!");
    }

    public void FlushAndCreateDailyBonusIncentive()
    {
        User user = UserManager.Instance.User;
        // With a 1440-minute duration the bonus is ready one day after the last collection.
        DateTime ready = user.LastCollection.AddMinutes(user.DailyBonusMinuteDuration);
        Replace("DailyBonus", Util.ConvertToUTC(ready), "Your bonus is ready to collect!");
    }

    private void Replace(string id, DateTime utcTime, string message)
    {
        // Cancelling first keeps one id from piling up notifications.
        ELANManager.CancelNotification(id);
        ELANManager.ScheduleNotification(id, Util.EnsureGoodTiming(utcTime), message);
    }
}
