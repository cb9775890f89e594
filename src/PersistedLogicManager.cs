/// <summary>
/// A process-wide singleton that holds one TournamentManager, created during class initialization.
/// </summary>
public class PersistedLogicManager
{
    public static readonly PersistedLogicManager Instance = new PersistedLogicManager();

    public Tournaments.TournamentManager TournamentManager = new Tournaments.TournamentManager();
}
