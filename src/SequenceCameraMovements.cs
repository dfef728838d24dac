/*
 * Sequence step that blocks until startMovements is called, for example by SignalClickToSequence,
 * then waits one more frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceCameraMovements : SequenceAction {
	private bool started = false;

	public void startMovements() {
		started = true;
	}

	public override IEnumerator act(SwapScene scene) {
		while (!started)
			yield return null;
		yield return null;
	}
}
