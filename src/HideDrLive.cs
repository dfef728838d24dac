using UnityEngine;
using System.Collections;

/// <summary>
/// Shows and hides Dr Live's text box by playing showAnimation forward or backward; completed is
/// false while either runs. A show or hide that cuts into the other goes on from the pose reached.
/// </summary>
[RequireComponent(typeof(Animation))]
public class HideDrLive : MonoBehaviour {
	public string showAnimation = "showDrLive";

	protected Animation anim;
	protected bool shown = false;

	protected bool _completed = true;
	public bool completed {
		get {
			return _completed;
		}
		protected set {
			_completed = value;
		}
	}

	protected void Awake() {
		anim = GetComponent<Animation>();
	}

	public void enable() {
		if (shown) {
			return;
		}
		shown = true;
		StopAllCoroutines();
		StartCoroutine(play(true));
	}

	/// <summary>
	/// fast puts the box away at once, without the animation.
	/// </summary>
	public void disable(bool fast) {
		if (!shown) {
			return;
		}
		shown = false;
		StopAllCoroutines();
		if (!fast) {
			StartCoroutine(play(false));
			return;
		}
		AnimationState state = anim[showAnimation];
		state.normalizedTime = 0;
		anim.Sample();
		anim.Stop(showAnimation);
		completed = true;
	}

	protected IEnumerator play(bool show) {
		completed = false;
		AnimationState state = anim[showAnimation];
		// A state still enabled was left by an earlier show or hide, clamped at its end or cut short.
		float from = state.enabled ? Mathf.Clamp(state.normalizedTime, 0, 1) : (show ? 0 : 1);
		state.wrapMode = WrapMode.ClampForever;
		anim.Play(showAnimation);
		state.normalizedTime = from;
		state.speed = show ? 1 : -1;
		anim.Sample();
		while (show ? state.normalizedTime < 1 : state.normalizedTime > 0) {
			yield return null;
		}
		completed = true;
	}
}
