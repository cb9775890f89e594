/// <summary>
/// PlatformConfig section: local notifications scheduled when their trigger fires.
/// </summary>
public class IncentiveConfig
{
    public TriggeredNotification[] Notifications;
}

public class TriggeredNotification
{
    public string Trigger; // name of the Trigger type
    public string Id;
    public string Message;
    public double DelayMinutes;
}
