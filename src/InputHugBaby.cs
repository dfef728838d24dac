using UnityEngine;

/// <summary>
/// Input of the hug, for the baby in arms. Rocking the device calms a crying baby once
/// canStopCrying is set (the character receives stopCrying, which HugAction plays); a tap ends
/// the hug through the back stack once canStop is set. It is the target of an AccelerationInput
/// and a TouchGesture on its object.
/// </summary>
public class InputHugBaby : MonoBehaviour, AccelerationInput.IAccelerationInput, TouchGesture.ITouchGesture {
	public bool canStop = true;
	public bool canStopCrying = true;
	// change of the device direction between two readings that counts as rocking
	public float rockingThreshold = 0.2f;
	// rocking summed while crying that calms the baby
	public float rockingToCalm = 3f;

	protected CharacterBase characterBase;
	protected Vector3 lastDirection;
	protected float rocking;

	protected void OnEnable() {
		// The baby is spawned at run time, so it is found through the GUI of the scene.
		if (characterBase == null)
			characterBase = GetComponentInParent<GUIInfo>().baby;
		lastDirection = Vector3.zero;
		rocking = 0;
	}

	void AccelerationInput.IAccelerationInput.acceleration(Vector3 direction) {
		Vector3 last = lastDirection;
		lastDirection = direction;
		if (!canStopCrying || !characterBase.state.crying) {
			rocking = 0;
			return;
		}
		// The first reading has nothing to compare with.
		if (last == Vector3.zero)
			return;
		float change = (direction - last).magnitude;
		if (change < rockingThreshold)
			return;
		rocking += change;
		if (rocking < rockingToCalm)
			return;
		rocking = 0;
		characterBase.SendMessage("stopCrying", SendMessageOptions.DontRequireReceiver);
	}

	void TouchGesture.ITouchGesture.act() {
		if (canStop)
			BackStack.getBackStack().goBack();
	}
}
