// Stand-in for the ad network: prints the ad requests it gets.
using UnityEngine;

public class AdManager
{
    public static readonly AdManager Instance = new AdManager();

    public bool LoadedLobbyOnce;

    public void PreloadAds()
    {
        Debug.Log("Ads: preload");
    }

    public void TriggerAdHook(string hook, bool force)
    {
        Debug.Log("Ads: hook " + hook);
    }
}
