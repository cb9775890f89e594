using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Engine.Datastore;
using Engine.SlotMachine;
using Facebook.Unity;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Holds the player: loads and saves User.json in persistentDataPath, answers experiments, and
/// syncs progress with the Facebook (Parse) copy.
/// </summary>
public class UserManager
{
    private static UserManager instance;

    public static UserManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserManager();
            }
            return instance;
        }
    }

    public User User;
    public bool CrossVersionChallengesLoaded;
    public event Action OnFBInitialized;

    private readonly List<IPersistence> persistences = new List<IPersistence>();

    private static string UserPath
    {
        get { return Path.Combine(Application.persistentDataPath, "User.json"); }
    }

    /// <summary>Loads the saved user, or makes a new one, and starts the Facebook SDK.</summary>
    public void Load()
    {
        persistences.Clear();
        CrossVersionChallengesLoaded = false;
        if (File.Exists(UserPath))
        {
            User = JsonFields.Read<User>(Json.Deserialize(File.ReadAllText(UserPath)));
            EnsureSetup(User);
        }
        else
        {
            User = new User { UserID = Guid.NewGuid().ToString(), Credits = GameConfig.Instance.StartingCredits };
            EnsureSetup(User);
            User.SetupNewUser(GetExperiment("ManagedUpDown") != (int)SlotMachine.ManagedMode.Off);
        }

        FB.Init(() => OnFBInitialized?.Invoke());
    }

    /// <summary>Writes User.json, then every added persistence (every caller forces the save).</summary>
    public void Save(bool force)
    {
        File.WriteAllText(UserPath, Json.Serialize(JsonFields.Write(User)));
        foreach (var persistence in persistences)
        {
            persistence.Save(User);
        }
    }

    public void AddPersistence(IPersistence persistence)
    {
        persistences.Add(persistence);
    }

    /// <summary>The user's variant of an experiment (admin override first); 0 when it has none.</summary>
    public int GetExperiment(string name)
    {
        int value;
        if (User.ExperimentOverrides.TryGetValue(name, out value) || User.Experiments.TryGetValue(name, out value))
        {
            return value;
        }
        return 0;
    }

    public bool HasExperiment(string name)
    {
        return User.ExperimentOverrides.ContainsKey(name) || User.Experiments.ContainsKey(name);
    }

    public void SetExperimentOverrideAdmin(string name, int value)
    {
        User.ExperimentOverrides[name] = value;
    }

    public DDEconStatus GetDDEconStatus()
    {
        return GetExperiment("DDEcon") > 0 ? DDEconStatus.On : DDEconStatus.Off;
    }

    public bool CanGetGiftFromRocket()
    {
        return User.GetResource("RocketGift").Count > 0;
    }

    /// <summary>Loads the cloud copy and keeps the higher Exp on both sides.</summary>
    public IEnumerator TryFacebookPersistenceSync()
    {
        var parse = new ParsePersistence();
        User cloudUser = null;
        bool waiting = true;
        parse.LoadUser(user =>
        {
            cloudUser = user;
            waiting = false;
        });
        while (waiting)
        {
            yield return null;
        }

        if (cloudUser == null)
        {
            yield break;
        }

        EnsureSetup(cloudUser);
        if (cloudUser.Exp < User.Exp)
        {
            cloudUser.Exp = User.Exp;
            cloudUser.CheckLevelUp(true);
            parse.SaveUser(cloudUser, () => Debug.Log("FB sync: cloud Exp raised to " + cloudUser.Exp));
        }
        else if (User.Exp < cloudUser.Exp)
        {
            User.Exp = cloudUser.Exp;
            User.CheckLevelUp(true);
            Save(true);
        }
    }

    /// <summary>Fills the defaults a user from any source (disk, cloud, new) may lack.</summary>
    public static void EnsureSetup(User user)
    {
        if (user.DailyBonusMinuteDuration <= 0)
        {
            user.DailyBonusMinuteDuration = GameConfig.Instance.DailyBonusMinuteDuration;
        }
    }
}
