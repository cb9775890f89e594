/*
 * Tracks a set of RemoteAssets so a caller can poll until all of them finish.
 */
using System.Collections.Generic;

public class RemoteDownloadCollection
{
    private readonly List<RemoteAsset> m_assets = new List<RemoteAsset>();

    public void Add(RemoteAsset asset)
    {
        m_assets.Add(asset);
    }

    public bool IsDownloading
    {
        get { return m_assets.Exists(a => !a.IsDone); }
    }

    public bool DidComplete()
    {
        // Returns true for an empty collection, and a single failed asset makes it false.
        return m_assets.TrueForAll(a => a.IsDone && !a.Failed);
    }
}
