using UnityEngine;

/// <summary>
/// Shows where the bundle config came from (App, Disk or Web).
/// </summary>
public class BundleTracker : MonoBehaviour
{
    public tk2dTextMesh Text;
    public string Shown;

    void Start()
    {
        updateText();
    }

    public void updateText()
    {
        Shown = "Bundles: " + PreLobbyLogic.CONFIG_LOADED_FROM;
        if (Text != null)
        {
            Text.text = Shown;
            Text.Commit();
        }
    }
}
