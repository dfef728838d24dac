using UnityEngine;
using System.Collections;

/// <summary>
/// Tap recogniser on a touch bank. A finger that comes down on a clickable point is followed
/// until it lifts; a new tap within deltaTime of the last release counts as one more tap of the
/// same series, and when deltaTime passes with no new tap the series is finished.
/// </summary>
public class SelsaNiaClickable {
	protected SelsaNiaBasicTouches input;
	protected float deltaTime;
	protected bool enabled;

	protected int? fingerId;
	protected int times;
	protected float releaseTime;
	protected Coroutine finishing;

	public SelsaNiaClickable(SelsaNiaBasicTouches basicTouches, float deltaTime, bool enable) {
		input = basicTouches;
		this.deltaTime = deltaTime;
		enabled = false;
		times = 0;
		this.enable(enable);
	}

	public bool isEnabled() {
		return enabled;
	}

	/// <summary>
	/// Disabling drops the followed finger and the running series without reporting them.
	/// </summary>
	public void enable(bool e) {
		if (e && !enabled) {
			input.BeginTouchDelegate += begin;
			input.EndTouchDelegate += end;
			input.CancelTouchDelegate += cancel;
		} else if (!e && enabled) {
			input.BeginTouchDelegate -= begin;
			input.EndTouchDelegate -= end;
			input.CancelTouchDelegate -= cancel;
			stopFinishing();
			fingerId = null;
			times = 0;
		}
		enabled = e;
	}

	protected virtual bool clickablePoint(Vector2 position) {
		return true;
	}

	protected virtual void touched(Vector2 position, int times) {
	}

	protected virtual void endTouch(Vector2 position) {
	}

	protected virtual void cancelTouch() {
	}

	protected virtual void finishTouch(int times) {
	}

	protected virtual void releaseTouch() {
	}

	/// <summary>
	/// Only one finger at a time is followed; the others are ignored.
	/// </summary>
	protected void begin(Touch touch) {
		if (fingerId != null)
			return;
		if (!clickablePoint(touch.position))
			return;
		stopFinishing();
		fingerId = touch.fingerId;
		if (Time.time - releaseTime > deltaTime)
			times = 0;
		times++;
		touched(touch.position, times);
	}

	protected void end(Touch touch) {
		if (fingerId != touch.fingerId)
			return;
		fingerId = null;
		endTouch(touch.position);
		releaseTouch();
		releaseTime = Time.time;
		finishing = input.StartCoroutine(waitFinish());
	}

	protected void cancel(Touch touch) {
		if (fingerId != touch.fingerId)
			return;
		fingerId = null;
		times = 0;
		cancelTouch();
		releaseTouch();
	}

	protected IEnumerator waitFinish() {
		yield return new WaitForSeconds(deltaTime);
		finishing = null;
		int t = times;
		times = 0;
		finishTouch(t);
	}

	protected void stopFinishing() {
		if (finishing != null)
			input.StopCoroutine(finishing);
		finishing = null;
	}
}
