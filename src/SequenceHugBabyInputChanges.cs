/*
 * Sequence step that can only switch hug input features on; each set flag enables the input,
 * stopping or crying-stopping, and clear flags change nothing.
 */
using UnityEngine;
using System.Collections;

public class SequenceHugBabyInputChanges : SequenceAction {
	public InputHugBaby input;
	public bool enable;
	public bool enableStop;
	public bool enableStopCrying;

	public override IEnumerator act(SwapScene scene) {
		if (enable)
			input.enabled = true;
		if (enableStop)
			input.canStop = true;
		if (enableStopCrying)
			input.canStopCrying = true;
		yield return null;
	}
}
