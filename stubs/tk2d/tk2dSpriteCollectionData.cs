// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a sprite atlas, reduced to its sprite names.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public List<string> spriteNames = new List<string>();

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        int id = spriteNames.IndexOf(name);
        return id < 0 ? defaultValue : id;
    }
}
