using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using RTUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh data folder and engine, and a content server on a free loopback port
/// that serves Files (404 for the rest).
/// </summary>
public abstract class LobbyTest : IDisposable
{
    protected readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "lobbytest-" + Guid.NewGuid().ToString("N"));
    readonly HttpListener server = new HttpListener();
    readonly Dictionary<string, object> replacedConfig = new Dictionary<string, object>();

    /// <summary>Enough of a PNG for Texture2D.LoadImage.</summary>
    protected static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G' };

    /// <summary>A bundle config newer than the app's: Lucky7 and a Remote machine whose card is downloaded.</summary>
    protected const string NewBundles = """
        {"ConfigVersion": 2, "BundleVariants": [[{"Name": "Lucky7", "LoadType": "Local", "ViewType": "ThreeReel"},
          {"Name": "RemoteMachine", "LoadType": "Remote", "ViewType": "FiveReel"}]],
          "LobbyLayoutVariants": [[{"LobbyItems": [{"Name": "Lucky7"}, {"Name": "RemoteMachine"}]}]]}
        """;

    protected LobbyTest()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = DataPath;
        Directory.CreateDirectory(DataPath);
        FacebookManager.Reset();
        FacebookLobbyLogic.shownOnce = false;
        typeof(FacebookLobbyLogic).GetField("TriedFBSync", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        RemoteConfig.LastLoadedVersion = -1;
        RemoteConfig.Data = null;
        Util.RemoteLobbyCardMap.Clear();
        Util.RemoteDeluxeLobbyCardMap.Clear();
        AdManager.Instance.LoadedLobbyOnce = false;
        StatsManager.Instance.Events.Clear();
        ELANManager.Scheduled.Clear();

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        PlatformConstants.REMOTE_GAME_BASE = "http://127.0.0.1:" + port;
        server.Prefixes.Add(PlatformConstants.REMOTE_GAME_BASE + "/");
        server.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        try
        {
            while (server.IsListening)
            {
                HttpListenerContext context = server.GetContext();
                byte[] body;
                lock (Files)
                {
                    Files.TryGetValue(context.Request.Url.AbsolutePath, out body);
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                    context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
        catch (HttpListenerException) { }
        catch (ObjectDisposedException) { }
    }

    protected void Serve(string path, string text)
    {
        Serve(path, System.Text.Encoding.UTF8.GetBytes(text));
    }

    protected void Serve(string path, byte[] body)
    {
        lock (Files)
        {
            Files[path] = body;
        }
    }

    /// <summary>Replaces a section of PlatformConfig.json (JSON text) until the test ends.</summary>
    protected void SetPlatformConfig(string section, string json)
    {
        object old;
        if (!replacedConfig.ContainsKey(section))
            replacedConfig[section] = PlatformConstants.config.TryGetValue(section, out old) ? old : null;
        PlatformConstants.config[section] = MiniJSON.Json.Deserialize(json);
    }

    /// <summary>Loads the saved (or a new) user, lets the test change it, and saves it for the next start.</summary>
    protected Engine.User SaveUser(Action<Engine.User> change)
    {
        UserManager.Instance.Load();
        change(UserManager.Instance.User);
        UserManager.Instance.Save(true);
        return UserManager.Instance.User;
    }

    /// <summary>A saved user who got today's streak bonus and saw the login prompt this session: no dialog opens at start.</summary>
    protected Engine.User SaveReturningUser(Action<Engine.User> change = null)
    {
        FacebookLobbyLogic.shownOnce = true;
        return SaveUser(u =>
        {
            u.SetDate("ConsecutiveDailyBonusLocal", DateTime.Now);
            change?.Invoke(u);
        });
    }

    /// <summary>Starts the program as the host does: the pre-lobby scene, then frames.</summary>
    protected LobbyBehaviour StartLobby()
    {
        Program.RegisterLevels();
        Application.LoadLevel("PreLobby");
        PlayerLoop.Run(0.5f);
        return UnityEngine.Object.FindObjectOfType<LobbyBehaviour>();
    }

    protected static Engine.User User
    {
        get { return UserManager.Instance.User; }
    }

    protected static DialogManager Dialogs
    {
        get { return UnityEngine.Object.FindObjectOfType<UILogic>().DialogManager; }
    }

    protected static void Click(string name)
    {
        GameObject.Find(name).GetComponent<tk2dUIItem>().Click();
        PlayerLoop.Run(0.5f);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        foreach (var section in replacedConfig)
        {
            if (section.Value == null)
                PlatformConstants.config.Remove(section.Key);
            else
                PlatformConstants.config[section.Key] = section.Value;
        }
        server.Stop();
        server.Close();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
