/*
 * Starts downloads for RemoteAsset subclasses and serves them from a disk cache. Load returns the
 * asset at once, and the Download coroutine fills it later through Complete, so callers watch
 * IsDone or OnComplete. The static helpers build server URLs from PlatformConstants.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class RemoteAssetManager
{
    public T Load<T>(string url, int cacheVersion = 0, int cacheDurationInDays = 30) where T : RemoteAsset, new()
    {
        var asset = new T();
        // The coroutine runs on UnityRunner, so it keeps running across level loads.
        UnityRunner.Instance.StartCoroutine(Download(asset, url, cacheVersion, cacheDurationInDays));
        return asset;
    }

    // Uses the cached copy for url + version while it is younger than the duration, else downloads and caches.
    private IEnumerator Download(RemoteAsset asset, string url, int cacheVersion, int cacheDurationInDays)
    {
        var dir = Path.Combine(Application.persistentDataPath, "RemoteCache");
        // The url and cacheVersion are hashed together, so raising the version gives the same url
        // a new cache file.
        var path = Path.Combine(dir, BitConverter.ToString(Util.HashString(url + "#" + cacheVersion)).Replace("-", ""));
        // With the default of 30 days, a copy written 31 days ago fails this test and is
        // downloaded again.
        bool cached = File.Exists(path) && File.GetLastWriteTimeUtc(path) > DateTime.UtcNow.AddDays(-cacheDurationInDays);

        var www = new WWW(cached ? new Uri(path).AbsoluteUri : url);
        yield return www;

        // Only a fresh download with no error is written; cached reads and failures leave the file
        // untouched.
        if (!cached && string.IsNullOrEmpty(www.error))
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, www.bytes);
        }
        asset.Complete(www);
    }

    public static string GetPlatformUrl(string file)
    {
        return PlatformConstants.REMOTE_GAME_BASE + "/" + Util.GetPlatformString() + "/" + file;
    }

    public static string GetLobbyCardUrl(Engine.BundleDescription bundle, Engine.CardSize size)
    {
        // Deluxe cards are asset bundles (.unity3d), and every other size is a .png image.
        return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/LobbyCards/" + size + "/"
            + bundle.Name + (size == Engine.CardSize.Deluxe ? ".unity3d" : ".png");
    }
}
