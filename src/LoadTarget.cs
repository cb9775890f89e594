using UnityEngine;

/// <summary>
/// The machine the next level loads; survives the level load.
/// </summary>
public class LoadTarget : MonoBehaviour
{
    public string MachineName;
    public string LoadType;
    public bool IsHighRoller;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
