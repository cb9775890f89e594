/*
 * Plays the lobby's daily streak bonus and timed collect button end to end: each test saves a
 * user, starts the lobby, then reads the dialog or taps buttons by object name and checks the
 * stored user. The sums asserted imply a starting balance of 10000 wherever a test leaves Credits
 * alone.
 */
using System;
using UnityEngine;
using Xunit;

public class DailyBonusTests : LobbyTest
{
    [Fact]
    public void FirstVisitOfTheDayGrantsTheStreakBonusWithVipShare()
    {
        // 500 VIP points add a share of 125 to the base 500, so 625, and 10625 after closing.
        SaveUser(u => u.SetResource("VIPPoints", 500));
        StartLobby();
        var dialog = Assert.IsType<DailyBonusDialog>(Dialogs.Current);
        Assert.Equal((1, 125d, 625d), (dialog.DisplayStreak, dialog.VipCreditGrant, dialog.TotalCreditGrant));
        dialog.Close();
        Assert.Equal(10625, User.Credits);
        Assert.Equal(1, User.GetResource("ConsecutiveDailyBonus").Count);
        Assert.Equal(DateTime.Today, User.GetDate("ConsecutiveDailyBonusLocal").Value.Date);
        Assert.Contains("WelcomeBack", ELANManager.Scheduled.Keys);
    }

    [Theory]
    [InlineData(-1, 0, 1, 1)] // never collected: new streak
    [InlineData(1, 2, 3, 3)]  // collected yesterday: continued
    [InlineData(2, 4, 1, 1)]  // two days ago: reset
    [InlineData(1, 5, 6, 5)]  // the multiplier is capped at 5
    public void Streak(int daysAgo, int streak, int displayStreak, int multiplier)
    {
        SaveUser(u =>
        {
            if (daysAgo >= 0)
                u.SetDate("ConsecutiveDailyBonusLocal", DateTime.Now.AddDays(-daysAgo));
            u.SetResource("ConsecutiveDailyBonus", streak);
        });
        StartLobby();
        var dialog = Assert.IsType<DailyBonusDialog>(Dialogs.Current);
        // Yesterday at streak 2 gives day 3 and 500 × 3 = 1500; at streak 5 the day shown is 6 but
        // the pay stays 500 × 5 = 2500.
        Assert.Equal((displayStreak, multiplier, 500d * multiplier), (dialog.DisplayStreak, dialog.Streak, dialog.TotalCreditGrant));
        dialog.Close();
        Assert.Equal(displayStreak, User.GetResource("ConsecutiveDailyBonus").Count);
    }

    [Fact]
    public void TimedBonusIsCollectedAndTheTimerRestarts()
    {
        // 61 minutes since the last collection is past the ready time, so CollectText shows
        // instead of a countdown.
        SaveReturningUser(u => u.LastCollection = DateTime.Now.AddMinutes(-61));
        Serve("/Android/Challenges.json", """{"FileVersion": 1, "Challenges": [{"Id": "C1", "Type": "CollectHourly", "Goal": 3}]}""");
        StartLobby();
        Assert.NotNull(GameObject.Find("CollectText"));
        Click("CollectButton");
        Assert.Equal(10500, User.Credits);
        Assert.Equal(0, User.GetResource("WinPoints").Count);
        Assert.Equal(1, User.GetResource("Challenge_C1").Count);
        Assert.Contains("DailyBonus", ELANManager.Scheduled.Keys);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<FlyupText>(), f => f.Text == "+500 Credits");
        Assert.NotNull(GameObject.Find("NextBonusInText"));
        // After collecting, the restarted countdown reads just under an hour.
        Assert.StartsWith("00:59:", GameObject.Find("CollectButton").GetComponent<tk2dTextMesh>().text);
    }

    [Fact]
    public void CountdownShowsHoursAndATapBeforeItEndsDoesNothing()
    {
        // LastCollection 0.9 s ahead keeps the 125-minute countdown at exactly 02:05:00 despite
        // the time taken to start the lobby.
        SaveReturningUser(u => { u.DailyBonusMinuteDuration = 125; u.LastCollection = DateTime.Now.AddSeconds(0.9); });
        StartLobby();
        Assert.Equal("02:05:00", GameObject.Find("CollectButton").GetComponent<tk2dTextMesh>().text);
        Click("CollectButton");
        Assert.Equal(10000, User.Credits);
    }

    [Theory]
    [InlineData(960, 100, 1510, 10)] // VIP player below the threshold before collecting
    [InlineData(1000, 0, 1500, 0)]   // at the threshold: no win points
    public void WinPointsWhenTheBalanceWasLow(double credits, double vipPoints, double creditsAfter, double winPoints)
    {
        // 960 + 550 = 1510 with 10 win points; at 1000 without VIP points the grant is 500 and no
        // win points follow.
        SaveReturningUser(u => { u.Credits = credits; u.SetResource("VIPPoints", vipPoints); u.LastCollection = DateTime.Now.AddHours(-2); });
        StartLobby();
        Click("CollectButton");
        Assert.Equal(creditsAfter, User.Credits);
        Assert.Equal(winPoints, User.GetResource("WinPoints").Count);
    }
}
