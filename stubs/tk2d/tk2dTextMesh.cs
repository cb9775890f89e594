// Stand-in for 2D Toolkit's tk2dTextMesh: a text label.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text;

    // tk2d rebuilds its mesh here; with no mesh, the text is shown as set.
    public void Commit()
    {
    }
}
