using UnityEngine;

/// <summary>
/// Names the camera effect of a transition prefab (e.g. "FlyUp").
/// </summary>
public class CameraTransitionType : MonoBehaviour
{
    public string TransitionType;
}
