/*
 * Sequence step that copies its autoLight value onto the target GenerateChildren, finishing at
 * once.
 */
using UnityEngine;
using System.Collections;

public class SequenceChangeAutoLight : SequenceAction {
	public GenerateChildren child;
	public bool autoLight;

	public override IEnumerator act(SwapScene scene) {
		child.autolight = autoLight;
		yield break;
	}
}
