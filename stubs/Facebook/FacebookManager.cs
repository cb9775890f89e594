// Stand-in for the Facebook SDK's manager (sign-in service, not rebuilt): account, permissions and gift requests from facebook.json in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

public enum FBPermissionResult { Granted, NotGranted }

public class FacebookUser
{
    public string Id;
    public string Name;
}

public class FBRequest
{
    public string Id;
    public string From;
    public double Credits;
}

public class FacebookManager
{
    private class Account
    {
        public string Id;
        public string Name;
        public List<string> Permissions = new List<string>();
        public List<FBRequest> Requests = new List<FBRequest>();
    }

    private static FacebookManager instance;
    public static FacebookManager Instance { get { return instance ?? (instance = new FacebookManager()); } }

    // Drops the cached account and FB session (for tests, which change persistentDataPath).
    public static void Reset()
    {
        instance = null;
        FB.IsInitialized = false;
        FB.IsLoggedIn = false;
        FB.RefuseLogin = false;
    }

    private readonly Account account;

    public FacebookUser LocalUser { get; private set; }

    internal string AccountId { get { return account.Id; } }

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "facebook.json"); } }

    private FacebookManager()
    {
        account = File.Exists(FilePath) ? JsonFields.Read<Account>(MiniJSON.Json.Deserialize(File.ReadAllText(FilePath))) : new Account();
    }

    // A successful login: makes an account when there is none and grants the permissions.
    internal void LogIn(IEnumerable<string> permissions)
    {
        if (account.Id == null)
            account.Id = Guid.NewGuid().ToString("N");
        account.Permissions = account.Permissions.Union(permissions).ToList();
        Save();
    }

    public void CheckPermission(string permission, Action<FBPermissionResult> callback)
    {
        callback(account.Permissions.Contains(permission) ? FBPermissionResult.Granted : FBPermissionResult.NotGranted);
    }

    public void LoadRemoteOrCachedUser(Action<FacebookUser> callback)
    {
        if (account.Id != null)
            LocalUser = new FacebookUser() { Id = account.Id, Name = account.Name };
        if (callback != null)
            callback(LocalUser);
    }

    public void GetRequests(Action<List<FBRequest>> callback)
    {
        callback(new List<FBRequest>(account.Requests));
    }

    public void AcceptRequest(FBRequest request, Action<bool> callback)
    {
        bool removed = account.Requests.RemoveAll(r => r.Id == request.Id) > 0;
        if (removed)
            Save();
        Debug.Log("FB: accept request " + request.Id + ": " + removed);
        callback(removed);
    }

    private void Save()
    {
        File.WriteAllText(FilePath, MiniJSON.Json.Serialize(JsonFields.Write(account)));
    }
}
