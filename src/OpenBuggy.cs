using UnityEngine;
using System.Collections;

/// <summary>
/// Opens the buggy by 3D touch. The parts carrying a BuggyTouch are dragged along the screen path
/// the opening clip moves them on; when released the buggy settles fully open or fully closed.
/// </summary>
[RequireComponent(typeof(SelsaNiaBasicTouches), typeof(SelsaNiaBasicEvents))]
public class OpenBuggy : MonoBehaviour {
	public Animation buggy;
	public AnimationClip openClip;
	public Camera inputCamera;
	/// <summary>
	/// Normalized clip time per second while settling, so 1 closes or opens fully in a second.
	/// </summary>
	public float settleSpeed = 1f;

	public OpenBuggyAutomata automata;

	protected const float probeStep = 0.01f;

	protected SelsaNiaTouch3D touch3D;
	protected float t = 0f;

	public class OpenBuggyAutomata : Automata {
		public OpenBuggy parent;
		public Held held;
		public Free free;

		protected Transform part;

		public OpenBuggyAutomata(ArrayList banks, OpenBuggy p) : base(banks) {
			this.parent = p;
		}

		public override void OnCreate() {
			this.held = new Held(this);
			this.free = new Free(this);
			addState(this.held);
			addState(this.free);
			initialState = this.free;
		}

		/// <summary>
		/// A touch on a part grabs the buggy, also while it is still settling.
		/// </summary>
		public void touched(SelsaNiaTouch3D.Touch3DType touch, Transform part) {
			this.part = part;
			setState(this.held);
		}

		/// <summary>
		/// With release the move is the last of the drag and the buggy settles afterwards.
		/// </summary>
		public void drag(Vector2 delta, bool release) {
			if (currentState != this.held) {
				return;
			}
			this.parent.move(this.part, delta);
			if (release) {
				stopDrag();
			}
		}

		public void stopDrag() {
			if (currentState == this.held) {
				setState(this.free);
			}
		}

		public class Held : AutomataState {
			public Held(OpenBuggyAutomata automata) : base(automata) {
			}
		}

		/// <summary>
		/// Each frame moves the clip toward the nearer end, then stays there.
		/// </summary>
		public class Free : AutomataState {
			OpenBuggyAutomata am;

			public Free(OpenBuggyAutomata automata) : base(automata) {
				this.am = automata;
			}

			protected override void OnEnter() {
				this.am.parent.GetComponent<SelsaNiaBasicEvents>().updateDelegate += update;
			}

			protected override void OnExit() {
				this.am.parent.GetComponent<SelsaNiaBasicEvents>().updateDelegate -= update;
			}

			protected void update() {
				OpenBuggy b = this.am.parent;
				float target = b.t >= 0.5f ? 1f : 0f;
				if (b.t != target) {
					b.t = Mathf.MoveTowards(b.t, target, b.settleSpeed * Time.deltaTime);
					b.pose(b.t);
				}
			}
		}
	}

	protected void Start() {
		this.touch3D = new SelsaNiaTouch3D(GetComponent<SelsaNiaBasicTouches>(), this.inputCamera);
		this.automata = new OpenBuggyAutomata(new ArrayList(), this);
		this.automata.Create();
		this.automata.Play();
		pose(this.t);
	}

	/// <summary>
	/// Freezes the opening clip at normalized time (0 closed, 1 open) and samples it at once.
	/// </summary>
	protected void pose(float time) {
		AnimationState s = this.buggy[this.openClip.name];
		s.speed = 0.0f;
		s.wrapMode = WrapMode.ClampForever;
		s.weight = 1.0f;
		s.enabled = true;
		s.normalizedTime = time;
		this.buggy.Sample();
	}

	/// <summary>
	/// The part's screen motion per unit of clip time is measured with a small probe step; the
	/// drag is projected on it, so a drag along the part's path moves the clip by the matching
	/// time. A part that does not move on screen cannot drive the opening.
	/// </summary>
	protected void move(Transform part, Vector2 delta) {
		float probe = this.t + probeStep <= 1f ? probeStep : -probeStep;
		Vector2 p1 = this.inputCamera.WorldToScreenPoint(part.position);
		pose(this.t + probe);
		Vector2 p2 = this.inputCamera.WorldToScreenPoint(part.position);
		Vector2 path = (p2 - p1) / probe;
		if (path.sqrMagnitude > 0f) {
			this.t = Mathf.Clamp01(this.t + Vector2.Dot(delta, path) / path.sqrMagnitude);
		}
		pose(this.t);
	}
}
