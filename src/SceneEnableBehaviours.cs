/*
 * On a scene's fade-in, enables every listed behaviour and yields null so the scene runner
 * continues at once.
 */
using UnityEngine;
using System.Collections;

public class SceneEnableBehaviours : SwapSceneAction {
	public MonoBehaviour[] behaviours;
	
	protected override IEnumerator fadeIn() {
		foreach (MonoBehaviour behaviour in behaviours) {
			behaviour.enabled = true;
		}
		yield return null;
	}
}
