/*
 * Sequence step that blocks until objectRectractShow is called; terminated is never reset, so
 * later runs finish at once.
 */
using UnityEngine;
using System.Collections;

public class SequenceWaitExpansion : SequenceAction {
	protected bool terminated;
	
	public void objectRectractShow(ObjectViewer viewer) {
		terminated = true;
	}
	
	public override IEnumerator act(SwapScene scene) {
		while (!terminated)
			yield return null;
	}
}
