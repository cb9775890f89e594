// Stand-in for the Unity engine (UnityEngine): asset types the game loads or downloads.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public readonly byte[] bytes;

        public TextAsset(byte[] bytes) => this.bytes = bytes;

        // UTF-8, without a byte order mark.
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
    }

    public class AudioClip : Object { }

    public class AssetBundle : Object
    {
        public byte[] bytes;

        public static AssetBundle LoadFromMemory(byte[] bytes) =>
            bytes == null || bytes.Length == 0 ? null : new AssetBundle { bytes = bytes };
    }

    public class Texture2D : Object
    {
        public int width, height;
        public byte[] bytes;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        // Keeps the bytes when they start like a PNG or JPEG file.
        public bool LoadImage(byte[] data)
        {
            bool png = data.Length > 3 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
            if (png || jpeg)
                bytes = data;
            return png || jpeg;
        }
    }

    public enum TextureFormat { ARGB4444, RGBA32 }

    public abstract class PropertyAttribute : Attribute { }
}
