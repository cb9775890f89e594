using RTUI;

/// <summary>
/// Shows the daily streak and its grant; the lobby grants the credits when it closes.
/// </summary>
public class DailyBonusDialog : DialogView
{
    public int DisplayStreak;
    public int StreakMultiplier;
    public int Streak;
    public double VipCreditGrant;
    public double TotalCreditGrant;

    public void Init(int displayStreak, int streakMultiplier, int streak, double vipCreditGrant, double totalCreditGrant)
    {
        DisplayStreak = displayStreak;
        StreakMultiplier = streakMultiplier;
        Streak = streak;
        VipCreditGrant = vipCreditGrant;
        TotalCreditGrant = totalCreditGrant;
    }
}
