/*
 * Sequence step that enables the first CharacterBase found under child.
 */
using UnityEngine;
using System.Collections;

public class SequenceStartChildBase : SequenceAction {
	public Transform child;
	
	public override IEnumerator act(SwapScene scene) {
		child.GetComponentInChildren<CharacterBase> ().enabled = true;
		yield break;
	}
}
