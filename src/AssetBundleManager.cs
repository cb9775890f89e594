/*
 * A lazily created shared instance that fetches the Remote machine bundles of the user's last
 * bundle config into the disk cache. DownloadNewData starts one coroutine on UnityRunner per
 * missing cache file, and each uses a cache-warming AssetBundleLoader under the bundle's "Machine"
 * name. A download that yields no bundle sets PromotedDownloadFailure and raises OnLoadError.
 */
using System;
using System.Collections;
using System.IO;
using Engine;

public class AssetBundleManager
{
    private static AssetBundleManager s_instance;
    public static AssetBundleManager Instance
    {
        get { return s_instance ?? (s_instance = new AssetBundleManager()); }
    }

    public event Action OnLoadError;
    public bool PromotedDownloadFailure;

    public static string GetBundleUrl(BundleDescription bundle)
    {
        // Built from the remote base, the game version, the platform string and the bundle name,
        // ending in ".unity3d".
        return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles/"
            + Util.GetPlatformString() + "/" + bundle.Name + ".unity3d";
    }

    // Fetches the Remote machines of the current config that are not on disk yet.
    public void DownloadNewData()
    {
        foreach (var bundle in UserManager.Instance.User.LastBundleConfig.Bundles)
        {
            // the lobby loads a machine's data as <name>Machine (LobbyBaseBehaviour.LoadSlotAsync)
            var name = bundle.Name + "Machine";
            // Local bundles are skipped, and the check uses the versioned file name, so a new
            // Version downloads again.
            if (bundle.LoadType == "Remote" && !File.Exists(AssetBundleLoader.GetCachePath(name, bundle.Version)))
            {
                UnityRunner.Instance.StartCoroutine(Download(bundle, name));
            }
        }
    }

    private IEnumerator Download(BundleDescription bundle, string name)
    {
        var loader = new AssetBundleLoader();
        loader.warmCache = true;
        yield return loader.LoadBundle(GetBundleUrl(bundle), bundle.Version, name);
        // A null bundle covers both a failed download and bytes that did not load as a bundle.
        if (loader.AssetBundle == null)
        {
            PromotedDownloadFailure = true;
            if (OnLoadError != null)
                OnLoadError();
        }
    }
}
