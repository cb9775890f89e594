/*
 * Reads the cross promotion from the remote config and fetches its placement images.
 * GetCrossPromotion returns null when no config is loaded or it lacks a "CrossPromotion" section.
 * GetCrossPromoImage loads a placement's file through one shared RemoteAssetManager and, when it
 * succeeds, registers the texture and hands the caller a one-sprite collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class CrossPromotionManager
{
    private static readonly RemoteAssetManager s_assetManager = new RemoteAssetManager();

    // From the remote config's "CrossPromotion" section: {"Name": ..., "Placements": {"LobbyCard": "file.png"}}.
    public static CrossPromotion GetCrossPromotion()
    {
        object section;
        if (RemoteConfig.Data == null || !RemoteConfig.Data.TryGetValue("CrossPromotion", out section))
            return null;

        var json = (Dictionary<string, object>)section;
        var promo = new CrossPromotion { Name = (string)json["Name"] };
        foreach (var kvp in (Dictionary<string, object>)json["Placements"])
        {
            // Each key must name a Placement member; any other key makes Enum.Parse throw.
            promo.Placements[(CrossPromotion.Placement)Enum.Parse(typeof(CrossPromotion.Placement), kvp.Key)] = (string)kvp.Value;
        }
        return promo;
    }

    // Downloads the placement's image; its texture goes to Util.RemoteLobbyCardMap under the sprite name handed on.
    public static void GetCrossPromoImage(CrossPromotion promo, CrossPromotion.Placement placement, Action<tk2dSpriteCollectionData> done)
    {
        var file = promo.Placements[placement];
        var image = s_assetManager.Load<RemoteTexture>(RemoteAssetManager.GetPlatformUrl(file));
        image.OnComplete += asset =>
        {
            // On failure the callback is never called.
            if (asset.Failed)
                return;
            // The sprite name is the file name without its extension, so "promo.png" becomes
            // "promo", the key the texture is stored under.
            var spriteName = Path.GetFileNameWithoutExtension(file);
            Util.RemoteLobbyCardMap[spriteName] = image.Texture;
            var sprites = new GameObject(promo.Name).AddComponent<tk2dSpriteCollectionData>();
            sprites.spriteNames = new List<string> { spriteName };
            done(sprites);
        };
    }
}
