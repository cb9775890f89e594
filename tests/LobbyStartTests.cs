/*
 * Starts the lobby from a saved user and checks what it restores and triggers: bundle config and
 * card art read from the data folder, the saved scroll position, a dated offer, scheduled
 * notifications, featured-machine rotation, the Escape key, scrolling and resume. Each test saves
 * the user first, then runs half a second of start-up frames.
 */
using System;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class LobbyStartTests : LobbyTest
{
    [Fact]
    public void LobbyStartsFromTheSavedUserAndDiskConfig()
    {
        SaveReturningUser(u => { u.LobbyPositionSaved = true; u.LastLobbyPosition = 0.4; });
        // A config newer than the app's copy is expected to win from disk, which the tracker
        // reports as Disk, and it adds the remote card whose art is the PNG written next.
        File.WriteAllText(Path.Combine(DataPath, "Bundles.bytes"), NewBundles);
        File.WriteAllBytes(Path.Combine(DataPath, "RemoteMachine.png"), Png);
        // The offer opens on the lobby-loaded trigger only because its date window spans the
        // current time.
        SetPlatformConfig("SpecialOfferConfig", """
            {"Offers": [{"Trigger": "LobbyLoadedTrigger", "Title": "Big sale", "StartDate": "2000-01-01T00:00:00", "EndDate": "2100-01-01T00:00:00"}]}
            """);

        var lobby = StartLobby();

        Assert.IsType<LobbyGameState>(GameStateMachine.Instance.CurrentState);
        Assert.Equal("Bundles: Disk", UnityEngine.Object.FindObjectOfType<BundleTracker>().Shown);
        Assert.Equal(new[] { "Lucky7", "RemoteMachine" }, UnityEngine.Object.FindObjectsOfType<LobbyCard>().Where(c => c.Bundle != null).Select(c => c.name));
        Assert.Equal(Png, GameObject.Find("RemoteMachine").GetComponent<tk2dSlicedSprite>().texture.bytes);
        Assert.Equal("Lucky7", GameObject.Find("Lucky7").GetComponent<tk2dSlicedSprite>().spriteName);
        Assert.Equal(0.4f, lobby.ScrollArea.Value);
        Assert.Equal("Big sale", Assert.IsType<SpecialOfferDialog>(Dialogs.Current).Title);
        Assert.Contains("LobbyReturn", ELANManager.Scheduled.Keys);
        Assert.Contains("Noon", ELANManager.Scheduled.Keys);
        Assert.Equal(3, User.GetResource("RocketCards").Count);
        Assert.Contains("Lobby_StartCompleted", StatsManager.Instance.Events);
    }

    [Fact]
    public void FeaturedMachineIsPickedForLevelsOverSeven()
    {
        // Level 8 is the first level above the cutoff, so exactly one machine is picked, stamped
        // with today's date, and the day counter starts at 0.
        SaveReturningUser(u => { u.Experiments["FeaturedMachine"] = 1; u.LevelNum = 8; });
        StartLobby();
        string featured = Assert.Single(User.FeaturedMachines);
        Assert.True(GameObject.Find(featured).GetComponent<LobbyCard>().IsFeaturedMachine);
        Assert.Equal(DateTime.Today, User.GetDate("FeaturedMachine").Value.Date);
        Assert.Equal(0, User.GetResource("FeaturedMachineDays").Count);
    }

    /// <summary>
    /// The counter holds the days the current pick has run: the same day leaves it, a new day adds
    /// one, and a new day at 2 swaps in a machine not yet listed, resets to 0 and shows it on the
    /// tall card; a pick missing from the layout is replaced at once.
    /// </summary>
    [Theory]
    [InlineData("Lucky7,GoldRush", 8, 0, 2, 2, "Lucky7", null)]       // same day: unchanged
    [InlineData("Lucky7,GoldRush", 8, 1, 0, 1, "Lucky7", null)]       // a new day counts
    [InlineData("Lucky7,GoldRush", 8, 1, 2, 0, "WildWest", "WildWest")] // third day: rotates to one not featured yet
    [InlineData("Lucky7,GoldRush", 7, 1, 2, 2, "Lucky7", null)]       // level 7: no featured machine
    [InlineData("Gone,Lucky7,GoldRush", 8, 0, 1, 0, "WildWest", null)] // not in the layout: picked again
    public void FeaturedMachineRotation(string featured, int level, int daysAgo, int days, int expectedDays, string expectedFirst, string tallCard)
    {
        SaveReturningUser(u =>
        {
            u.Experiments["FeaturedMachine"] = 1;
            u.LevelNum = level;
            u.FeaturedMachines.AddRange(featured.Split(','));
            // With daysAgo 0 the stamp stays on today, so nothing advances; with 1 this start
            // counts as a new day.
            u.SetDate("FeaturedMachine", DateTime.Now.AddDays(-daysAgo));
            u.SetResource("FeaturedMachineDays", days);
        });
        StartLobby();
        Assert.Equal(expectedFirst, User.FeaturedMachines[0]);
        Assert.Equal(expectedDays, User.GetResource("FeaturedMachineDays").Count);
        Assert.Equal(tallCard, LobbyPage.FeaturedCardTall.Bundle?.Name);
    }

    [Fact]
    public void BackKeyAsksToQuitAndScrollPositionIsSaved()
    {
        SaveReturningUser();
        var lobby = StartLobby();
        lobby.ScrollArea.Value = 0.3f;
        // Escape is handled on the next frame, which stores the scroll position before the quit
        // dialog opens.
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.Tick();
        Assert.Equal(0.3f, (float)User.LastLobbyPosition);
        var dialog = Assert.IsType<GenericDialog>(Dialogs.Current);
        Assert.Equal("Quit Game", dialog.Title);
        dialog.Ok();
        Assert.True(Application.QuitRequested);
    }

    /// <summary>
    /// Without SaveReturningUser the user is new, so start-up dialogs are open and CurrentLobby
    /// stays -1 while any of them blocks the key.
    /// </summary>
    [Theory]
    [InlineData(true, 1)]   // a new user goes through the lobby loader back to the lobby
    [InlineData(false, -1)] // an open dialog blocks the key
    public void BackKeyForANewUser(bool closeDialogs, int currentLobby)
    {
        StartLobby();
        while (closeDialogs && Dialogs.Current != null)
            Dialogs.Current.Close();
        Input.PressKey(KeyCode.Escape);
        // The lobby scene is loaded in both cases; only CurrentLobby tells them apart.
        PlayerLoop.Run(0.1f);
        Assert.Equal("Lobby", Application.loadedLevelName);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LobbyBehaviour>());
        Assert.Equal(currentLobby, User.CurrentLobby);
    }

    [Fact]
    public void ScrollButtonsAndCenteringMoveTheScrollArea()
    {
        SaveReturningUser();
        var lobby = StartLobby();
        lobby.ScrollArea.Value = 0.5f;
        // Each button moves the value by 0.1, animated to completion within 0.6 seconds;
        // comparisons use three decimals.
        lobby.ScrollRightButton.Click();
        PlayerLoop.Run(0.6f);
        Assert.Equal(0.6f, lobby.ScrollArea.Value, 3);
        lobby.ScrollLeftButton.Click();
        PlayerLoop.Run(0.6f);
        Assert.Equal(0.5f, lobby.ScrollArea.Value, 3);
        lobby.CenterLobbyOnCard(1500);
        PlayerLoop.Run(0.6f);
        // A card at 1500 is expected to center at about 0.803.
        Assert.Equal(0.75f + 0.25f / 4.75f, lobby.ScrollArea.Value, 3);
    }

    [Fact]
    public void ResumeStartsASessionAndChecksBonusAndFeaturedMachine()
    {
        SaveReturningUser();
        StartLobby();
        User.SetDate("ConsecutiveDailyBonusLocal", DateTime.Now.AddDays(-1));
        User.Experiments["FeaturedMachine"] = 1;
        User.LevelNum = 8;
        ELANManager.NotifID = 7;
        // An unpause acts as the app coming back: the day-old bonus date opens the daily bonus
        // dialog, the flags set after start cause a featured pick now, and the stored notification
        // id is cleared to 0.
        PlayerLoop.SendPause(false);
        Assert.IsType<DailyBonusDialog>(Dialogs.Current);
        Assert.Single(User.FeaturedMachines);
        Assert.Contains("SessionStart", StatsManager.Instance.Events);
        Assert.Equal(0, ELANManager.GetNotifID());
    }
}
