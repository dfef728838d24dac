/*
 * Sequence step that replaces the bar's disabled-button list with a copy of the given array,
 * refreshes active states and clears the active button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceEnableButtonsInBar : SequenceAction {
	public BarDragInfo bar;
	public GameObject[] disabledButtons;

	public override IEnumerator act(SwapScene scene) {
		bar.disabledButtons = new List<GameObject>(disabledButtons);
		bar.setupActives (true);
		bar.activeButton = null;
		yield break;
	}
}
