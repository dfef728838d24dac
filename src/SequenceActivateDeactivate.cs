/*
 * Sequence step that sets gameObj active or inactive according to activate, finishing in the same
 * frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceActivateDeactivate : SequenceAction {
	public GameObject gameObj;
	public bool activate;

	public override IEnumerator act(SwapScene scene) {
		gameObj.SetActive (activate);
		yield break;
	}
}
