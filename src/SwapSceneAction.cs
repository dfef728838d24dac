/*
 * Base for steps that SwapScene.fadeRoutine runs during a scene's fade, grouped by level with
 * lower levels first. Subclasses override fadeIn or fadeOut; yielding null continues in the same
 * frame, and any other value waits one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SwapScene))]
public abstract class SwapSceneAction : MonoBehaviour {
	public float level = 0;
	public float priority = 0;

	protected SwapScene _swapScene = null;
	public SwapScene swapScene {
		get {
			if (_swapScene == null) {
				_swapScene = GetComponent<SwapScene>();
			}
			return _swapScene;
		}
	}
	/// <summary>
	/// Re-yields each value unchanged, so the scheduler sees the subclass's own null and non-null
	/// yields.
	/// </summary>
	public virtual IEnumerator fade(bool isFadeIn) {
		IEnumerator iterator;
		if (isFadeIn) {
			iterator = fadeIn();
		} else {
			iterator = fadeOut();
		}
		while (iterator.MoveNext()) {
			yield return iterator.Current;
		}
	}

	protected virtual IEnumerator fadeIn() {
		yield return null;
	}

	protected virtual IEnumerator fadeOut() {
		yield return null;
	}
}
