/*
 * Picks the sale whose date range contains the current time.
 */
using System;
using System.Linq;

public class SaleManager
{
    public static readonly SaleManager Instance = new SaleManager();

    public Sale ActiveSale
    {
        get
        {
            SaleConfig config = PlatformConstants.GetConfig<SaleConfig>();
            if (config == null || config.Sales == null)
                return null;
            DateTime now = DateTime.Now;
            // The start is inclusive and the end exclusive, local time is compared, and the first
            // listed sale wins when ranges overlap.
            return config.Sales.FirstOrDefault(s => s.StartDate <= now && now < s.EndDate);
        }
    }
}
