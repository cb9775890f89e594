/*
 * A single shared holder of the game's state; TransitionTo logs the old state's type name, or
 * "none" at first, and the new one before replacing the current state.
 */
using UnityEngine;

public class GameStateMachine
{
    public static readonly GameStateMachine Instance = new GameStateMachine();

    public GameState CurrentState { get; private set; }

    public void TransitionTo(GameState state)
    {
        Debug.Log("GameState: " + (CurrentState == null ? "none" : CurrentState.GetType().Name) + " -> " + state.GetType().Name);
        CurrentState = state;
    }
}
