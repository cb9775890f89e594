/*
 * The user's tournament identity, holding only the Facebook id that TournamentManager sets.
 */
namespace Tournaments
{
    public class TournamentPlayer
    {
        public string FacebookId;
    }
}
