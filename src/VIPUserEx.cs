using Engine;

/// <summary>VIP tier of a user from its "VIPPoints" resource.</summary>
public static class VIPUserEx
{
    public static int CalculateVIPTier(this User user)
    {
        return Util.CalculateVIPTierByPoints(user.GetResource("VIPPoints").Count);
    }

    /// <summary>The last tier whose requirement the points reach (tiers ascend).</summary>
    public static int CalculateVIPTier(this User user, VIPTier[] tiers)
    {
        double points = user.GetResource("VIPPoints").Count;
        int tier = 0;
        for (int i = 0; i < tiers.Length; i++)
        {
            if (tiers[i].PointRequirement <= points)
            {
                tier = i;
            }
        }
        return tier;
    }
}
