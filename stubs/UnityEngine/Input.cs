// Stand-in for Unity's engine (Input, Screen): not Unity itself. Nothing is read from devices: the host or a test
// sets the mouse, keys and screen, and scripts read them back frame by frame; no touch or axis is ever set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        sealed class KeyState { public int down = -1, up = -1; }
        static readonly Dictionary<KeyCode, KeyState> s_Keys = new Dictionary<KeyCode, KeyState>();
        static readonly Touch[] s_Touches = new Touch[0];

        static Input() { Engine.ResetHooks += () => { s_Keys.Clear(); mousePosition = Vector3.zero; }; }

        /// <summary>Pointer position in pixels; set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        static KeyState State(KeyCode key) { if (!s_Keys.TryGetValue(key, out KeyState s)) s_Keys[key] = s = new KeyState(); return s; }

        /// <summary>Host: a key pressed for the next frame and released the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            KeyState s = State(key);
            s.down = Time.frameCount + 1; s.up = Time.frameCount + 2;
        }
        public static void ClickMouseButton(int button) { PressKey(KeyCode.Mouse0 + button); }

        public static bool GetKey(KeyCode key) { return s_Keys.TryGetValue(key, out KeyState s) && s.down == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.TryGetValue(key, out KeyState s) && s.down == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return s_Keys.TryGetValue(key, out KeyState s) && s.up == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) { return s_Touches[index]; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>The window's size in pixels; the host may set it.</summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        /// <summary>Kept in the prefs across starts, as Unity's player keeps it.</summary>
        public static bool fullScreen { get => PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode") == 1; set => PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
        public static int sleepTimeout { get; set; }
        /// <summary>Modes the display offers; the host may set them.</summary>
        public static Resolution[] resolutions { get; set; } =
            new[] { (1024, 768), (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }.Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
}
