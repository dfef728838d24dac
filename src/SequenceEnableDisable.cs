/*
 * Sequence step that sets one behaviour's enabled flag and completes in the same frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceEnableDisable : SequenceAction {
	public MonoBehaviour behaviour;
	public bool enable;

	public override IEnumerator act(SwapScene scene) {
		behaviour.enabled = enable;
		yield break;
	}
}
