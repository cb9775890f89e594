using System;

/// <summary>
/// PlatformConfig section SpecialOfferConfig: offers shown when their trigger fires between their dates.
/// </summary>
public class SpecialOffer
{
    public string Name;
    public string Trigger; // name of the Trigger type
    public DateTime StartDate;
    public DateTime EndDate;
    public string Title;
    public string Message;
}

public class SpecialOfferConfig
{
    public SpecialOffer[] Offers;
}
