using System.Collections.Generic;
using System.IO;
using MiniJSON;

namespace Engine
{
    /// <summary>
    /// The machines and lobby layout (Bundles.bytes, JSON). Each *Variants member holds one list per
    /// experiment variant; Bundles, LobbyLayouts and VIPLoungeConfigs give the picked one.
    /// </summary>
    public class BundleConfig
    {
        public int ConfigVersion;
        public Variants<BundleDescription> BundleVariants = new Variants<BundleDescription>();
        public Variants<LobbyLayoutConfig> LobbyLayoutVariants = new Variants<LobbyLayoutConfig>();
        public Variants<VIPLoungeConfig> VIPLoungeConfigsVariants = new Variants<VIPLoungeConfig>();
        // Read by no one here, so their items stay raw JSON.
        public Variants<object> AdThrottleVariants = new Variants<object>();
        public Variants<object> WatchToEarnConfigVariants = new Variants<object>();
        public List<HighRollerConfig> HighRollerConfigs = new List<HighRollerConfig>();

        public BundleConfig(Stream stream)
        {
            JsonFields.Fill(this, Json.Deserialize(new StreamReader(stream).ReadToEnd()));
        }

        public List<BundleDescription> Bundles
        {
            get { return BundleVariants.Current; }
        }

        public List<LobbyLayoutConfig> LobbyLayouts
        {
            get { return LobbyLayoutVariants.Current; }
        }

        public List<VIPLoungeConfig> VIPLoungeConfigs
        {
            get { return VIPLoungeConfigsVariants.Current; }
        }
    }
}
