using System.IO;
using Engine;
using UnityEngine;

/// <summary>
/// The pre-lobby scene and the program's start: loads the user and the bundle config (the copy a
/// newer download left on disk, else the one the app ships), then opens the lobby.
/// </summary>
public class PreLobbyLogic : MonoBehaviour
{
    public const string DISK_BUNDLE_BYTES_NAME = "Bundles.bytes";
    public static string CONFIG_LOADED_FROM;

    void Start()
    {
        UserManager.Instance.Load();

        BundleConfig config;
        string diskPath = Path.Combine(Application.persistentDataPath, DISK_BUNDLE_BYTES_NAME);
        if (File.Exists(diskPath))
        {
            using (Stream s = File.OpenRead(diskPath))
            {
                config = new BundleConfig(s);
            }
            CONFIG_LOADED_FROM = "Disk";
        }
        else
        {
            TextAsset asset = Resources.Load("Bundles") as TextAsset;
            config = new BundleConfig(new MemoryStream(asset.bytes));
            CONFIG_LOADED_FROM = "App";
        }
        Debug.Log("Bundle config loaded from " + CONFIG_LOADED_FROM);

        Util.SetBundleExperiments(config);
        UserManager.Instance.User.LastBundleConfig = config;

        GameStateMachine.Instance.TransitionTo(new InitLoadingGameState());
        Application.LoadLevel("Lobby");
    }
}
