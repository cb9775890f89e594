// Stand-in for the Rocket game-server network (Talvirio): authentication only prints and sets a flag.
using UnityEngine;

namespace Talvirio
{
    public static class RocketNetwork
    {
        public static bool Authenticated;

        public static void Authenticate()
        {
            Authenticated = true;
            Debug.Log("RocketNetwork: authenticated");
        }
    }
}
