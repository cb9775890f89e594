/// <summary>
/// The pre-lobby load: user and bundle config are read, the lobby is next.
/// </summary>
public class InitLoadingGameState : GameState
{
}
