// Stand-in for the Unity engine (UnityEngine): the running application.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
        internal static string pendingLevel;

        public static int targetFrameRate;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool QuitRequested; // set by Quit, read by the host
        public static string LastOpenedURL;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Unity's persistentDataPath is read-only; this setter lets the path move.
            set { dataPath = value; Directory.CreateDirectory(value); }
        }

        public static string loadedLevelName { get; internal set; }

        // Takes effect at the next PlayerLoop.Tick.
        public static void LoadLevel(string name) => pendingLevel = name;

        /// <summary>
        /// Unity's Quit closes the player; this only sets QuitRequested.
        /// </summary>
        public static void Quit() => QuitRequested = true;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            LastOpenedURL = url;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
