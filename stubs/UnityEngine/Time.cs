// Stand-in for the Unity engine (UnityEngine): game time, advanced by PlayerLoop.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float time => (float)now;

        public static float deltaTime => PlayerLoop.FrameTime;
    }
}
