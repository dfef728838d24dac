using UnityEngine;

/// <summary>
/// The "please wait" indicator kept under the scene manager: its children are shown while a scene
/// swap or an operation (shop, sync) is waiting, and hidden when neither is.
/// </summary>
public class Wait : MonoBehaviour {
	protected bool sceneWait = false;
	protected bool operationWait = false;

	/// <summary>
	/// scene is true around scene swaps and false for operations; the two are kept apart, so the
	/// end of one does not hide the indicator while the other still waits.
	/// </summary>
	public void startWait(bool scene) {
		if (scene) {
			sceneWait = true;
		} else {
			operationWait = true;
		}
		show();
	}

	/// <summary>
	/// Stopping a wait that was never started is allowed, as when a sync ends that no option began.
	/// </summary>
	public void stopWait(bool scene) {
		if (scene) {
			sceneWait = false;
		} else {
			operationWait = false;
		}
		show();
	}

	protected void show() {
		bool waiting = sceneWait || operationWait;
		foreach (Transform child in transform) {
			child.gameObject.SetActive(waiting);
		}
	}
}
