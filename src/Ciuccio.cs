/*
 * Pacifier game. init clears the other pacifiers, claims the baby's slot whose Reference matches,
 * routes positioning to it, and schedules delete to empty the slot after a random time.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class Ciuccio : Game
{
	public float minTime = 60;
	public float maxTime = 180;

	public Ciuccio[] others;

	public Transform baby;

	public int reference;

	protected SlotPositioning slot;
	
	public ObjectViewer viewer;
	
	protected System.Random rand = new System.Random();

	/// <summary>
	/// Cancels a pending timed delete and empties the slot only if it holds an object.
	/// </summary>
	public void delete()
	{
		CancelInvoke();
		if (slot == null) {
			return;
		}
		if (!slot.withObject) {
			return;
		}
		slot.removeObject();
	}

	public override void init(SlotPositioningGames slotPositioning)
	{
		foreach (var c in others) {
			c.delete();
		}

		// The slot lookup runs once; later calls reuse the cached slot.
		if (slot == null) {
			foreach (var r in baby.GetComponentsInChildren<Reference>()) {
				if (r.reference == reference) {
					slot = r.GetComponent<SlotPositioning>();
					break;
				}
			}
		}
		slot.viewer = viewer;
		slot.withObject = true;
		slotPositioning.slotPositioningRoute = slot;

		// Uniform between minTime and maxTime: with the defaults, NextDouble 0.5 gives 120 s.
		float randomTime = (float)rand.NextDouble() * (maxTime - minTime) + minTime;

		// Cancelling first restarts the timer when init runs again.
		CancelInvoke();
		Invoke("delete", randomTime);
	}
}
