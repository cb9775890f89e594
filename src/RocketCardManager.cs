/*
 * Gives a user the starting rocket cards once.
 */
using Engine;
using UnityEngine;

public class RocketCardManager
{
    public static readonly RocketCardManager Instance = new RocketCardManager();

    private const int InitialRocketCards = 3;

    public void GrantInitialRocketCards()
    {
        User user = UserManager.Instance.User;
        // The marker resource makes this a one-time grant: a later call finds it and returns, so
        // the 3 cards are added once.
        if (user.Resources.ContainsKey("InitialRocketCardsGranted"))
            return;
        user.GetResource("RocketCards").Count += InitialRocketCards;
        user.SetResource("InitialRocketCardsGranted", 1);
        Debug.Log("Granted " + InitialRocketCards + " initial rocket cards");
    }
}
