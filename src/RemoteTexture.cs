/*
 * A RemoteAsset whose bytes are decoded as an image into a Texture2D.
 */
using UnityEngine;

public class RemoteTexture : RemoteAsset
{
    public Texture2D Texture;

    protected override bool Parse()
    {
        // the size is replaced by LoadImage
        var tex = new Texture2D(2, 2, TextureFormat.ARGB4444, false);
        // If decoding fails, Texture stays null and Complete records the asset as Failed.
        if (tex.LoadImage(WWW.bytes))
            Texture = tex;
        return Texture != null;
    }
}
