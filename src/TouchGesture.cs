/*
 * Turns a single tap into act calls on its active targets. A tap outside the optional area is
 * passed on uncaptured.
 */
using UnityEngine;

public class TouchGesture : InputSpecialization
{
	public interface ITouchGesture
	{
		void act();
	}
	public DropArea area;
	public bool autoScanArea;
	protected ITouchGesture[] gestures;
	public override float basePriority { get { return 0.2f; } }
	public override State OnSimpleTap(Gesture gesture)
	{
		// With autoScanArea set, the first tap adopts a DropArea on this GameObject when none is
		// assigned.
		if (area == null && autoScanArea) area = GetComponent<DropArea>();
		// A tap outside the area passes the event on without triggering targets.
		if (area != null && area.drop(gesture.position) == null) return State.DontCapture;
		foreach (ITouchGesture t in getActives(gestures)) t.act();
		return State.Capture;
	}
	protected void Awake()
	{
		gestures = getTargets<ITouchGesture>();
	}
}
