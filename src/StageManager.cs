/*
 * Sets the user's Stage resource directly to the given number.
 */
using UnityEngine;

public class StageManager
{
    public static readonly StageManager Instance = new StageManager();

    public void SkipToStage(int stage)
    {
        UserManager.Instance.User.SetResource("Stage", stage);
        Debug.Log("Skipped to stage " + stage);
    }
}
