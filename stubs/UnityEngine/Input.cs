// Stand-in for UnityEngine's Input and KeyCode (Unity 4): a keyboard and mouse whose state the host sets through Engine
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        A = 97,
        D = 100,
        P = 112,
        S = 115,
        W = 119,
        LeftShift = 304,
        Mouse0 = 323,
        Mouse1 = 324
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        internal static void NextFrame()
        {
            pressed = new HashSet<KeyCode>(held);
            pressed.ExceptWith(before);
            before = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        /// <summary>
        /// Axes jump straight to -1, 0 or 1, and an unknown name gives 0, whereas Unity smooths
        /// these axes and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal")
            {
                return (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
            }
            if (axisName == "Vertical")
            {
                return (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
            }
            return 0;
        }
    }
}
