/*
 * Sequence step that blocks until terminated is set; nothing here resets it.
 */
using UnityEngine;
using System.Collections;

public class SequenceWait : SequenceAction {
	[HideInInspector]
	public bool terminated = false;
	
	public override IEnumerator act(SwapScene scene) {
		while (!terminated)
			yield return null;
	}
}
