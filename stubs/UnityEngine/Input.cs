// Stand-in for UnityEngine.Input / Touch / TouchPhase (Unity engine), plus InputDevice: the host's keyboard, mouse, touch and pad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => InputDevice.s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => InputDevice.s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => InputDevice.s_Up.Contains(key);
        public static bool anyKey => InputDevice.s_Held.Count > 0;
        public static bool anyKeyDown => InputDevice.s_Down.Count > 0;

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => InputDevice.MousePosition;
        public static Vector2 mouseScrollDelta => new Vector2(0, InputDevice.s_ScrollNow);

        public static int touchCount => InputDevice.s_Touches.Count;
        public static Touch GetTouch(int index) => InputDevice.s_Touches[index];
        public static Touch[] touches => InputDevice.s_Touches.ToArray();
        public static bool touchSupported => Application.isMobilePlatform;
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>
        /// The name is fixed whatever pad the host has, and at most one pad is reported; Unity
        /// lists each connected joystick under its own name.
        /// </summary>
        public static string[] GetJoystickNames() => InputDevice.GamepadConnected ? new[] { "Controller (Xbox One For Windows)" } : new string[0];

        // Unity's default Input Manager axes plus the ones the host defines or sets; others throw as in Unity.
        static readonly HashSet<string> s_DefaultAxes = new HashSet<string>
            { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel" };

        /// <summary>
        /// GetAxis returns the raw value with no sensitivity or gravity smoothing, so key-driven
        /// axes jump straight between -1, 0 and 1; in Unity, GetAxis eases toward those values over
        /// several frames.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            bool known = s_DefaultAxes.Contains(axisName) || InputDevice.s_DefinedAxes.Contains(axisName);
            if (!known) throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            // Only Horizontal, Vertical and Mouse ScrollWheel take a value from keys or scroll
            // below; Fire1, Jump, Mouse X and the other axes give only what SetAxis set, while in
            // Unity they follow their bound buttons and mouse movement.
            InputDevice.s_Axes.TryGetValue(axisName, out float pad);
            float keys = 0f;
            switch (axisName)
            {
                case "Horizontal": keys = Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow); break;
                case "Vertical": keys = Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow); break;
                case "Mouse ScrollWheel": keys = InputDevice.s_ScrollNow * 0.1f; break;
            }
            return Math.Abs(keys) >= Math.Abs(pad) ? keys : pad;
        }
        static float Keys(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;
    }

    // Host side. Keys are latched at EngineHost.FrameStart, so GetKeyDown/GetKeyUp are true for exactly one frame.
    public static class InputDevice
    {
        class Timed { public KeyCode key; public int frames; public float seconds; public bool started; public float start; public int elapsed; }

        internal static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Raw = new HashSet<KeyCode>();
        static readonly List<Timed> s_Timed = new List<Timed>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> s_DefinedAxes = new HashSet<string>();
        internal static List<Touch> s_Touches = new List<Touch>();
        static List<Touch> s_PendingTouches;
        static float s_ScrollPending;
        internal static float s_ScrollNow;

        public static Vector3 MousePosition { get; set; }
        public static bool GamepadConnected { get; set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.FrameStart += Latch;
            EngineHost.Resetting += Reset;
        }

        public static void Press(KeyCode key) => s_Timed.Add(new Timed { key = key, frames = 1 });
        public static void Hold(KeyCode key, float seconds) => s_Timed.Add(new Timed { key = key, seconds = seconds, frames = seconds <= 0f ? 1 : 0 });
        public static void Down(KeyCode key) => s_Raw.Add(key);
        public static void Up(KeyCode key)
        {
            s_Raw.Remove(key);
            s_Timed.RemoveAll(t => t.key == key && t.started);
        }
        public static void MouseDown(int button) => Down(KeyCode.Mouse0 + button);
        public static void MouseUp(int button) => Up(KeyCode.Mouse0 + button);
        public static void MouseClick(int button) => Press(KeyCode.Mouse0 + button);
        public static void Scroll(float notches) => s_ScrollPending += notches;

        // Named axes (pad sticks, triggers, d-pad): the value is read at once; setting an axis also defines it.
        public static void SetAxis(string name, float value) { s_DefinedAxes.Add(name); s_Axes[name] = value; }
        // Axes of the project's Input Manager, so GetAxisRaw does not throw for them before they are set.
        public static void DefineAxes(params string[] names) { foreach (var n in names) s_DefinedAxes.Add(n); }

        // Applied at the next frame; afterwards Began/Moved become Stationary and Ended/Canceled go away.
        public static void SetTouches(params Touch[] touches) => s_PendingTouches = new List<Touch>(touches ?? new Touch[0]);

        // Clears keys, buttons, axis values, scroll, touches and the mouse position; keeps GamepadConnected and DefineAxes.
        public static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Raw.Clear(); s_Timed.Clear();
            s_Axes.Clear(); s_Touches.Clear(); s_PendingTouches = null;
            s_ScrollPending = 0; s_ScrollNow = 0; MousePosition = Vector3.zero;
        }

        static void Latch()
        {
            float now = Time.unscaledTime;
            var ended = new HashSet<KeyCode>();
            var active = new HashSet<KeyCode>();
            for (int i = s_Timed.Count - 1; i >= 0; i--)
            {
                var t = s_Timed[i];
                if (!t.started) continue;
                t.elapsed++;
                if (t.frames > 0 ? t.elapsed >= t.frames : now - t.start >= t.seconds - 1e-4f) { s_Timed.RemoveAt(i); ended.Add(t.key); }
                else active.Add(t.key);
            }
            foreach (var t in s_Timed)
            {
                if (t.started || ended.Contains(t.key) || active.Contains(t.key)) continue;
                t.started = true; t.start = now; t.elapsed = 0;
                active.Add(t.key);
            }
            var held = new HashSet<KeyCode>(s_Raw);
            held.UnionWith(active);
            s_Down = new HashSet<KeyCode>(held); s_Down.ExceptWith(s_Held);
            s_Up = new HashSet<KeyCode>(s_Held); s_Up.ExceptWith(held);
            s_Held = held;

            s_ScrollNow = s_ScrollPending; s_ScrollPending = 0;

            var next = new List<Touch>();
            if (s_PendingTouches != null)
            {
                foreach (var t0 in s_PendingTouches)
                {
                    var t = t0;
                    int prev = s_Touches.FindIndex(p => p.fingerId == t.fingerId);
                    if (t.phase == TouchPhase.Moved && t.deltaPosition == Vector2.zero && prev >= 0) t.deltaPosition = t.position - s_Touches[prev].position;
                    if (t.rawPosition == Vector2.zero) t.rawPosition = t.position;
                    if (t.deltaTime == 0f) t.deltaTime = Time.unscaledDeltaTime;
                    if (t.tapCount == 0) t.tapCount = 1;
                    next.Add(t);
                }
                s_PendingTouches = null;
            }
            else
            {
                foreach (var t0 in s_Touches)
                {
                    if (t0.phase == TouchPhase.Ended || t0.phase == TouchPhase.Canceled) continue;
                    var t = t0;
                    t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero;
                    next.Add(t);
                }
            }
            s_Touches = next;
        }
    }
}
