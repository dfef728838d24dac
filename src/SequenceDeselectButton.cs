/*
 * Sequence step that unselects one button, disables input on every other bar button and records
 * those as disabled. It then clears the bar's active button and enables the listed inputs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceDeselectButton : SequenceAction {
	public BarDragInfo bar;
	public ButtonInput button;
	public InputObject[] inputs;

	public override IEnumerator act (SwapScene scene) {
		button.unselect ();
		// The list is replaced, so entries disabled by earlier steps are dropped from it.
		bar.disabledButtons = new List<GameObject>();
		foreach (MyButton b in bar.buttons) {
			if (b.gameObject == button.gameObject)
				continue;
			bar.disabledButtons.Add (b.gameObject);
			foreach (InputObject i in b.GetComponents<InputObject>())
				i.enabled = false;
		}
		bar.setActiveButton (null);
		foreach (InputObject i in inputs)
			i.enabled = true;
		yield break;
	}
}
