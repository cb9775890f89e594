using Engine;
using UnityEngine;

/// <summary>
/// A machine card in the lobby; a click on its tk2dUIItem travels to the machine.
/// </summary>
public class LobbyCard : DownloadableLobbyCard
{
    public enum CardState { Normal, Featured, FeaturedPointer }

    public BundleDescription Bundle;
    public LobbyItem Item;
    public CardState State;
    public bool IsFeaturedMachine;
    private bool clickWired;

    public void Populate(BundleDescription bundle, LobbyItem item, bool isFeatured, CardState state)
    {
        Bundle = bundle;
        Item = item;
        IsFeaturedMachine = isFeatured;
        State = state;

        var sprite = GetComponent<tk2dSlicedSprite>();
        Texture2D downloaded;
        if (Util.RemoteLobbyCardMap.TryGetValue(bundle.Name, out downloaded))
            sprite.texture = downloaded;
        else
            sprite.SetSprite(bundle.Name);

        // Featured cards are populated again on rotation; the click is wired once.
        if (!clickWired)
        {
            clickWired = true;
            GetComponent<tk2dUIItem>().OnClick += OnCardClick;
        }
    }

    void OnCardClick()
    {
        FindObjectOfType<LobbyBaseBehaviour>().TransitionToSlot(Bundle, this);
    }
}
