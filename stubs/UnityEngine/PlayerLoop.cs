// Stand-in for the Unity engine (UnityEngine): the host's handle on the frame loop (not a Unity API).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Every frame lasts exactly this long, so Time.deltaTime is the same on each frame here,
        /// unlike Unity, where it follows the real time the last frame took.
        /// </summary>
        public const float FrameTime = 1f / 60;

        // Scene builders by level name, registered by the host; Application.LoadLevel runs them.
        public static Dictionary<string, Action> LevelBuilders = new Dictionary<string, Action>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();

        // One frame: level load, Start, Update, coroutines, Invoke timers.
        public static void Tick()
        {
            Time.now += FrameTime;
            string level = Application.pendingLevel;
            if (level != null)
            {
                Application.pendingLevel = null;
                objects.Where(g => g.transform.parent is null && !g.keepOnLoad).ToList().ForEach(Object.Destroy);
                Application.loadedLevelName = level;
                if (LevelBuilders.TryGetValue(level, out Action build))
                    build();
            }
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
                if (Live(b))
                {
                    b.started = true;
                    b.Send("Start");
                }
            foreach (MonoBehaviour b in Running().Where(b => b.started))
                if (Live(b))
                    b.Send("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed)
                    c.done = true;
                else if (!c.done && c.Ready())
                    c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var invoke in invokes.Where(i => Time.now + 1e-6 >= i.Item3).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.Item1.destroyed)
                    invoke.Item1.Send(invoke.Item2);
            }
            Input.pressed.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
                Tick();
        }

        public static void SendPause(bool paused)
        {
            foreach (MonoBehaviour b in Running().Where(Live))
                b.Send("OnApplicationPause", paused);
        }

        // Destroys every object and forgets all engine state; LevelBuilders and persistentDataPath stay.
        public static void Reset()
        {
            objects.Where(g => g.transform.parent is null).ToList().ForEach(Object.Destroy);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            Input.pressed.Clear();
            Time.now = 0;
            Application.pendingLevel = Application.loadedLevelName = Application.LastOpenedURL = null;
            Application.QuitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        // Behaviours on active objects as a phase begins; Live rechecks each as its turn comes.
        static List<MonoBehaviour> Running() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
    }
}
