/*
 * Walks the lobby's Facebook features: the login prompt and its one-time sign-up reward, a refused
 * login, the prompt held back in a sale, exp sync from the Parse_ file, the email request and the
 * gift badge. Tests write facebook.json and Parse_ files into DataPath before StartLobby, steer
 * login through FB.IsLoggedIn and FB.RefuseLogin, and run PlayerLoop for 3.5 s of game time before
 * checking a login's results. FacebookLobbyLogic.shownOnce is static, so tests wanting the
 * automatic prompt reset it.
 */
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests : LobbyTest
{
    void SaveAccount(string json)
    {
        File.WriteAllText(Path.Combine(DataPath, "facebook.json"), json);
    }

    [Fact]
    public void LoginPromptGrantsTheSignUpRewardOnce()
    {
        SaveReturningUser();
        FacebookLobbyLogic.shownOnce = false;
        StartLobby();
        Assert.NotNull(GameObject.Find("FacebookButton"));
        Assert.IsType<FBLoginPrompt>(Dialogs.Current).Login();
        PlayerLoop.Run(3.5f);
        // 12500 is 10000 plus a 2500 sign-up reward.
        Assert.Equal(12500, User.Credits);
        Assert.True(User.IsFBUser);
        Assert.True(User.Resources.ContainsKey("FBLoginBonus"));
        Assert.Null(GameObject.Find("FacebookButton"));
        Assert.StartsWith("You've successfully connected!", Assert.IsType<GenericDialog>(Dialogs.Current).Message);
        Assert.Single(Directory.GetFiles(DataPath, "Parse_*.json"));

        // The session expires; logging in again from the gift button grants no second reward.
        Dialogs.Current.Close();
        FB.IsLoggedIn = false;
        Click("GiftButton");
        Assert.IsType<GenericDialog>(Dialogs.Current).Ok();
        Assert.IsType<FBLoginPrompt>(Dialogs.Current).Login();
        PlayerLoop.Run(3.5f);
        // Still 12500 after the second login, with FBLoginBonus already stored.
        Assert.Equal(12500, User.Credits);
    }

    [Fact]
    public void ConnectButtonLoginTakesTheHigherCloudExp()
    {
        SaveAccount("""{"Id": "42"}""");
        File.WriteAllText(Path.Combine(DataPath, "Parse_42.json"), """{"Exp": 5000}""");
        SaveReturningUser();
        StartLobby();
        Click("FacebookButton");
        Assert.IsType<FBLoginPrompt>(Dialogs.Current).Login();
        PlayerLoop.Run(3.5f);
        // Takes the file's exp of 5000, and level 4 matches LevelUpFollowsGameConfigTable for 5000
        // with all levels.
        Assert.Equal((5000d, 4), (User.Exp, User.LevelNum));
        Assert.Equal(12500, User.Credits);
    }

    [Fact]
    public void RefusedLoginGrantsNothing()
    {
        SaveReturningUser();
        FacebookLobbyLogic.shownOnce = false;
        FB.RefuseLogin = true;
        StartLobby();
        Assert.IsType<FBLoginPrompt>(Dialogs.Current).Login();
        PlayerLoop.Run(3.5f);
        Assert.Equal(10000, User.Credits);
        Assert.False(User.IsFBUser || User.Resources.ContainsKey("FBLoginBonus"));
        Assert.Contains("FacebookAuthFailed", StatsManager.Instance.Events);
        Assert.NotNull(GameObject.Find("FacebookButton"));
    }

    [Fact]
    public void NoLoginPromptDuringASale()
    {
        // The sale spans now and shownOnce is reset, so the null dialog shows the sale alone held
        // the prompt back.
        SetPlatformConfig("SaleConfig", """{"Sales": [{"StartDate": "2000-01-01T00:00:00", "EndDate": "2100-01-01T00:00:00"}]}""");
        SaveReturningUser();
        FacebookLobbyLogic.shownOnce = false;
        StartLobby();
        Assert.Null(Dialogs.Current);
    }

    [Fact]
    public void FacebookUserIsSyncedAndAskedForEmail()
    {
        SaveAccount("""{"Id": "42"}""");
        File.WriteAllText(Path.Combine(DataPath, "Parse_42.json"), """{"Exp": 5000}""");
        SaveReturningUser(u => u.IsFBUser = true);
        // Already a Facebook user, the user syncs on start without a click; 'email' appearing in
        // facebook.json shows the email request.
        StartLobby();
        Assert.Equal((5000d, 4), (User.Exp, User.LevelNum));
        Assert.Contains("email", File.ReadAllText(Path.Combine(DataPath, "facebook.json")));
    }

    [Fact]
    public void GiftButtonOpensGiftsAndTheBadgeIsRefreshed()
    {
        SaveAccount("""{"Id": "42", "Requests": [{"Id": "r1", "From": "Ann", "Credits": 100}]}""");
        SaveReturningUser();
        StartLobby();
        var badge = Object.FindObjectOfType<FacebookLobbyLogic>().GiftBadge;
        // One pending request sets the badge to 1; opening the gifts collects its 100 credits and
        // hides the badge.
        Assert.Equal(1, badge.Amount);
        Click("GiftButton");
        var gifts = Assert.IsType<FBGiftDialog>(Dialogs.Current);
        gifts.Open();
        Assert.Equal(10100, User.Credits);
        Assert.False(badge.gameObject.activeSelf);
        gifts.Close();
        // The badge also counts RocketGift: resuming brings it to 1, and 30 s of game time later
        // it has refreshed to 0 on its own.
        User.SetResource("RocketGift", 1);
        PlayerLoop.SendPause(false);
        Assert.Equal(1, badge.Amount);
        User.SetResource("RocketGift", 0);
        PlayerLoop.Run(30);
        Assert.Equal(0, badge.Amount);
    }

    [Fact]
    public void GiftButtonWhileLoggedOutAsksToLogIn()
    {
        SaveReturningUser();
        StartLobby();
        Click("GiftButton");
        var dialog = Assert.IsType<GenericDialog>(Dialogs.Current);
        Assert.Equal("You need to be logged into Facebook to send and receive gifts.", dialog.Message);
        dialog.Ok();
        Assert.IsType<FBLoginPrompt>(Dialogs.Current);
    }
}
