using UnityEngine;

/// <summary>
/// The concrete lobby screen: one scroll area with a LobbyPage of machine cards.
/// </summary>
public class LobbyBehaviour : LobbyBaseBehaviour
{
    public tk2dUIScrollableArea ScrollArea;
    public LobbyPage Page;
    public tk2dSlicedSprite PromoSprite;

    public override tk2dUIScrollableArea BaseScrollArea
    {
        get { return ScrollArea; }
    }

    public override void Start()
    {
        base.Start();
        Page.Fill();
        ReloadLobby += Page.Fill;
        PostStart();
    }

    protected override void LoadCarousel()
    {
        // Runs after the network updates, which may have promoted a newer bundle config.
        Page.Fill();
    }

    public override void ShowUserMod(UserMod userMod)
    {
        FindObjectOfType<UILogic>().ShowGenericDialog(string.Empty, userMod.Message, null, false, true);
    }

    public override void EmitCoinDoobers()
    {
        CreditEmitter.Emit(60, 3.0f, Rect.MinMaxRect(-50, 100, 50, 40));
    }

    public override void ShowPromoImage(CrossPromotion promo, tk2dSpriteCollectionData spriteData)
    {
        PromoSprite.SetSprite(spriteData.spriteNames[0]);
        PromoSprite.gameObject.SetActive(true);
    }
}
