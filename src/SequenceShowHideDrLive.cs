/*
 * Sequence step that calls enable or disable on the HideDrLive component, depending on activate.
 */
using UnityEngine;
using System.Collections;

public class SequenceShowHideDrLive : SequenceAction {
	public HideDrLive drLive;
	public bool activate;

	public override IEnumerator act(SwapScene scene) {
		if (activate)
			drLive.enable ();
		else
			drLive.disable (false);
		yield break;
	}
}
