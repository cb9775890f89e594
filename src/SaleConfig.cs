using System;

/// <summary>
/// PlatformConfig section: sales, each running between its dates.
/// </summary>
public class SaleConfig
{
    public Sale[] Sales;
}

public class Sale
{
    public string Name;
    public DateTime StartDate;
    public DateTime EndDate;
}
