/*
 * On a scene's fade-out, disables every listed component, then yields null so the scene runner
 * continues in the same frame.
 */
using UnityEngine;
using System.Collections;

public class DisableComponentsInFade : SwapSceneAction {
	public MonoBehaviour[] components;
	
	protected override IEnumerator fadeOut() {
		foreach (MonoBehaviour component in components) {
			component.enabled = false;
		}
		yield return null;
	}
}
