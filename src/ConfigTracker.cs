using UnityEngine;

/// <summary>
/// Shows the version of the loaded remote config.
/// </summary>
public class ConfigTracker : MonoBehaviour
{
    public tk2dTextMesh Text;
    public string Shown;

    void Start()
    {
        updateText();
    }

    public void updateText()
    {
        Shown = "Config v" + RemoteConfig.LastLoadedVersion;
        if (Text != null)
        {
            Text.text = Shown;
            Text.Commit();
        }
    }
}
