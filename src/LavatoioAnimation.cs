using UnityEngine;

/// <summary>
/// The washtub: a DragAnimation whose expansion runs through the clips in steps one after the
/// other. Reaching a side also sends objectExpansion(bool) to this object, which starts the wash.
/// </summary>
public class LavatoioAnimation : DragAnimation {
	public string[] steps;

	/// <summary>
	/// Poses the tub at time (0 to 1) of the clip steps[step], without notifying.
	/// </summary>
	public void setupPosition(int step, float time) {
		StopAllCoroutines();
		dragging = false;
		setPosition((step + time) / steps.Length);
		_expanded = position >= 1;
	}

	protected override void sample(float p) {
		// p spreads over the steps: with 3 steps, 0.5 is the middle of the second clip.
		float s = p * steps.Length;
		int current = Mathf.Min((int)s, steps.Length - 1);
		for(int i = 0; i < steps.Length; i++) {
			anim[steps[i]].enabled = i == current;
		}
		AnimationState state = anim[steps[current]];
		state.weight = 1;
		state.speed = 0;
		state.wrapMode = WrapMode.ClampForever;
		state.normalizedTime = s - current;
		anim.Sample();
	}

	protected override void changed(bool expand) {
		base.changed(expand);
		SendMessage("objectExpansion", expand, SendMessageOptions.DontRequireReceiver);
	}
}
