/*
 * Finds the configured offer for a trigger type that is running now.
 */
using System;
using System.Linq;

public class SpecialOfferManager
{
    public static readonly SpecialOfferManager Instance = new SpecialOfferManager();

    public SpecialOffer GetActiveOffer<TTrigger, TParams>(TParams triggerParams) where TTrigger : Trigger
    {
        SpecialOfferConfig config = PlatformConstants.GetConfig<SpecialOfferConfig>();
        if (config == null || config.Offers == null)
            return null;
        DateTime now = DateTime.Now;
        // An offer matches when its Trigger string equals the trigger type's simple name and now
        // falls within StartDate inclusive to EndDate exclusive; the first match in config order
        // wins.
        return config.Offers.FirstOrDefault(o => o.Trigger == typeof(TTrigger).Name && o.StartDate <= now && now < o.EndDate);
    }
}
