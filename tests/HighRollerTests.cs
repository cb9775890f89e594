/*
 * Checks High Roller room entry from the lobby. The experiment flag decides whether the button
 * shows, a credit threshold unlocks it, and an unlocked click loads the machine scene only after a
 * delay.
 */
using UnityEngine;
using Xunit;

public class HighRollerTests : LobbyTest
{
    [Fact]
    public void HighRollerUnlocksAtItsAmountAndLoadsAfterTheTransition()
    {
        // 999,999 is one credit short of the amount in the dialog text, so the first click shows
        // the requirement instead of loading.
        SaveReturningUser(u => { u.Experiments["HighRoller"] = 1; u.Credits = 999999; });
        StartLobby();
        Click("HighRollerButton");
        var requirement = Assert.IsType<GenericDialog>(Dialogs.Current);
        Assert.Equal("You need 1,000,000 credits to enter the High Roller room!", requirement.Message);
        requirement.Cancel();

        // Reaching exactly 1,000,000 is expected to grant the unlock resource and recolor the
        // button, with no further click.
        User.Credits += 1;
        Assert.True(User.Resources.ContainsKey("HighRollerUnlock_HighRollerSlot"));
        Assert.Equal("ui_button_chrome_blue", GameObject.Find("HighRollerButton").GetComponent<tk2dSlicedSprite>().spriteName);
        Click("HighRollerButton");
        // The lobby is still loaded after 2.4 seconds but MultiSlot is loaded 0.2 seconds later,
        // so the transition ends within that window.
        PlayerLoop.Run(2.4f);
        Assert.Equal("Lobby", Application.loadedLevelName);
        PlayerLoop.Run(0.2f);
        Assert.Equal("MultiSlot", Application.loadedLevelName);
        var target = Object.FindObjectOfType<LoadTarget>();
        Assert.Equal(("HighRollerSlot", true), (target.MachineName, target.IsHighRoller));
    }

    [Theory]
    [InlineData(0, true, false, null)]                   // no experiment: hidden
    [InlineData(1, false, true, null)]                   // shown, locked
    [InlineData(1, true, true, "ui_button_chrome_blue")] // unlocked before: blue
    public void ButtonByExperiment(int experiment, bool unlocked, bool shown, string sprite)
    {
        SaveReturningUser(u =>
        {
            u.Experiments["HighRoller"] = experiment;
            if (unlocked)
                u.SetResource("HighRollerUnlock_HighRollerSlot", 1);
        });
        var button = StartLobby().GetComponent<HighRollerLobbyLogic>().HighRollerButton;
        Assert.Equal(shown, button.gameObject.activeSelf);
        Assert.Equal(sprite, button.GetComponent<tk2dSlicedSprite>().spriteName);
    }
}
