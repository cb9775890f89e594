namespace Tournaments
{
    /// <summary>The user's tournament state, saved with the user.</summary>
    public class TournamentCollection
    {
        public TournamentPlayer UserPlayer;
    }
}
