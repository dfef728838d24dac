// Stand-in for the EasyTouch plug-in: EasyTouch, the component of the "TouchManager" prefab. Each
// frame it reads the engine's Input.touches and raises the static gesture events (touch start,
// down and up per finger; tap and swipe for a lone finger; pinch for two fingers; cancel).
// Only the first live, enabled instance does the work, so a second TouchManager does not double
// the events. Times are unscaled, so gestures still work while the game is paused.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EasyTouch : MonoBehaviour {
    public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight, Other }

    public delegate void TouchCancelHandler(Gesture gesture);
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void SwipeStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);
    public delegate void TouchStart2FingersHandler(Gesture gesture);
    public delegate void PinchHandler(Gesture gesture);
    public delegate void PinchEndHandler(Gesture gesture);

    /// <summary>A touch was cancelled by the system, or a second finger came down during a swipe.</summary>
    public static event TouchCancelHandler On_Cancel;
    /// <summary>A finger went down (once per finger).</summary>
    public static event TouchStartHandler On_TouchStart;
    /// <summary>Every later frame a finger stays down (once per finger per frame).</summary>
    public static event TouchDownHandler On_TouchDown;
    /// <summary>A finger lifted (once per finger, after the tap, swipe end or pinch end it closes).</summary>
    public static event TouchUpHandler On_TouchUp;
    /// <summary>A lone finger lifted quickly without having moved swipeThreshold pixels.</summary>
    public static event SimpleTapHandler On_SimpleTap;
    /// <summary>A lone finger has moved swipeThreshold pixels from where it began.</summary>
    public static event SwipeStartHandler On_SwipeStart;
    /// <summary>Every later frame the swiping finger moves.</summary>
    public static event SwipeHandler On_Swipe;
    /// <summary>The swiping finger lifted.</summary>
    public static event SwipeEndHandler On_SwipeEnd;
    /// <summary>A second finger went down while one was down.</summary>
    public static event TouchStart2FingersHandler On_TouchStart2Fingers;
    /// <summary>Every frame the distance between the two fingers changes.</summary>
    public static event PinchHandler On_Pinch;
    /// <summary>One of the two fingers lifted.</summary>
    public static event PinchEndHandler On_PinchEnd;

    /// <summary>Pixels a lone finger must travel from where it began to become a swipe.</summary>
    public float swipeThreshold = 10f;
    /// <summary>Longest touch, in seconds, that still counts as a tap.</summary>
    public float maxTapTime = 0.5f;

    class Finger {
        public int id;
        public Vector2 start, position, previous;
        public float startTime;
        public bool started, swiping, ending, canceled;
        /// <summary>Part of a two-finger touch (or a third finger): no tap or swipe any more.</summary>
        public bool spent;
    }

    static EasyTouch current;

    readonly List<Finger> fingers = new List<Finger>();
    Finger pairA, pairB;
    Vector2 pairStartMid, pairLastMid;
    float pairStartTime, pairStartAngle, pairLastDistance;

    /// <summary>Forgets every subscriber and the working instance (EngineLoop.Reset calls it).</summary>
    public static void ResetForTests() {
        On_Cancel = null;
        On_TouchStart = null;
        On_TouchDown = null;
        On_TouchUp = null;
        On_SimpleTap = null;
        On_SwipeStart = null;
        On_Swipe = null;
        On_SwipeEnd = null;
        On_TouchStart2Fingers = null;
        On_Pinch = null;
        On_PinchEnd = null;
        current = null;
    }

    protected void Update() {
        if(current != null && current != this && current.isActiveAndEnabled)
            return;
        current = this;

        var touches = Input.touches ?? new Touch[0];
        foreach(var f in fingers)
            f.previous = f.position;

        var seen = new HashSet<int>();
        var began = new List<Finger>();
        foreach(var t in touches) {
            if(!seen.Add(t.fingerId))
                continue;
            var f = fingers.FirstOrDefault(x => x.id == t.fingerId);
            bool over = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
            if(f != null && t.phase == TouchPhase.Began && !began.Contains(f)) {
                // Lifted and down again between two frames: close the old touch first.
                Lift(f);
                f = null;
            }
            if(f == null) {
                // A touch first seen already over was lifted before (or never began): ignore it.
                if(over)
                    continue;
                f = new Finger { id = t.fingerId, start = t.position, position = t.position, previous = t.position, startTime = Time.unscaledTime };
                fingers.Add(f);
                began.Add(f);
            }
            f.position = t.position;
            if(over) {
                f.ending = true;
                f.canceled = t.phase == TouchPhase.Canceled;
            }
        }
        foreach(var f in fingers)
            if(!seen.Contains(f.id))
                f.ending = true;

        foreach(var f in began)
            Begin(f);

        foreach(var f in fingers.ToList())
            if(!began.Contains(f) && !f.ending)
                Hold(f);
        if(pairA != null && !pairA.ending && !pairB.ending) {
            float distance = Vector2.Distance(pairA.position, pairB.position);
            if(Math.Abs(distance - pairLastDistance) > 1e-4f) {
                var g = PairGesture();
                pairLastDistance = distance;
                pairLastMid = g.position;
                Fire(On_Pinch, g);
            }
        }

        foreach(var f in fingers.Where(x => x.ending).ToList())
            Lift(f);
    }

    void Begin(Finger f) {
        var others = fingers.Where(x => x.started && x != f).ToList();
        if(others.Count == 1) {
            var other = others[0];
            if(other.swiping && !other.spent)
                Fire(On_Cancel, FingerGesture(other));
            other.spent = true;
            f.spent = true;
        } else if(others.Count > 1) {
            f.spent = true;
        }
        f.started = true;
        Fire(On_TouchStart, FingerGesture(f));
        if(others.Count == 1) {
            pairA = others[0];
            pairB = f;
            pairStartTime = Time.unscaledTime;
            pairStartMid = pairLastMid = (pairA.position + pairB.position) * 0.5f;
            pairStartAngle = Angle(pairB.position - pairA.position);
            pairLastDistance = Vector2.Distance(pairA.position, pairB.position);
            Fire(On_TouchStart2Fingers, PairGesture());
        }
    }

    void Hold(Finger f) {
        Fire(On_TouchDown, FingerGesture(f));
        if(f.spent)
            return;
        if(!f.swiping) {
            if(Vector2.Distance(f.start, f.position) >= swipeThreshold) {
                f.swiping = true;
                Fire(On_SwipeStart, FingerGesture(f));
            }
        } else if(f.position != f.previous) {
            Fire(On_Swipe, FingerGesture(f));
        }
    }

    void Lift(Finger f) {
        if(f.canceled)
            Fire(On_Cancel, FingerGesture(f));
        if(f == pairA || f == pairB) {
            var g = PairGesture();
            (f == pairA ? pairB : pairA).spent = true;
            pairA = pairB = null;
            Fire(On_PinchEnd, g);
        } else if(!f.spent && !f.canceled) {
            if(f.swiping)
                Fire(On_SwipeEnd, FingerGesture(f));
            else if(Time.unscaledTime - f.startTime <= maxTapTime && Vector2.Distance(f.start, f.position) < swipeThreshold)
                Fire(On_SimpleTap, FingerGesture(f));
        }
        Fire(On_TouchUp, FingerGesture(f));
        fingers.Remove(f);
    }

    Gesture FingerGesture(Finger f) {
        var g = new Gesture();
        g.fingerIndex = f.id;
        g.touchCount = fingers.Count;
        g.startPosition = f.start;
        g.position = f.position;
        g.deltaPosition = f.position - f.previous;
        g.actionTime = Time.unscaledTime - f.startTime;
        g.deltaTime = Time.unscaledDeltaTime;
        g.swipeVector = f.position - f.start;
        g.swipeLength = g.swipeVector.magnitude;
        g.swipe = Direction(g.swipeVector);
        return g;
    }

    Gesture PairGesture() {
        var g = new Gesture();
        var mid = (pairA.position + pairB.position) * 0.5f;
        float distance = Vector2.Distance(pairA.position, pairB.position);
        g.fingerIndex = -1;
        g.touchCount = fingers.Count;
        g.startPosition = pairStartMid;
        g.position = mid;
        g.deltaPosition = mid - pairLastMid;
        g.actionTime = Time.unscaledTime - pairStartTime;
        g.deltaTime = Time.unscaledDeltaTime;
        g.swipeVector = mid - pairStartMid;
        g.swipeLength = g.swipeVector.magnitude;
        g.swipe = Direction(g.swipeVector);
        g.twoFingerDistance = distance;
        g.deltaPinch = distance - pairLastDistance;
        float turn = Angle(pairB.position - pairA.position) - pairStartAngle;
        while(turn > 180f)
            turn -= 360f;
        while(turn <= -180f)
            turn += 360f;
        g.twistAngle = turn;
        return g;
    }

    static float Angle(Vector2 v) {
        return (float)(Math.Atan2(v.y, v.x) * 180.0 / Math.PI);
    }

    /// <summary>Eight 45-degree sectors around the axes; None for no move.</summary>
    static SwipeDirection Direction(Vector2 v) {
        if(v.x == 0f && v.y == 0f)
            return SwipeDirection.None;
        float a = Angle(v);
        if(a < 0f)
            a += 360f;
        int sector = (int)Math.Floor((a + 22.5f) / 45f) % 8;
        switch(sector) {
            case 0: return SwipeDirection.Right;
            case 1: return SwipeDirection.UpRight;
            case 2: return SwipeDirection.Up;
            case 3: return SwipeDirection.UpLeft;
            case 4: return SwipeDirection.Left;
            case 5: return SwipeDirection.DownLeft;
            case 6: return SwipeDirection.Down;
            default: return SwipeDirection.DownRight;
        }
    }

    /// <summary>One handler's exception is logged and does not stop this frame's other events.</summary>
    static void Fire(Delegate handlers, Gesture g) {
        if(handlers == null)
            return;
        foreach(var d in handlers.GetInvocationList()) {
            var h = (Action<Gesture>)Delegate.CreateDelegate(typeof(Action<Gesture>), d.Target, d.Method);
            try {
                h(g);
            } catch(Exception e) {
                Debug.LogException(e);
            }
        }
    }
}
