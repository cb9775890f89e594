/*
 * Rebuilds the lobby's machine cards from the user's last bundle config. Fill destroys the cards
 * it made on an earlier run, then makes a card object for each item in the first lobby layout that
 * has a bundle of the same name. Awake publishes the three featured cards set in the inspector
 * through static fields.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The lobby's card page: one card per lobby item of the current layout, plus the three wired
/// featured cards.
/// </summary>
public class LobbyPage : MonoBehaviour
{
    /// <summary>
    /// The static copies hold the cards of whichever page ran Awake last.
    /// </summary>
    public static LobbyCard FeaturedPointer;
    public static LobbyCard FeaturedCardSingle;
    public static LobbyCard FeaturedCardTall;

    public LobbyCard FeaturedPointerCard;
    public LobbyCard FeaturedSingleCard;
    public LobbyCard FeaturedTallCard;

    private readonly List<GameObject> machineCards = new List<GameObject>();

    void Awake()
    {
        FeaturedPointer = FeaturedPointerCard;
        FeaturedCardSingle = FeaturedSingleCard;
        FeaturedCardTall = FeaturedTallCard;
    }

    public void Fill()
    {
        foreach (var old in machineCards)
        {
            // Unity destroys objects at the end of the frame, so the old cards stay for this frame
            // alongside the new ones.
            Destroy(old);
        }
        machineCards.Clear();

        User user = UserManager.Instance.User;
        BundleConfig config = user.LastBundleConfig;
        // Only the first featured machine name is marked, and with an empty list no card is
        // featured.
        string featured = user.FeaturedMachines.Count > 0 ? user.FeaturedMachines[0] : null;
        foreach (LobbyItem item in config.LobbyLayouts[0].LobbyItems)
        {
            // An item with no bundle of the same name is skipped, so there can be fewer cards than
            // items.
            BundleDescription bundle = config.Bundles.Find(b => b.Name == item.Name);
            if (bundle == null)
                continue;

            var go = new GameObject(item.Name);
            go.transform.parent = transform;
            go.AddComponent<tk2dUIItem>();
            go.AddComponent<tk2dSlicedSprite>();
            go.AddComponent<tk2dTextMesh>(); // the card's download progress
            var card = go.AddComponent<LobbyCard>();
            card.Populate(bundle, item, item.Name == featured, LobbyCard.CardState.Normal);
            machineCards.Add(go);
        }
        Debug.Log("Lobby page filled with " + machineCards.Count + " cards");
    }
}
