/*
 * Sequence step that sets a button's clickable and draggable flags, calls setupActions only after
 * both are set, and optionally unselects the button.
 */
using UnityEngine;
using System.Collections;

public class SequenceChangeButtonCharacteristics : SequenceAction {
	public bool clickable;
	public bool draggable;
	public bool unselect;
	public ButtonInput button;

	public override IEnumerator act(SwapScene scene) {
		button.clickable = clickable;
		button.draggable = draggable;
		button.setupActions ();
		if (unselect)
			button.unselect ();
		yield break;
	}
}
