using UnityEngine;

/// <summary>
/// Emits coin doobers; here it only counts them.
/// </summary>
public class DooberEmitter : MonoBehaviour
{
    public int Emitted;

    public void Emit(int count, float seconds, Rect area)
    {
        Emitted += count;
        Debug.Log("Emitting " + count + " coins over " + seconds + "s");
    }
}
