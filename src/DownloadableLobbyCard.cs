/*
 * Mirrors a loader's progress as a percentage on the card's text mesh. ShowDownloadProgress
 * attaches a loader, Update writes the text only when the whole percent changes, and
 * EndDownloadProgress detaches it and clears the text.
 */
using UnityEngine;

/// <summary>
/// A lobby card that can show the download progress of its machine.
/// </summary>
public class DownloadableLobbyCard : MonoBehaviour
{
    private AssetBundleLoader loader;
    /// <summary>
    /// -1 matches no real percent, so the first Update after attaching always writes.
    /// </summary>
    private int shownPercent = -1;

    public bool IsRemoteDownloading()
    {
        return loader != null && loader.IsDownloading;
    }

    public void ShowDownloadProgress(AssetBundleLoader loader)
    {
        this.loader = loader;
        shownPercent = -1;
    }

    public void EndDownloadProgress()
    {
        loader = null;
        SetProgressText(string.Empty);
    }

    void Update()
    {
        if (loader == null)
            return;
        // Progress 0.5 gives 50; AssetBundleLoader only sets 0 and 1, so the card shows "0%" and
        // then "100%".
        int percent = (int)(loader.Progress * 100);
        if (percent == shownPercent)
            return;
        shownPercent = percent;
        Debug.Log(name + " download " + percent + "%");
        SetProgressText(percent + "%");
    }

    void SetProgressText(string value)
    {
        var text = GetComponentInChildren<tk2dTextMesh>();
        if (text != null)
        {
            text.text = value;
            text.Commit();
        }
    }
}
