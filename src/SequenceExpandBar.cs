/*
 * Sequence step that expands a bar, or contracts it when contract is set, optionally together with
 * a second bar. It can wait for the result or drive a hand animation. barExpansion watches for the
 * target state and then either sets ended or starts the hand.
 */
using UnityEngine;
using System.Collections;

public class SequenceExpandBar : SequenceAction {
	public bool contract;
	public BarDragInfo bar;
	public BarDragInfo additionalBar;
	public HandMovements hand;
	[HideInInspector]
	public bool ended;
	public bool waitEnd;
	public bool skipFirstExpansion;
	public bool waitPreviousBar;

	public override IEnumerator act(SwapScene scene) {
		ended = false;
		if (waitPreviousBar) {
			// Waits for the starting state: expansion 0 before expanding, 1 before contracting.
			while (bar.expansion != (contract ? 1 : 0))
				yield return null;
		}
		if (hand != null || waitEnd)
			bar.receiver = this;
		if (!skipFirstExpansion) {
			bar.animate(contract);
			if (additionalBar != null)
				additionalBar.animate (contract);
		} else {
			// skipFirstExpansion leaves the bars alone and starts the hand at once, so hand must
			// be set in that case.
			hand.startAnimation ();
		}
		while (waitEnd && !ended) {
			yield return null;
		}
		if (waitEnd && hand != null) {
			hand.stopAnimation ();
		} else {
			yield return null;
		}
	}

	protected void barExpansion(bool expanded) {
		if (bar == null)
			return;
		if (bar.receiver == null)
			return;
		if (bar.receiver.GetInstanceID () != GetInstanceID ())
			return;
		// Only the target state counts; for an expand step (contract false), only expanded true
		// gets past this check.
		if (expanded == contract)
			return;
		bar.receiver = null;
		if (hand == null)
			ended = true;
		else {
			hand.startAnimation ();
		}
	}
}
