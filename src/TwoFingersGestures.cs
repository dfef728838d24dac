/*
 * Tracks a two-finger pinch and twist and reports the change since it began to its active targets.
 * Each report carries the scale ratio, position offset and angle offset. send keeps the last
 * gesture and the baseline, and a new two-finger touch resets the baseline. A lifted finger or a
 * cancel ends the pinch with the last stored gesture.
 */
using UnityEngine;

public class TwoFingersGestures : InputSpecialization
{
	public interface ITwoFingersGestures
	{
		void rotoScale(RotoScaleInfo info);
	}
	/// <summary>
	/// start and stop flag the first and last reports. A report with neither is an update.
	/// </summary>
	public struct RotoScaleInfo
	{
		public bool start, stop;
		public float startSize;
		public Vector2 startPosition;
		public float startRotation;
		public float deltaSize;
		public Vector2 deltaPosition;
		public float deltaRotation;
		public RotoScaleInfo(Gesture gesture, RotoScaleInfo? old, bool? b = null)
		{
			// Without a previous info, the current gesture becomes the baseline. Otherwise the
			// baseline is copied forward.
			if (old == null)
			{
				startSize = gesture.twoFingerDistance;
				startPosition = gesture.position;
				startRotation = gesture.twistAngle;
			}
			else
			{
				RotoScaleInfo o = (RotoScaleInfo)old;
				startSize = o.startSize;
				startPosition = o.startPosition;
				startRotation = o.startRotation;
			}
			// The size change is a ratio: a start distance of 100 and a current distance of 150
			// give 1.5.
			deltaSize = gesture.twoFingerDistance / startSize;
			deltaPosition = gesture.position - startPosition;
			deltaRotation = gesture.twistAngle - startRotation;
			// The three-state b means: true starts, false stops, and null continues.
			start = b == true;
			stop = b == false;
		}
	}
	protected Gesture oldGesture;
	protected RotoScaleInfo oldRotoScaleInfo = new RotoScaleInfo();
	protected ITwoFingersGestures[] gestures;
	protected bool current = false;
	/// <summary>
	/// Stores the gesture for a later forced end. Every report is built against the stored
	/// baseline.
	/// </summary>
	protected void send(Gesture gesture, bool? b = null)
	{
		oldGesture = gesture;
		// The pinch stays current on start and on updates, and ends only when b is false.
		current = b != false;
		// A start passes no old info, which makes this gesture the new baseline.
		oldRotoScaleInfo = new RotoScaleInfo(gesture, b == true ? (RotoScaleInfo?)null : oldRotoScaleInfo, b);
		foreach (ITwoFingersGestures r in getActives(gestures)) r.rotoScale(oldRotoScaleInfo);
	}
	protected void Awake()
	{
		gestures = getTargets<ITwoFingersGestures>();
	}
	/// <summary>
	/// A cancel ends the pinch the same way a lifted finger does.
	/// </summary>
	public override void OnCancel(Gesture gesture)
	{
		OnTouchUp(gesture);
	}
	/// <summary>
	/// Lifting a finger during a pinch ends it with the last stored gesture, so targets always get a
	/// stop.
	/// </summary>
	public override InputSpecialization.State OnTouchUp(Gesture gesture)
	{
		if (current)
			OnPinchEnd(oldGesture);
		return State.DontCapture;
	}
	/// <summary>
	/// Capturing the two-finger touch keeps the following pinch events here.
	/// </summary>
	public override InputSpecialization.State OnTouchStart2Fingers(Gesture gesture)
	{
		send(gesture, true);
		return State.Capture;
	}
	public override InputSpecialization.State OnPinch(Gesture gesture)
	{
		send(gesture);
		return State.Capture;
	}
	/// <summary>
	/// Sends the stop report and clears current, so a later finger lift sends no second stop.
	/// </summary>
	public override InputSpecialization.State OnPinchEnd(Gesture gesture)
	{
		send(gesture, false);
		return State.DontCapture;
	}
}
