/*
 * Sequence step that retracts an object viewer immediately.
 */
using UnityEngine;
using System.Collections;

public class SequenceRetractObjectViewer : SequenceAction {
	public ObjectViewer objectViewer;

	public override IEnumerator act(SwapScene scene) {
		objectViewer.retract ();
		yield break;
	}
}
