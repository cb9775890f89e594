// Stand-in for the Parse cloud store: one user a Facebook id, in Parse_<id>.json under persistentDataPath.
using System;
using System.IO;
using Engine;
using UnityEngine;

public class ParsePersistence
{
    private static string UserPath()
    {
        if (FacebookManager.Instance.LocalUser == null)
            FacebookManager.Instance.LoadRemoteOrCachedUser(null);
        return Path.Combine(Application.persistentDataPath, "Parse_" + FacebookManager.Instance.LocalUser.Id + ".json");
    }

    public void LoadUser(Action<User> callback)
    {
        string path = UserPath();
        Debug.Log("Parse: load " + path);
        callback(File.Exists(path) ? JsonFields.Read<User>(MiniJSON.Json.Deserialize(File.ReadAllText(path))) : null);
    }

    public void SaveUser(User user, Action callback)
    {
        string path = UserPath();
        Debug.Log("Parse: save " + path);
        File.WriteAllText(path, MiniJSON.Json.Serialize(JsonFields.Write(user)));
        if (callback != null)
            callback();
    }
}
