/*
 * Loads a named, versioned bundle, reading the cache file when one exists for that name and
 * version and downloading from the URL otherwise. Progress only jumps from 0 to 1. With warmCache
 * set, downloaded bytes are also written to the cache for later calls; on a download error Error
 * holds the message and AssetBundle stays null.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class AssetBundleLoader
{
    public bool warmCache;
    public float Progress;
    public bool IsDownloading;
    public AssetBundle AssetBundle;
    public string Error;

    public static string GetCachePath(string name, int version)
    {
        // For "Lucky7Machine" at version 3 this gives "Lucky7Machine_3.unity3d" under
        // persistentDataPath.
        return Path.Combine(Application.persistentDataPath, name + "_" + version + ".unity3d");
    }

    public IEnumerator LoadBundle(string url, int version, string name)
    {
        var path = GetCachePath(name, version);
        if (File.Exists(path))
        {
            AssetBundle = AssetBundle.LoadFromMemory(File.ReadAllBytes(path));
            Progress = 1;
            yield break;
        }

        IsDownloading = true;
        Progress = 0;
        var www = new WWW(url);
        yield return www;
        Progress = 1;
        IsDownloading = false;
        Error = www.error;
        if (!string.IsNullOrEmpty(Error))
        {
            Debug.LogWarning("Could not download " + url + ": " + Error);
            yield break;
        }

        AssetBundle = AssetBundle.LoadFromMemory(www.bytes);
        if (warmCache)
            File.WriteAllBytes(path, www.bytes);
    }
}
