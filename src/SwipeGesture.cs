/*
 * Recognises single-finger swipes and forwards the swipe vector to its active targets. The gesture
 * must start inside the optional area, move in an allowed direction, and pass both a smoothed
 * speed check and an overall speed check. Speeds are in screen heights per second. Early frames
 * are captured without judging. localSpeed carries the smoothing between calls and is reset when a
 * swipe ends or is cancelled.
 */
using UnityEngine;

public class SwipeGesture : InputSpecialization
{
	public interface ISwipeGesture
	{
		void swipe(Vector2 direction);
	}
	public DropArea area;
	public EasyTouch.SwipeDirection[] directions = new EasyTouch.SwipeDirection[0];
	protected ISwipeGesture[] gestures;
	/// <summary>
	/// A negative value means no sample has been taken yet.
	/// </summary>
	protected float localSpeed = -1;
	public override float basePriority { get { return 0.4f; } }
	/// <summary>
	/// Shared by every swipe phase. Targets are notified only when end is true and all checks pass.
	/// </summary>
	protected InputSpecialization.State test(Gesture gesture, bool end)
	{
		if (inputOptions == null) inputOptions = InputOptions.current;
		if (gesture.touchCount > 1) return State.DontCapture;
		// A swipe starting outside the drop area is ignored.
		if (area != null && area.drop(gesture.startPosition) == null) return State.DontCapture;
		// Dividing by screen height makes the speed resolution-independent. For example, 54 px in
		// 0.02 s on a 1080 px screen gives 2.5 heights per second.
		float deltaSpeed = gesture.deltaPosition.magnitude / Screen.height / gesture.deltaTime;
		// The first sample seeds the average directly.
		if (localSpeed < 0) localSpeed = deltaSpeed;
		else
		{
			// This is an exponential moving average. With weight 0.2, localSpeed 1 and a sample of
			// 2, the result is 0.8 + 0.4 = 1.2. The weight is capped at 1, so a long frame fully
			// replaces the old value.
			float weight = Mathf.Min(inputOptions.swipeLocalWeightSpeed * gesture.deltaTime, 1);
			localSpeed *= 1 - weight;
			localSpeed += deltaSpeed * weight;
			localSpeed = Mathf.Max(localSpeed, 0);
		}
		localSpeed = Mathf.Min(localSpeed, inputOptions.swipeLocalMaximumSpeed);
		// Until the minimum duration has passed, the swipe is captured without checking direction
		// or speed.
		if (gesture.actionTime < inputOptions.swipeMinimumTime) return State.Capture;
		// The default empty direction list rejects every swipe that lasts past the minimum time.
		if (System.Array.IndexOf(directions, gesture.swipe) < 0) return State.DontCapture;
		if (localSpeed < inputOptions.swipeLocalMinimumSpeed) return State.DontCapture;
		float speed = Vector2.Distance(gesture.startPosition, gesture.position) / Screen.height / gesture.actionTime;
		if (speed < inputOptions.swipeMinimumSpeed) return State.DontCapture;
		// Targets are notified once, at the end, and the average is reset for the next swipe.
		if (end)
		{
			foreach (ISwipeGesture g in getActives(gestures)) g.swipe(gesture.swipeVector);
			localSpeed = -1;
		}
		return State.Capture;
	}
	public override InputSpecialization.State OnSwipeStart(Gesture gesture)
	{
		return test(gesture, false);
	}
	public override InputSpecialization.State OnSwipe(Gesture gesture)
	{
		return test(gesture, false);
	}
	public override InputSpecialization.State OnSwipeEnd(Gesture gesture)
	{
		return test(gesture, true);
	}
	/// <summary>
	/// Cancelling discards the smoothed speed, so the next swipe starts fresh.
	/// </summary>
	public override void OnCancel(Gesture gesture)
	{
		localSpeed = -1;
	}
	protected void Awake()
	{
		gestures = getTargets<ISwipeGesture>();
	}
}
