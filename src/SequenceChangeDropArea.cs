/*
 * Sequence step that points the bar's drop area at newArea, finishing at once.
 */
using UnityEngine;
using System.Collections;

public class SequenceChangeDropArea : SequenceAction {
	public DropArea newArea;
	public BarDragInfo bar;

	public override IEnumerator act (SwapScene scene) {
		bar.dropArea = newArea;
		yield break;
	}
}
