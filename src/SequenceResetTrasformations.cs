/*
 * Sequence step that first disables the listed behaviours. Over duration seconds it then eases the
 * target's local position, rotation and scale toward zero, identity and one, and an optional
 * camera's field of view toward targetFov.
 */
using UnityEngine;
using System.Collections;

public class SequenceResetTrasformations : SequenceAction {
	public Transform resetted;
	public bool resetPosition;
	public bool resetRotation = true;
	public bool resetScale;
	public Camera resetCamera;
	public MonoBehaviour[] disableBehaviours;
	public float duration = 0.2f;
	public float targetFov = 60f;

	public override IEnumerator act(SwapScene scene) {
		foreach (MonoBehaviour behaviour in disableBehaviours)
			behaviour.enabled = false;
		Vector3 startingPosition = resetted.localPosition;
		Vector3 startingScale = resetted.localScale;
		Quaternion startingRotation = resetted.localRotation;
		// Without a camera, the start value is simply targetFov and is never used.
		float startingFov = targetFov;
		if (resetCamera != null)
			startingFov = resetCamera.fieldOfView;
		float startingTime = Time.time;
		while (true) {
			// t passes 1 on a late frame, and Lerp and Slerp clamp it; for example, 0.25 s into a
			// 0.2 s reset gives 1.25, applied as 1.
			float t = (Time.time - startingTime) / duration;
			if (resetPosition)
				resetted.localPosition = Vector3.Lerp (startingPosition, Vector3.zero, t);
			if (resetScale)
				resetted.localScale = Vector3.Lerp (startingScale, Vector3.one, t);
			if (resetRotation)
				resetted.localRotation = Quaternion.Slerp (startingRotation, Quaternion.identity, t);
			if (resetCamera != null)
				resetCamera.fieldOfView = Mathf.Lerp (startingFov, targetFov, t);
			yield return null;
			// The check comes after the yield, so the pose for t of at least 1 is written before
			// the loop ends.
			if (t >= 1)
				break;
		}
	}
}
