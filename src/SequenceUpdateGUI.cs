/*
 * Sequence step that refreshes the GUI setup immediately.
 */
using UnityEngine;
using System.Collections;

public class SequenceUpdateGUI : SequenceAction {
	public SetupGUI gui;

	public override IEnumerator act(SwapScene scene) {
		gui.update ();
		yield break;
	}

}
