/*
 * Copies the Facebook user's id onto the user's saved tournament player.
 */
using UnityEngine;

namespace Tournaments
{
    public class TournamentManager
    {
        /// <summary>
        /// Records the Facebook id on the user's tournament player.
        /// </summary>
        public void UpdatePlayer()
        {
            // A cached or remote user is requested only when none is loaded, and if LocalUser is
            // still null after that, nothing is recorded.
            if (FacebookManager.Instance.LocalUser == null)
                FacebookManager.Instance.LoadRemoteOrCachedUser(null);
            FacebookUser fbUser = FacebookManager.Instance.LocalUser;
            if (fbUser == null)
            {
                Debug.Log("Tournaments: no Facebook user to record");
                return;
            }
            TournamentCollection tournaments = UserManager.Instance.User.TournamentCollection;
            // The player is created on first use, so later calls only replace its FacebookId.
            if (tournaments.UserPlayer == null)
                tournaments.UserPlayer = new TournamentPlayer();
            tournaments.UserPlayer.FacebookId = fbUser.Id;
        }
    }
}
