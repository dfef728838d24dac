/*
 * On a scene's fade-in, enables every listed component, then yields null so the scene runner
 * continues in the same frame.
 */
using UnityEngine;
using System.Collections;

public class EnableComponentsInFade : SwapSceneAction {
	public MonoBehaviour[] components;
	
	protected override IEnumerator fadeIn() {
		foreach (MonoBehaviour component in components) {
			component.enabled = true;
		}
		yield return null;
	}
}
