// Stand-in for UnityEngine's legacy Input (Unity engine): mouse state that the host sets, read by the game.

namespace UnityEngine
{
    public static class Input
    {
        private static readonly bool[] s_Held = new bool[7];
        private static readonly int[] s_DownFrame = { -1, -1, -1, -1, -1, -1, -1 };

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (button < 0 || button >= s_Held.Length || s_Held[button] == pressed)
            {
                return;
            }
            s_Held[button] = pressed;
            if (pressed)
            {
                s_DownFrame[button] = EngineLoop.InFrame ? Time.frameCount : Time.frameCount + 1;
            }
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < s_Held.Length && s_Held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < s_Held.Length && s_DownFrame[button] == Time.frameCount;
        }
    }
}
