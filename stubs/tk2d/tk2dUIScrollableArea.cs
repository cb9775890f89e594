// Stand-in for 2D Toolkit's tk2dUIScrollableArea: a scroll position (0..1 across the content) and the content length.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float Value;
    public float ContentLength;
}
