// Stand-in for the Unity engine (UnityEngine): screen settings.
namespace UnityEngine
{
    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
