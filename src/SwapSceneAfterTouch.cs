/*
 * On fade-in, waits for any held touch to lift, then for dummy to become active if one is set,
 * then for a new touch, and then loads sceneName through the manager.
 */
using UnityEngine;
using System.Collections;

public class SwapSceneAfterTouch : SwapSceneAction {
	
	public string sceneName;
	public GameObject dummy = null;

	protected override IEnumerator fadeIn() {
		do {
			yield return 1;
		} while (swapScene.inputStack.touchCount != 0);
		if (dummy != null) {
			while (!dummy.activeSelf) {
				yield return 1;
			}
		}
		do {
			yield return 1;
		} while (swapScene.inputStack.touchCount == 0);
		swapWithMessage();
	}

	protected bool swapping = false;
	/// <summary>
	/// Can also be reached by message, for example from SwapAfterVideo; the swapping flag lets only
	/// the first call load.
	/// </summary>
	public void swapWithMessage() {
		if (swapping) {
			return;
		}
		swapping = true;
		if (swapScene.manager != null) {
			swapScene.manager.loadScene(sceneName);
		}
	}
}
