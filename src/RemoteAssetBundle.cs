/*
 * A RemoteAsset whose downloaded bytes are loaded as a Unity AssetBundle.
 */
using UnityEngine;

public class RemoteAssetBundle : RemoteAsset
{
    public AssetBundle AssetBundle;

    protected override bool Parse()
    {
        AssetBundle = AssetBundle.LoadFromMemory(WWW.bytes);
        // A null bundle makes Complete mark the asset Failed.
        return AssetBundle != null;
    }
}
