using System;
using UnityEngine;

public abstract class RemoteAsset
{
    public WWW WWW;
    public bool IsDone;
    public bool Failed;
    public event Action<RemoteAsset> OnComplete;

    // Called by RemoteAssetManager once the download (or cached copy) is in.
    public void Complete(WWW www)
    {
        WWW = www;
        Failed = !string.IsNullOrEmpty(www.error) || !Parse();
        IsDone = true;
        if (OnComplete != null)
            OnComplete(this);
    }

    // Reads WWW.bytes into the asset; false when they are not what the asset holds.
    protected abstract bool Parse();

    public void Dispose()
    {
        WWW = null;
        OnComplete = null;
    }
}
