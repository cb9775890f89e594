/// <summary>
/// A state of the game's flow; GameStateMachine holds the current one.
/// </summary>
public abstract class GameState
{
}
