/*
 * Drives a three-segment opening animation of the buggy object from a single-finger drag along a
 * path of four points taken from bone positions. init grabs the open1, open2 and open3 animation
 * states and registers a BuggyMultitouchEvent with the panel's multitouch bank, and DragAction and
 * ExitDragAction enable and disable that event. While the event is active it projects the drag
 * onto each segment in screen space, picks a segment and a fraction along it, and calls setState.
 * setState samples that animation at the fraction with the other states disabled. Segment and
 * fraction live on the event, so a later DragAction restores the last pose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Buggy : MonoBehaviour {
	public ShowObjects objects;
	public GameObject buggy;

	public BonePositionInformations pos1;
	public BonePositionInformations pos2;
	public BonePositionInformations pos3;

	AnimationState[] animStates;

	public Camera inputCamera;

	public DropArea dragCollider;

	bool initialized = false;
	/// <summary>
	/// Runs its body once; both public entry points call it first because mtevent and animStates
	/// stay null until it has run.
	/// </summary>
	void init() {
		if (!this.initialized) {
			var pannel = DraggableInputStateMachine.getPannel(this.transform);

			var bank = pannel.multiTouchBank;

			// Index j here matches segment j in listenEventActive, which runs from getPosition(j)
			// to getPosition(j + 1).
			this.animStates = new AnimationState[3];
			this.animStates[0] = this.buggy.GetComponent<Animation>()["open1"];
			this.animStates[1] = this.buggy.GetComponent<Animation>()["open2"];
			this.animStates[2] = this.buggy.GetComponent<Animation>()["open3"];

			this.mtevent = new BuggyMultitouchEvent(this);
			bank.register(this.mtevent);

			this.initialized = true;
		}
	}

	public class BuggyMultitouchEvent : MultitouchEvent {
		/// <summary>
		/// state is the segment index (0 to 2) and t the fraction along it (0 to 1); both persist
		/// between drags.
		/// </summary>
		public int state = 0;
		public float t = 0f;

		protected Buggy buggy;

		public BuggyMultitouchEvent(Buggy b) : base(true, 0f) {
			this.buggy = b;
		}

		protected int touchNumber;

		protected bool correctTouchNumber = false;

		protected Vector2 partialDrag;
		protected Vector2 startingPoint;
		/// <summary>
		/// correctTouchNumber becomes true only when the bank reports zero fingers, and any later
		/// call clears it if the event is disabled or already active, more than one finger is down,
		/// or no complete release was seen. A drag can therefore only be claimed when it starts
		/// from an empty screen.
		/// </summary>
		public override void listenEvent(int? i) {
			if (this.parent.touchCount == 0) {
				this.correctTouchNumber = true;
			}
			if (!this.isEnabled() || this.isActive) {
				this.correctTouchNumber = false;
			}
			if (this.parent.touchCount > 1) {
				this.correctTouchNumber = false;
			}
			if (!this.completeRelease) {
				this.correctTouchNumber = false;
			}

			if (this.parent.touchCount == 1 && this.correctTouchNumber) {
				if (this.parent.lastEvent == SelsaNiaMultitouch.eventType.End || this.parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) {
					return;
				}

				SelsaNiaMultitouch.InfoTouch t = new SelsaNiaMultitouch.InfoTouch();
				
				// With touchCount at 1 this loop normally leaves the single tracked finger in t
				// and touchNumber.
				foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> k in this.parent.touches) {
					t = k.Value;
					this.touchNumber = k.Key;
				}

				// The finger must have started inside dragCollider.
				if (this.buggy.dragCollider.drop(this.parent.touches[this.touchNumber].start) == null) {
					return;
				}

				// Needs more than 4 pixels of total movement; for example a drag of (3, 2) has a
				// squared length of 13, which is under 16, so it is ignored.
				if (t.totalDrag.sqrMagnitude < 4.0f * 4.0f) {
					return;
				}

				Vector3 p1 = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(this.state));
				Vector3 p2 = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(this.state + 1));

				// Starting from the screen point of the current pose makes the drag continue from
				// where the buggy is, not from where the finger touched.
				this.startingPoint = this.buggy.inputCamera.WorldToScreenPoint(Vector3.Lerp(p1, p2, this.t));

				// The movement spent crossing the threshold is stored, clamped to ±4 per axis, and
				// subtracted later so the pose does not jump by that amount.
				this.partialDrag = new Vector2(Mathf.Clamp(t.totalDrag.x, -4.0f, 4.0f), Mathf.Clamp(t.totalDrag.y, -4.0f, 4.0f));

				this.shouldBeActive = true;
			}
		}
			
		public override void listenEventActive(int? i) {
			//correzzione per il prima confermaValue
			if (!this.isConfirmed) {
				this.isConfirmed = true;
			}

			if (!this.isEnabled()) {
				this.cancel(false);
				return;
			}

			int touchCount = this.parent.touchCount;
			// On End or Cancel the bank has already decremented touchCount, so the lifting finger
			// is counted back in.
			if (this.parent.lastEvent == SelsaNiaMultitouch.eventType.End || this.parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) {
				touchCount += 1;
			}

			if (touchCount != 1) {
				this.cancel(false);
				return;
			}

			// A null index comes from the bank's time updates and is ignored here, as are other
			// fingers.
			if (i == null || i != this.touchNumber) {
				return;
			}

			Vector2 drag = this.parent.touches[this.touchNumber].totalDrag - this.partialDrag;

			// Segments are tried in order. Because dir points from p1s to p2s, endProjection is
			// not less than startProjection, so the second test skips any segment whose end the
			// finger has passed. Segment 2 is never skipped and catches everything beyond it.
			for (int j = 0; j <= 2; ++j) {
				Vector3 p1 = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(j));
				Vector3 p2 = this.buggy.buggy.transform.TransformPoint(this.buggy.getPosition(j + 1));

				Vector2 p1s = this.buggy.inputCamera.WorldToScreenPoint(p1);
				Vector2 p2s = this.buggy.inputCamera.WorldToScreenPoint(p2);
				
				Vector2 dir = (p2s - p1s).normalized;

				//proietto su un vettore per normalizzare
				float startProjection = Vector2.Dot(p1s, dir);
				float endProjection = Vector2.Dot(p2s, dir);

				float current = Vector2.Dot(this.startingPoint + drag, dir);

				if (current < endProjection && startProjection >= endProjection && j != 2) {
					continue;
				}
				if (current > endProjection && startProjection <= endProjection && j != 2) {
					continue;
				}

				//appartengo a questo intervallo quindi setto questo intervallo
				this.state = j;

				if (startProjection == endProjection) {
					this.t = 0.0f;
				} else {
					// Example: startProjection 100, endProjection 200, current 150 gives t 0.5;
					// current 90 on segment 0 clamps to 0.
					this.t = Mathf.Clamp(Mathf.InverseLerp(startProjection, endProjection, current), 0, 1);
				}

				break;
			}

			this.buggy.setState(this.state, this.t);

			// End finishes the gesture normally, while Cancel drops it.
			if (this.parent.lastEvent == SelsaNiaMultitouch.eventType.End) {
				this.isEnded = true;
			} else if (this.parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) {
				this.cancel(false);
			}
		}
	}

	BuggyMultitouchEvent mtevent;

	/// <summary>
	/// Shows only the buggy, reapplies the stored pose, then lets the event react to drags.
	/// </summary>
	public void DragAction(Icon.Action action) {
		init();

		this.objects.showOnly(this.buggy);
		this.setState(this.mtevent.state, this.mtevent.t);
		this.mtevent.enable(true);
	}

	public void ExitDragAction(DraggableIcon icon) {
		init();

		this.mtevent.disable();
	}
	
	/// <summary>
	/// Returns local points in buggy space, which callers convert with TransformPoint. Indices 2
	/// and 3 both read pos3, so getPosition(3) is pos3.positions[1].
	/// </summary>
	public Vector3 getPosition(int index) {
		switch (index) {
		case 0:
			return this.pos1.positions[0];
		case 1:
			return this.pos2.positions[0];
		default:
			return this.pos3.positions[index - 2];
		}
	}

	/// <summary>
	/// Setting speed to 0 and using ClampForever freezes the chosen state at normalizedTime t, and
	/// Sample applies it at once; for example setState(1, 0.25) shows open2 a quarter of the way
	/// through.
	/// </summary>
	public void setState(int state, float t) {
		foreach (AnimationState a in this.animStates) {
			if (a != this.animStates[state]) {
				a.enabled = false;
			}
		}

		AnimationState s = this.animStates[state];
		s.speed = 0.0f;
		s.wrapMode = WrapMode.ClampForever;
		s.weight = 1.0f;
		s.enabled = true;
		s.normalizedTime = t;

		this.buggy.GetComponent<Animation>().Sample();
	}
}
