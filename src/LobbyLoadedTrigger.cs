/// <summary>
/// A Trigger with no members; offers are matched to it by its type name.
/// </summary>
public class LobbyLoadedTrigger : Trigger
{
}
