/*
 * Runs the lobby against the test content server, where files registered with Serve are returned
 * and any other path gets a 404. Start-up fetches an upgrade notice, remote config, challenges, a
 * newer bundle config with its card art and asset bundle, and a per-user mod, and the tests check
 * where each result ends up.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class NetworkUpdateTests : LobbyTest
{
    [Fact]
    public void NewerContentIsDownloadedAndShown()
    {
        SaveReturningUser();
        // Paths include the platform folder and content version the lobby requests; the newer
        // bundle config is adopted here with its card image and bundle also present.
        Serve("/Android/VersionUpgrade.txt", """{"upgradeInfo": {"message": "Version 1.1 is out!"}}""");
        Serve("/Android/RemoteConfig.json", """
            {"FileVersion": 2, "DailyBonusMinuteDuration": 30, "Experiments": {"XPromoLobby": 1},
             "CrossPromotion": {"Name": "Other", "Placements": {"LobbyCard": "Promo.png"}}}
            """);
        Serve("/Android/Promo.png", Png);
        Serve("/Android/Challenges.json", """{"FileVersion": 1, "Challenges": []}""");
        Serve("/Content/1.0/Bundles.bytes", NewBundles);
        Serve("/Content/1.0/LobbyCards/Regular/RemoteMachine.png", Png);
        Serve("/Content/1.0/Bundles/Android/RemoteMachine.unity3d", "data");

        var lobby = StartLobby();

        var upgrade = Assert.IsType<GenericDialog>(Dialogs.Current);
        Assert.Equal(("Install Update?", "Version 1.1 is out!"), (upgrade.Title, upgrade.Message));
        upgrade.Ok();
        // Ok opens the store link configured for the lobby.
        Assert.Equal("http://store.example/lobby", Application.LastOpenedURL);
        Assert.Equal(2, User.LastBundleConfig.ConfigVersion);
        Assert.Equal("Bundles: Web", Object.FindObjectOfType<BundleTracker>().Shown);
        Assert.Equal(NewBundles, File.ReadAllText(Path.Combine(DataPath, "Bundles.bytes")));
        Assert.Equal(Png, File.ReadAllBytes(Path.Combine(DataPath, "RemoteMachine.png")));
        Assert.Equal(Png, GameObject.Find("RemoteMachine").GetComponent<tk2dSlicedSprite>().texture.bytes);
        Assert.True(File.Exists(AssetBundleLoader.GetCachePath("RemoteMachineMachine", 0)));
        Assert.Equal("Config v2", Object.FindObjectOfType<ConfigTracker>().Shown);
        Assert.Equal(30, User.DailyBonusMinuteDuration);
        Assert.True(UserManager.Instance.CrossVersionChallengesLoaded);
        Assert.Equal("Promo", lobby.PromoSprite.spriteName);
        Assert.True(lobby.PromoSprite.gameObject.activeSelf);
        Assert.True(AdManager.Instance.LoadedLobbyOnce);
    }

    [Fact]
    public void FailedCardDownloadKeepsTheOldConfig()
    {
        SaveReturningUser();
        Serve("/Content/1.0/Bundles.bytes", NewBundles);
        StartLobby();
        Assert.Equal(1, User.LastBundleConfig.ConfigVersion);
        Assert.Equal("Bundles: App", Object.FindObjectOfType<BundleTracker>().Shown);
        Assert.False(File.Exists(Path.Combine(DataPath, "Bundles.bytes")));
        Assert.Null(GameObject.Find("RemoteMachine"));
    }

    [Fact]
    public void UserModIsAppliedAndItsMessageShown()
    {
        // The saved user's id forms the mod's path; deltas add to the user's 10,000 credits,
        // absolutes overwrite, and the result is written to User.json.
        var saved = SaveReturningUser();
        Serve("/Users/" + saved.UserID + "/UserMod.bytes", """
            {"Version": 1, "Message": "A gift from us", "Deltas": [{"Name": "Credits", "Count": 500}],
             "Absolutes": [{"Name": "VIPPoints", "Count": 100}], "Experiments": [{"Name": "HighRoller", "Value": 1}]}
            """);
        StartLobby();
        Assert.Equal(10500, User.Credits);
        Assert.Equal(100, User.GetResource("VIPPoints").Count);
        Assert.Equal(1, UserManager.Instance.GetExperiment("HighRoller"));
        Assert.Equal("A gift from us", Assert.IsType<GenericDialog>(Dialogs.Current).Message);
        Assert.Contains("10500", File.ReadAllText(Path.Combine(DataPath, "User.json")));
    }
}
