using UnityEngine;
using System.Collections;

/// <summary>
/// The default clip of the Animation, scrubbed by dragging between retracted (normalized time
/// minimumOpen) and expanded (the end of the clip). On release it runs to the nearer side. This
/// object is sent draggedExpansion(bool) when a drag is released and changeExpansion(bool) when a
/// side is reached. While disabled it takes no drags, but expand and retract still work.
/// </summary>
[RequireComponent(typeof(Animation))]
public class DragAnimation : MonoBehaviour, DragGesture.IDragGesture {
	/// <summary>
	/// Screen direction of a drag that expands.
	/// </summary>
	public Vector2 direction = Vector2.up;
	/// <summary>
	/// Expansion gained by dragging the height of the screen along direction.
	/// </summary>
	public float dragPower = 1.2f;
	/// <summary>
	/// Seconds for a run from one side to the other.
	/// </summary>
	public float runTime = 0.5f;
	/// <summary>
	/// The retracted side; lower positions cannot be reached.
	/// </summary>
	public float minimumOpen = 0;

	protected Animation anim;
	protected float position;
	protected float dragStart;
	protected bool dragging;
	protected bool _expanded;

	public bool expanded {
		get { return _expanded; }
	}

	protected void Awake() {
		anim = GetComponent<Animation>();
		setPosition(minimumOpen);
	}

	/// <summary>
	/// Poses the animation at p, 0 to 1.
	/// </summary>
	protected virtual void sample(float p) {
		AnimationState state = anim[anim.clip.name];
		state.enabled = true;
		state.weight = 1;
		state.speed = 0;
		state.wrapMode = WrapMode.ClampForever;
		state.normalizedTime = p;
		anim.Sample();
	}

	protected void setPosition(float p) {
		position = p;
		sample(p);
	}

	/// <summary>
	/// Called when a side is reached.
	/// </summary>
	protected virtual void changed(bool expand) {
		_expanded = expand;
		SendMessage("changeExpansion", expand, SendMessageOptions.DontRequireReceiver);
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		// A ping carries no position.
		if(info.ping)
			return;
		if(info.start) {
			StopAllCoroutines();
			dragging = true;
			dragStart = position;
		}
		if(!dragging)
			return;
		setPosition(Mathf.Clamp(dragStart + Vector2.Dot(info.delta, direction.normalized) / Screen.height * dragPower, minimumOpen, 1));
		if(info.stop) {
			dragging = false;
			bool expand = position - minimumOpen >= (1 - minimumOpen) * 0.5f;
			SendMessage("draggedExpansion", expand, SendMessageOptions.DontRequireReceiver);
			this.expand(expand, false, -1);
		}
	}

	/// <summary>
	/// Goes to a side: at once when fast, else over exactTime seconds, or when exactTime is
	/// negative at the speed of runTime per full run.
	/// </summary>
	public void expand(bool expand, bool fast, float exactTime) {
		StopAllCoroutines();
		dragging = false;
		float target = expand ? 1 : minimumOpen;
		if(fast) {
			setPosition(target);
			changed(expand);
			return;
		}
		float duration = exactTime >= 0 ? exactTime : Mathf.Abs(target - position) * runTime;
		StartCoroutine(run(expand, target, duration));
	}

	public void expandFast(bool expand, bool fast) {
		this.expand(expand, fast, -1);
	}

	public void retract(bool fast, float exactTime) {
		expand(false, fast, exactTime);
	}

	protected IEnumerator run(bool expand, float target, float duration) {
		float from = position;
		float startTime = Time.time;
		while(Time.time - startTime < duration) {
			setPosition(Mathf.Lerp(from, target, (Time.time - startTime) / duration));
			yield return null;
		}
		setPosition(target);
		changed(expand);
	}
}
