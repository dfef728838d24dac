/*
 * Forwards an ActionSelected message to the linked PlayAnimation's act().
 */
using UnityEngine;

public class PlayAnimationAction : MonoBehaviour {

	public PlayAnimation playAnimation;

	protected void ActionSelected() {
		playAnimation.act();
	}
}
