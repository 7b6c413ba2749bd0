// Stand-in for the Unity engine API (Input: touches, mouse, keys), written for running the game's scripts
// outside Unity. The host feeds the input through Engine.SetMouse, Engine.SetTouches and Engine.PressKey.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, Mouse0 = 323 }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
        public float deltaTime { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this() {
            this.fingerId = fingerId; this.position = position; this.phase = phase; tapCount = 1;
        }
    }

    public static class Input {
        private static Touch[] _touches = new Touch[0];
        private static Vector3 _mouse;
        private static bool _mouseHeld, _mouseWasHeld, _mouseHeldNext;
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysNext = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        internal static void Reset() {
            _touches = new Touch[0]; _mouse = Vector3.zero;
            _mouseHeld = _mouseWasHeld = _mouseHeldNext = false;
            _keysDown.Clear(); _keysNext.Clear(); _axes.Clear();
            deviceOrientation = DeviceOrientation.Unknown;
        }
        internal static void BeginFrame() {
            _mouseWasHeld = _mouseHeld;
            _mouseHeld = _mouseHeldNext;
            _keysDown.Clear();
            _keysDown.UnionWith(_keysNext);
            _keysNext.Clear();
        }

        internal static void SetTouches(Touch[] touches) { _touches = touches.ToArray(); }
        internal static void SetMouse(Vector3 position, bool held) { _mouse = position; _mouseHeldNext = held; }
        internal static void PressKey(KeyCode key) { _keysNext.Add(key); }
        internal static void SetAxis(string name, float value) { _axes[name] = value; }

        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static Vector3 mousePosition { get { return _mouse; } }
        public static DeviceOrientation deviceOrientation { get; set; }

        /// <summary>
        /// Only button 0 is tracked, so any other index gives false here, while Unity also reports
        /// the right (1) and middle (2) buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && _mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _mouseHeld && !_mouseWasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !_mouseHeld && _mouseWasHeld; }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        /// <summary>
        /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return _axes.TryGetValue(axisName, out var v) ? v : 0f; }
    }
}
