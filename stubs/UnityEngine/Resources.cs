// Stand-in for the Unity engine (UnityEngine): assets from the Resources folder beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // path.json/.txt/.bytes gives a TextAsset, .wav an AudioClip, .prefab a blank inactive GameObject.
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                switch (Path.GetExtension(file))
                {
                    case ".json":
                    case ".txt":
                    case ".bytes":
                        return new TextAsset(File.ReadAllBytes(file)) { name = name };
                    case ".wav":
                        return new AudioClip { name = name };
                    case ".prefab":
                        var go = new GameObject(name);
                        go.SetActive(false);
                        return go;
                }
            }
            return null;
        }
    }
}
