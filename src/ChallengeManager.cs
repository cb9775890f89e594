/*
 * Holds the cross-version challenges config as raw JSON and counts challenge progress in user
 * resources. LoadFromDisk sets the config from the disk copy; LoadFromWeb replaces it, and
 * rewrites Challenges.json under persistentDataPath, only when Util.IsNewerVersionThan finds the
 * web copy newer. Until a config is loaded, OnCollectHourly does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ChallengeManager
{
    private const string FileName = "Challenges.json";

    private static ChallengeManager s_instance;
    public static ChallengeManager Instance
    {
        get { return s_instance ?? (s_instance = new ChallengeManager()); }
    }

    private Dictionary<string, object> m_config;

    public bool CrossVersionChallengesConfigLoaded
    {
        get { return m_config != null; }
    }

    public void LoadFromDisk()
    {
        m_config = Util.LoadDeserializedConfigObjectFromDisk(FileName);
    }

    public IEnumerator LoadFromWeb()
    {
        var www = new WWW(RemoteAssetManager.GetPlatformUrl(FileName));
        yield return www;

        var web = Util.LoadDeserializedConfigObjectFromWeb(www);
        if (Util.IsNewerVersionThan(web, m_config))
        {
            m_config = web;
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, FileName), www.bytes);
        }
    }

    // Progress of a challenge is the user resource "Challenge_<Id>".
    public void OnCollectHourly()
    {
        if (m_config == null)
            return;

        // Each challenge entry is a JSON object with Type, Id and Goal.
        foreach (Dictionary<string, object> challenge in (List<object>)m_config["Challenges"])
        {
            if ((string)challenge["Type"] == "CollectHourly")
            {
                var progress = UserManager.Instance.User.GetResource("Challenge_" + challenge["Id"]);
                // Bumps the resource object itself, so a challenge at 2 of 5 logs "3/5".
                progress.Count += 1;
                Debug.Log("Challenge " + challenge["Id"] + ": " + progress.Count + "/" + challenge["Goal"]);
            }
        }
    }
}
