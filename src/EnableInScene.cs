/*
 * On fade-in, activates each direct child, then, once the scene runner resumes it, broadcasts
 * sceneCompletelyLoaded to this object and its descendants.
 */
using UnityEngine;
using System.Collections;

public class EnableInScene : SwapSceneAction {
	
	protected override IEnumerator fadeIn() {
		foreach (Transform child in transform) {
			child.gameObject.SetActive(true);
		}
		yield return null;
		
		BroadcastMessage("sceneCompletelyLoaded", SendMessageOptions.DontRequireReceiver);
	}
}
