/*
 * Tracks touches by finger id and decides which registered MultitouchEvent owns the current
 * gesture. Touch callbacks update the per-finger InfoTouch, set lastEvent and call updateEvent,
 * while a per-frame timeUpdate refreshes times and calls updateEvent with null. With no active
 * event, updateEvent lets every event inspect the touches through listenEvent and selectElement
 * picks the highest-priority candidate. With an active event it feeds that event listenEventActive
 * and may replace or release it. Touch callbacks are attached by update only once no fingers are
 * on screen, so tracking begins from an empty screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SelsaNiaMultitouch {
	public SelsaNiaBasicTouches input;
	public SelsaNiaBasicEvents events;

	public delegate void EventDelegateType(int? n);
	public delegate void StartedDelegateType();
	public StartedDelegateType StartedDelegate;
	public EventDelegateType EventDelegateBackground;
	public EventDelegateType EventDelegatePartialBackground;

	protected bool enabled;

	public Dictionary<int, InfoTouch> touches;
	public int touchCount;
	public bool completeRelease;

	protected List<MultitouchEvent> inputEvents;

	/// <summary>
	/// Positions are screen coordinates. This is a struct, so callers copy it out of touches,
	/// change it and write it back, as touchBegin does.
	/// </summary>
	public struct InfoTouch {
		public Vector2 start;
		public Vector2 drag;
		public Vector2 totalDrag;
		public Vector2 pos;

		public float startTime;
		public float time;
		public float deltaTime;
		public float totalDeltaTime;

		public Touch touch;

		/// <summary>
		/// drag is the movement since the previous update and totalDrag the movement since begin.
		/// updateTime runs before time is reset, so deltaTime measures the time since the previous
		/// update.
		/// </summary>
		void standardUpdate(Touch info) {
			this.drag = info.position - this.pos;
			this.pos = info.position;
			this.totalDrag = this.pos - this.start;

			this.updateTime();
			this.time = Time.time;

			this.touch = info;
		}

		/// <summary>
		/// start and pos are set to the same point, so the first drag and totalDrag are zero.
		/// </summary>
		public void begin(Touch info) {
			pos = start = info.position;
			startTime = Time.time;
			this.standardUpdate(info);
		}

		public void end(Touch info) {
			this.standardUpdate(info);
		}

		public void move(Touch info) {
			this.standardUpdate(info);
		}

		public void cancel(Touch info) {
			this.standardUpdate(info);
		}

		public void updateTime() {
			this.deltaTime = Time.time - this.time;
			this.totalDeltaTime = Time.time - this.startTime;
		}
	}
		
	/// <summary>
	/// With enabled preset to true, enable(false) runs the full reset, which creates the touches
	/// dictionary. enable(e) then hooks update when e is true.
	/// </summary>
	public SelsaNiaMultitouch(SelsaNiaBasicTouches ins, SelsaNiaBasicEvents evs, bool e = true) {
		this.input = ins;
		this.events = evs;

		this.inputEvents = new List<MultitouchEvent>();

		this.resetStates = false;
		this.enabled = true;

		this.enable(false);
		this.enable(e);
	}

	/// <summary>
	/// The event gets a reference to this bank, which it reads as its parent.
	/// </summary>
	public void register(MultitouchEvent evt) {
		this.inputEvents.Add(evt);
		evt.register(this);
	}

	public void unregister(MultitouchEvent evt) {
		evt.unregister();
		this.inputEvents.Remove(evt);
	}

	/// <summary>
	/// A finger that ended or was cancelled stays in touches for one more dispatch so the active
	/// event can read its last data; every callback first removes it.
	/// </summary>
	protected int? removeTouchNum = null;
	void removeTouch() {
		if (this.removeTouchNum != null) {
			this.touches.Remove(this.removeTouchNum ?? 0);
			this.removeTouchNum = null;
		}
	}

	public enum eventType {
		Begin,
		End,
		Move,
		Cancel,
		timeUpdate,
	}

	public eventType lastEvent;

	protected void touchBegin(Touch info) {
		this.removeTouch();

		// A duplicate finger id makes Add throw, so that begin is ignored and touchCount is left
		// unchanged.
		try {
			this.touches.Add(info.fingerId, new InfoTouch());
		} catch (ArgumentException) {
			return;
		}

		this.touchCount += 1;
		this.lastEvent = eventType.Begin;

		InfoTouch inf = this.touches[info.fingerId];
		inf.begin(info);
		this.touches[info.fingerId] = inf;

		this.updateEvent(info.fingerId);
	}

	protected void touchEnd(Touch info) {
		this.removeTouch();
		// touchCount drops even if this finger was never tracked.
		this.removeTouchNum = info.fingerId;

		this.touchCount -= 1;
		this.lastEvent = eventType.End;

		try {
			InfoTouch inf = this.touches[info.fingerId];
			inf.end(info);
			this.touches[info.fingerId] = inf;

			this.updateEvent(info.fingerId);
		} catch (KeyNotFoundException) {

		}
	}

	protected void touchMove(Touch info) {
		this.removeTouch();

		this.lastEvent = eventType.Move;

		try {
			InfoTouch inf = this.touches[info.fingerId];
			inf.move(info);
			this.touches[info.fingerId] = inf;

			this.updateEvent(info.fingerId);
		} catch (KeyNotFoundException) {

		}
	}

	protected void touchCancel(Touch info) {
		this.removeTouch();
		this.removeTouchNum = info.fingerId;

		this.touchCount -= 1;
		this.lastEvent = eventType.Cancel;

		try {
			InfoTouch inf = this.touches[info.fingerId];
			inf.cancel(info);
			this.touches[info.fingerId] = inf;

			this.updateEvent(info.fingerId);
		} catch (KeyNotFoundException) {

		}
	}

	public struct structEvent {
		public MultitouchEvent evt;
	}

	public structEvent? activeEvent;

	protected virtual void updateEvent(int? n) {
		if (this.activeEvent == null) {
			this.doResetStates();

			// An empty touches dictionary counts as a complete release, which is pushed to every
			// event; events use it to require all fingers to lift before a new gesture.
			if (this.touches.Count == 0) {
				this.completeRelease = true;
				this.doCompleteRelease();
			}

			//chiede a tutti gli eventi se le condizioni sono rispettate
			foreach (MultitouchEvent evt in this.inputEvents) {
				evt.listenEvent(n);
			}

			//prende un evento e lo dichiara come attivo
			MultitouchEvent e = this.selectElement(n);
			if (e != null) {
				structEvent strut = new structEvent();
				strut.evt = e;
				this.activeEvent = strut;
				e.isActive = true;
			}
		} else {
			// While an event is active the flag is cleared here but not pushed to the events until
			// the next doCompleteRelease.
			this.completeRelease = false;

			MultitouchEvent e = this.activeEvent.Value.evt;
			// An unconfirmed event, or one that may be ending or cancelling, gives the background
			// listeners a chance to act before the active event is updated.
			if (!e.isConfirmed || e.maybeEndedPermanent || e.maybeEndedEvent || e.maybeCancelPermanent || e.maybeCancelEvent) {
				if (this.EventDelegatePartialBackground != null) {
					//rimuovere eventi in confilitto
					this.doResetStates(e);

					//controlla lo stato di quelli attivi
					this.EventDelegatePartialBackground(n);

					//prende un evento e lo dichiara come attivo
					MultitouchEvent replacement = this.selectElement(n, true, true);
					if (replacement != null) {
						structEvent strut = new structEvent();
						strut.evt = replacement;
						this.activeEvent = strut;
						e.resetState();
						replacement.isActive = true;
					}
				} else if (this.EventDelegateBackground != null) {					
					//controlla lo stato di quelli attivi
					this.EventDelegateBackground(n);

					this.resetStates = true;
					//ridare la possibilità a tutti di attivarsi
					this.doCompleteRelease();
				}
			}

			// The two maybe flags are cleared on every dispatch, so the active event must raise
			// them again inside listenEventActive.
			e.maybeEndedEvent = false;
			e.maybeCancelEvent = false;

			e.listenEventActive(n);

			// When a confirmed event ends, every event is released and the others are reset. In
			// all cases the active slot is emptied.
			if (e.isEnded || e.isCancelled) {
				if (e.isConfirmed) {
					this.resetStates = true;
					//ridare la possibilità a tutti di attivarsi
					this.doCompleteRelease();
					this.doResetStates(e);
				}
				this.activeEvent = null;
				e.resetState();
			} else if (!e.isConfirmed) {
				// An unconfirmed event can be pre-empted, but only by an event that set
				// shouldBeActive, because change excludes events that are merely activable.
				MultitouchEvent replacement = this.selectElement(n, true);
				if (replacement != null) {
					//fermare quello in esecuzione
					structEvent strut = new structEvent();
					strut.evt = replacement;
					this.activeEvent = strut;
					this.doResetStates(e);
					e.resetState();
					replacement.isActive = true;
				}
			}
		}
	}

	protected virtual void timeUpdate() {
		this.removeTouch();
		this.lastEvent = eventType.timeUpdate;

		// Updated copies go into a separate dictionary because touches cannot be changed while it
		// is being enumerated.
		var other = new Dictionary<int, InfoTouch>(this.touches);
		
		// No fingers on screen, or a count below zero, resets tracking before dispatching.
		if (Input.touchCount == 0 || this.touchCount < 0) {
			//force end
			this.touchCount = 0;
			this.touches = new Dictionary<int, InfoTouch>();
		} else {
			foreach (KeyValuePair<int, InfoTouch> inf in this.touches) {
				inf.Value.updateTime();
				InfoTouch fakeInfo = inf.Value;
				fakeInfo.updateTime();
				other[inf.Key] = fakeInfo;
			}
			this.touches = other;
		}

		this.updateEvent(null);
	}

	/// <summary>
	/// Disabling clears the touches, sets completeRelease and detaches every callback. Enabling
	/// only hooks update, which attaches the touch callbacks later.
	/// </summary>
	public virtual void enable(bool e) {
		if (!e && this.enabled) {
			this.touchCount = 0;
			this.completeRelease = true;
			this.doCompleteRelease();
			this.touches = new Dictionary<int, InfoTouch>();
			this.input.CancelTouchDelegate -= this.touchCancel;
			this.input.BeginTouchDelegate -= this.touchBegin;
			this.input.MoveTouchDelegate -= this.touchMove;
			this.input.EndTouchDelegate -= this.touchEnd;

			this.events.updateDelegate -= this.update;
			this.events.updateDelegate -= this.timeUpdate;
		} else if (e && !this.enabled) {
			this.events.updateDelegate += this.update;
		}

		this.enabled = e;
	}

	public void disable() {
		this.enable(false);
	}

	public bool isEnabled() {
		return this.enabled;
	}

	/// <summary>
	/// Example: A has priority 1 and shouldBeActive, B has priority 2 and maybeActive; the highest
	/// maybe priority, 2, is above 1, so null is returned and nothing activates while B is
	/// undecided. If B had priority 1, A would win the tie.
	/// </summary>
	protected virtual MultitouchEvent selectElement(int? n, bool change = false, bool maybe = false) {
		if (maybe) {
			return null;
		}

		MultitouchEvent found = null;

		bool anyMaybeActive = false;
		float maxMaybePriority = 0;

		foreach (MultitouchEvent evt in this.inputEvents) {
			if (evt.isEnabled()) {
				if (evt.shouldBeActive || (evt.isActivable && !change)) {
					// The strict comparison keeps the earliest registered event among equal
					// priorities.
					if (found == null || found.priority < evt.priority) {
						found = evt;
					}
				}
				if (evt.maybeActive) {
					if (anyMaybeActive) {
						maxMaybePriority = Mathf.Max(maxMaybePriority, evt.priority);
					} else {
						anyMaybeActive = true;
						maxMaybePriority = evt.priority;
					}
				}
			}
		}

		if (found == null) {
			return null;
		} else {
			if (!anyMaybeActive) {
				return found;
			} else if (maxMaybePriority <= found.priority) {
				return found;
			} else {
				return null;
			}
		}
	}

	protected bool resetStates;

	/// <summary>
	/// Has an effect only after resetStates is set; it calls exitOtherState on every event except
	/// evt.
	/// </summary>
	protected void doResetStates(MultitouchEvent evt = null) {
		if (!this.resetStates) {
			return;
		}

		foreach (MultitouchEvent otherEvent in this.inputEvents) {
			if (evt == null || otherEvent != evt) {
				otherEvent.exitOtherState();
			}
		}
	}

	protected void doCompleteRelease() {
		foreach (MultitouchEvent evt in this.inputEvents) {
			evt.completeRelease = this.completeRelease;
		}
	}

	/// <summary>
	/// Waits for a frame with no fingers, then attaches the touch callbacks, swaps itself for
	/// timeUpdate and signals StartedDelegate.
	/// </summary>
	protected void update() {
		if (Input.touchCount == 0) {
			input.CancelTouchDelegate += touchCancel;
			input.BeginTouchDelegate += touchBegin;
			input.MoveTouchDelegate += touchMove;
			input.EndTouchDelegate += touchEnd;

			//per sicurezza
			events.updateDelegate -= update;
			events.updateDelegate += timeUpdate;

			if (StartedDelegate != null) {
				StartedDelegate();
			}
		}
	}

	/// <summary>
	/// Detaches from the input and per-frame sources if the object is collected while still hooked.
	/// </summary>
	~SelsaNiaMultitouch() {
		this.input.CancelTouchDelegate -= this.touchCancel;
		this.input.BeginTouchDelegate -= this.touchBegin;
		this.input.MoveTouchDelegate -= this.touchMove;
		this.input.EndTouchDelegate -= this.touchEnd;

		this.events.updateDelegate -= timeUpdate;
		this.events.updateDelegate -= update;
	}
}
