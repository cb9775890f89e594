/*
 * Keeps the newest remote config in the static Data. LoadFromWeb compares the server copy with the
 * one on disk, then keeps whichever is newer and saves a newer web copy to disk.
 * UpdateGameFromConfig copies settings from Data onto the user, so LoadFromWeb must finish first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RemoteConfig
{
    private const string FileName = "RemoteConfig.json";

    /// <summary>
    /// Stays -1 until a load finishes.
    /// </summary>
    public static int LastLoadedVersion = -1;
    // The newest config seen: the disk copy or the server's.
    public static Dictionary<string, object> Data;

    public IEnumerator LoadFromWeb()
    {
        var disk = Util.LoadDeserializedConfigObjectFromDisk(FileName);
        var www = new WWW(RemoteAssetManager.GetPlatformUrl(FileName));
        yield return www;

        var web = Util.LoadDeserializedConfigObjectFromWeb(www);
        // When the web copy is not newer, for example the same version, the disk copy is kept and
        // nothing is written.
        if (Util.IsNewerVersionThan(web, disk))
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, FileName), www.bytes);
            Data = web;
        }
        else
        {
            Data = disk;
        }
        LastLoadedVersion = Util.GetVersionFromObject(Data);
    }

    public void UpdateGameFromConfig()
    {
        object minutes;
        // A missing key leaves the user's current value unchanged.
        if (Data.TryGetValue("DailyBonusMinuteDuration", out minutes))
        {
            UserManager.Instance.User.DailyBonusMinuteDuration = Convert.ToDouble(minutes);
        }
        object experiments;
        if (Data.TryGetValue("Experiments", out experiments))
        {
            foreach (var kvp in (Dictionary<string, object>)experiments)
                UserManager.Instance.User.Experiments[kvp.Key] = Convert.ToInt32(kvp.Value);
        }
        Debug.Log("Remote config version " + LastLoadedVersion + " applied");
    }
}
