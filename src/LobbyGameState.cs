/// <summary>
/// The lobby is showing.
/// </summary>
public class LobbyGameState : GameState
{
}
