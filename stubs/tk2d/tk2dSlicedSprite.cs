// Stand-in for 2D Toolkit's tk2dSlicedSprite: remembers which sprite (or downloaded texture) it shows.
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour
{
    public string spriteName;
    public Texture2D texture;

    public void SetSprite(string name) => spriteName = name;
}
