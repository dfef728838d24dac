/*
 * Forwards a click to SequenceCameraMovements, releasing its wait.
 */
using UnityEngine;

public class SignalClickToSequence : MonoBehaviour {
	public SequenceCameraMovements action;

	public void clickAction() {
		action.startMovements ();
	}
}
