/*
 * Sequence step that asks the scene manager to load sceneName; it does nothing when the swap scene
 * has no manager.
 */
using UnityEngine;
using System.Collections;

public class SequenceChangeScene : SequenceAction {
	public SwapSceneAction swapSceneAction;
	public string sceneName;

	public override IEnumerator act(SwapScene scene) {
		if (swapSceneAction.swapScene.manager != null)
			swapSceneAction.swapScene.manager.loadScene (sceneName);
		yield break;
	}
}
