// Stand-in for the Unity engine (UnityEngine): keyboard input, pressed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        // Host only: the key reads as pressed during the next frame.
        public static void PressKey(KeyCode key) => pressed.Add(key);
    }

    public enum KeyCode { None = 0, Escape = 27 }
}
