using UnityEngine;

/// <summary>
/// Runs coroutines for plain classes; made on demand and kept across level loads.
/// </summary>
public class UnityRunner : MonoBehaviour
{
    private static UnityRunner instance;

    public static UnityRunner Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("UnityRunner");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnityRunner>();
            }
            return instance;
        }
    }
}
