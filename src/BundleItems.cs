using System.Collections.Generic;

namespace Engine
{
    public class BundleDescription
    {
        public string Name;
        // "Local" (shipped with the app) or "Remote" (downloaded before play).
        public string LoadType;
        // Player level that unlocks the machine.
        public int Level;
        public int Version;
        public ViewType ViewType;
    }

    public class LobbyLayoutConfig
    {
        public List<LobbyItem> LobbyItems = new List<LobbyItem>();
    }

    public class LobbyItem
    {
        public string Name;
        public CardSize Size;
    }

    public class VIPLoungeConfig
    {
        public string MachineName;
        public int UnlockTier;
    }

    public class HighRollerConfig
    {
        public string Id;
        public double CreditAmount;

        /// <summary>The user resource that marks this room unlocked.</summary>
        public string GetUnlockKey()
        {
            return "HighRollerUnlock_" + Id;
        }
    }
}
