/*
 * Sequence step that retracts the drag animation and completes in the same frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceRetractDragAnimation : SequenceAction {
	public DragAnimation dragAnimation;

	public override IEnumerator act (SwapScene scene)
	{
		dragAnimation.retract (false, -1f);
		yield break;
	}
}
