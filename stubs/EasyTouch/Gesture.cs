// Stand-in for the EasyTouch plug-in: Gesture, the data handed to every EasyTouch event handler.
// A new Gesture is made for each event, so a handler may keep it. Positions are screen pixels.
using UnityEngine;

public class Gesture {
    /// <summary>Id of the finger (Touch.fingerId); -1 for the two-finger events.</summary>
    public int fingerIndex;
    /// <summary>Fingers down when the event was raised.</summary>
    public int touchCount;
    /// <summary>Where the touch began (two fingers: their midpoint when the second went down).</summary>
    public Vector2 startPosition;
    /// <summary>Where the touch is now (two fingers: their midpoint).</summary>
    public Vector2 position;
    /// <summary>Movement of this frame.</summary>
    public Vector2 deltaPosition;
    /// <summary>Seconds since the touch (or the two-finger touch) began, unscaled time.</summary>
    public float actionTime;
    /// <summary>Length of this frame, unscaled time.</summary>
    public float deltaTime;
    /// <summary>Direction of the whole move, position - startPosition, in eight sectors.</summary>
    public EasyTouch.SwipeDirection swipe;
    /// <summary>Length of swipeVector.</summary>
    public float swipeLength;
    /// <summary>position - startPosition.</summary>
    public Vector2 swipeVector;
    /// <summary>Two fingers: change of their distance in this frame.</summary>
    public float deltaPinch;
    /// <summary>Two fingers: degrees turned since they went down (counter-clockwise positive).</summary>
    public float twistAngle;
    /// <summary>Two fingers: their distance in pixels.</summary>
    public float twoFingerDistance;
}
