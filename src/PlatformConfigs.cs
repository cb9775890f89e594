// Sections of PlatformConfig.json, read by PlatformConstants.GetConfig<T>(). A section's presence
// alone turns on a feature (e.g. the ad networks Util.HasApplovin and the like test for).

public class RateAppConfig
{
    public string Url;
}

public class MissionAppConfig { }

public class DailyBonusConfig
{
    public int StreakMultiplier;
}

public class VIPConfig
{
    // Ascending by PointRequirement, the first at 0.
    public VIPTier[] Tiers;
}

public class VIPTier
{
    public double PointRequirement;
    // Share of a daily bonus granted on top, e.g. 0.1 for 10%.
    public double DailyBonusPercent;
}

public class FacebookConfig
{
    public double CreditGrantOnSignup;
}

public class ApplovinConfig { }

public class ChartboostConfig { }

public class AmazonAdsConfig { }

public class LifestreetConfig { }

public class AdMobConfig { }
