using Xunit;

public class SmokeTests : LobbyTest
{
    [Fact]
    public void LobbyOpens()
    {
        var lobby = StartLobby();
        Assert.NotNull(lobby);
        Assert.IsType<LobbyGameState>(GameStateMachine.Instance.CurrentState);
        Assert.IsType<DailyBonusDialog>(Dialogs.Current);
    }
}
