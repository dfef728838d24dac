// Stand-in for the Unity engine: UnityEngine.Input (touches, accelerometer, keys), Touch,
// TouchPhase, KeyCode and SystemInfo. There is no device: the start program and the tests set the
// state, and the frame loop (EngineLoop.Step calls Input.NewFrame first) makes it visible frame by
// frame:
// - Input.SetTouches(params Touch[] touches): the touches every frame from the next one on, until
//   set again (SetTouches() with nothing lifts every finger). Nothing is derived: the caller gives
//   each touch's phase, deltaPosition, deltaTime and tapCount.
// - Input.PressKey(key): during the next frame GetKey(key) and GetKeyDown(key) are true; the key is
//   released after it (a press and release within one frame, so consecutive presses each count).
// - Input.SetKey(key, held): the key is held from the next frame until SetKey(key, false);
//   GetKeyDown is true on the first frame it is held.
// - Input.acceleration and SystemInfo.supportsAccelerometer are read as set, at once.
// Input.Reset() (called by EngineLoop.Reset) restores the defaults of the device, Screen's included.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    /// <summary>One finger on the screen, in pixels from the bottom left.</summary>
    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input {
        static Touch[] current = new Touch[0];
        static Touch[] pending;
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressOnce = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> holding = new HashSet<KeyCode>();

        /// <summary>When false only the first touch is reported.</summary>
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>The device's acceleration in g; settable (seen at once).</summary>
        public static Vector3 acceleration { get; set; }

        static Touch[] Visible() {
            if(multiTouchEnabled || current.Length <= 1)
                return current;
            return new[] { current[0] };
        }

        public static Touch[] touches { get { return Visible().ToArray(); } }

        public static int touchCount { get { return Visible().Length; } }

        public static Touch GetTouch(int index) { return Visible()[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        // ---- the test and start-program side ----

        /// <summary>The touches seen from the next frame until set again.</summary>
        public static void SetTouches(params Touch[] touches) {
            pending = touches == null ? new Touch[0] : touches.ToArray();
        }

        /// <summary>key is pressed during the next frame only (GetKey and GetKeyDown true).</summary>
        public static void PressKey(KeyCode key) { pressOnce.Add(key); }

        /// <summary>key is held from the next frame until SetKey(key, false).</summary>
        public static void SetKey(KeyCode key, bool isHeld) {
            if(isHeld)
                holding.Add(key);
            else
                holding.Remove(key);
        }

        /// <summary>Called by EngineLoop.Step at the start of each frame.</summary>
        internal static void NewFrame() {
            if(pending != null) {
                current = pending;
                pending = null;
            }
            var before = held;
            held = new HashSet<KeyCode>(holding);
            held.UnionWith(pressOnce);
            down.Clear();
            foreach(var k in held)
                if(pressOnce.Contains(k) || !before.Contains(k))
                    down.Add(k);
            pressOnce.Clear();
        }

        /// <summary>No touches, keys or acceleration; multi-touch and accelerometer on; the default
        /// screen size.</summary>
        internal static void Reset() {
            current = new Touch[0];
            pending = null;
            held = new HashSet<KeyCode>();
            down.Clear();
            pressOnce.Clear();
            holding.Clear();
            multiTouchEnabled = true;
            acceleration = Vector3.zero;
            SystemInfo.supportsAccelerometer = true;
            Screen.Reset();
        }
    }

    public static class SystemInfo {
        /// <summary>True by default (the game targets phones); settable.</summary>
        public static bool supportsAccelerometer { get; set; } = true;
    }
}
