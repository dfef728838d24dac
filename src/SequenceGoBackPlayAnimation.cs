/*
 * Sequence step that sends the scene back stack back to playAnimation and, when wait is set,
 * blocks until that animation stops backing.
 */
using UnityEngine;
using System.Collections;

public class SequenceGoBackPlayAnimation : SequenceAction {
	public PlayAnimation playAnimation;
	public bool wait;

	public override IEnumerator act(SwapScene scene) {
		SwapScene.GetScene (null).backStack.goBack (playAnimation);
		while (playAnimation.backing && wait)
			yield return null;
	}
}
