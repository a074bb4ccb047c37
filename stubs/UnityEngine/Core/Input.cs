// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (engine): pointer, buttons and keys fed by the host,
// applied at the start of the next frame (Down/Up edges last exactly one frame). No touch screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Vector3 s_PendingMouse;
        static Vector3 s_Mouse;
        static readonly HashSet<int> s_PendingButtons = new HashSet<int>();
        static readonly HashSet<int> s_Buttons = new HashSet<int>();
        static readonly HashSet<int> s_PrevButtons = new HashSet<int>();
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();

        // Host API
        public static void SetMousePosition(Vector3 position)
        {
            s_PendingMouse = position;
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down) s_PendingButtons.Add(button);
            else s_PendingButtons.Remove(button);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_PendingKeys.Add(key);
            else s_PendingKeys.Remove(key);
        }

        internal static void BeginFrame()
        {
            s_Mouse = s_PendingMouse;
            s_PrevButtons.Clear();
            s_PrevButtons.UnionWith(s_Buttons);
            s_Buttons.Clear();
            s_Buttons.UnionWith(s_PendingButtons);
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
            s_Keys.Clear();
            s_Keys.UnionWith(s_PendingKeys);
        }

        internal static void ResetAll()
        {
            s_PendingMouse = s_Mouse = Vector3.zero;
            s_PendingButtons.Clear();
            s_Buttons.Clear();
            s_PrevButtons.Clear();
            s_PendingKeys.Clear();
            s_Keys.Clear();
            s_PrevKeys.Clear();
            multiTouchEnabled = true;
        }

        public static Vector3 mousePosition => s_Mouse;

        public static bool touchSupported => false;

        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => s_Buttons.Contains(button);

        public static bool GetMouseButtonDown(int button) => s_Buttons.Contains(button) && !s_PrevButtons.Contains(button);

        public static bool GetMouseButtonUp(int button) => !s_Buttons.Contains(button) && s_PrevButtons.Contains(button);

        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);

        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
    }
}
