/*
 * Clicks lobby cards and checks which level each machine's view type loads, and that a remote
 * machine's bundle is downloaded and cached before its level loads.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayMachineTests : LobbyTest
{
    [Theory]
    [InlineData("Lucky7", "Slot")]         // ThreeReel
    [InlineData("WildWest", "MultiSlot")]  // FiveReel
    [InlineData("GoldRush", "SimpleSlot")] // SingleReel
    public void CardClickLoadsTheMachineLevel(string machine, string level)
    {
        SaveReturningUser();
        StartLobby();
        // Click runs half a second of frames, enough for the level to load.
        Click(machine);
        Assert.Contains("selectMachine", StatsManager.Instance.Events);
        var target = Object.FindObjectOfType<LoadTarget>();
        Assert.Equal((machine, "Local", false), (target.MachineName, target.LoadType, target.IsHighRoller));
        Assert.Equal(level, Application.loadedLevelName);
    }

    [Fact]
    public void RemoteMachineIsDownloadedFirstWithProgressOnItsCard()
    {
        SaveReturningUser();
        File.WriteAllText(Path.Combine(DataPath, "Bundles.bytes"), NewBundles);
        StartLobby();
        // Registered after start, so the bundle is available from the click on.
        Serve("/Content/1.0/Bundles/Android/RemoteMachine.unity3d", "data");
        var card = GameObject.Find("RemoteMachine").GetComponent<LobbyCard>();
        card.GetComponent<tk2dUIItem>().Click();
        Assert.True(card.IsRemoteDownloading());
        // One frame after the click the card shows 0% progress; 0.1 seconds later the bundle is
        // cached and MultiSlot is loaded.
        PlayerLoop.Tick();
        Assert.Equal("0%", card.GetComponentInChildren<tk2dTextMesh>().text);
        PlayerLoop.Run(0.1f);
        Assert.True(File.Exists(AssetBundleLoader.GetCachePath("RemoteMachineMachine", 0)));
        Assert.Equal(("RemoteMachine", "Remote"), (Object.FindObjectOfType<LoadTarget>().MachineName, Object.FindObjectOfType<LoadTarget>().LoadType));
        Assert.Equal("MultiSlot", Application.loadedLevelName);
    }
}
