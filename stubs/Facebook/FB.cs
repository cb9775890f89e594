// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service, not rebuilt; the account is FacebookManager's.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface ILoginResult
    {
        string RawResult { get; }
        string Error { get; }
    }

    public class LoginResult : ILoginResult
    {
        public string RawResult { get; set; }
        public string Error { get; set; }
    }

    public static class FB
    {
        public static bool RefuseLogin; // set by tests: logins fail with Error "refused"

        public static bool IsInitialized { get; internal set; }
        public static bool IsLoggedIn { get; internal set; }

        public static void Init(Action onInit)
        {
            IsInitialized = true;
            // As the SDK restores a cached session: an account in facebook.json is logged in.
            IsLoggedIn = IsLoggedIn || FacebookManager.Instance.AccountId != null;
            if (onInit != null)
                onInit();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            LoginResult result = new LoginResult();
            if (RefuseLogin)
            {
                result.Error = "refused";
            }
            else
            {
                FacebookManager.Instance.LogIn(permissions);
                IsLoggedIn = true;
                result.RawResult = "{\"user_id\":\"" + FacebookManager.Instance.AccountId + "\"}";
            }
            Debug.Log("FB: login " + (result.Error ?? result.RawResult));
            callback(result);
        }
    }
}
