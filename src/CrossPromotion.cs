using System.Collections.Generic;

public class CrossPromotion
{
    public enum Placement { LobbyCard }

    public string Name;
    // image file on the server per placement
    public Dictionary<Placement, string> Placements = new Dictionary<Placement, string>();
}
