/*
 * Sequence step that calls change on the GUI info, completing immediately.
 */
using UnityEngine;
using System.Collections;

public class SequenceRescanInput : SequenceAction {
	public GUIInfo guiInfo;

	public override IEnumerator act(SwapScene scene) {
		guiInfo.change ();
		yield break;
	}
}
