using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ogni scena prevede la presenza di un singolo InputStack (solitamente ubicato nell'oggetto MainSceneManager) che raccoglie
/// tutti gli InputObject che l'utente può utilizzare ed invia a degli InputSpecialization
/// che corrispondono alle azioni che l'utente può attivare.
/// Questo serve a gestire processi come "scorri verso sinistra per girare l'oggetto" o "premi l'oggetto per ottenere informazioni" ecc...
/// </summary>
public class InputStack : MonoBehaviour
{
	/// <summary>
	/// When true, only exclusiveObjects feed handlers; objects found by the scan are ignored until
	/// enableInputs.
	/// </summary>
	public bool exclusiveMode;
	public List<InputObject> exclusiveObjects;
	public Action onReset;

	protected List<InputObject> objects;
	protected Queue<Event> events = new Queue<Event>();
	/// <summary>
	/// True between gesture sequences; main only starts a new step when this is true and the head
	/// event starts or is ignored.
	/// </summary>
	protected bool sequenceEnded = true;
	protected BackStack backStack;
	protected bool doRescan;
	/// <summary>
	/// Fingers currently down, counted from TouchStart and TouchUp; a stop flag only counts once
	/// this is back to zero.
	/// </summary>
	protected uint totalCount;

	protected List<InputObject> filteredObjects()
	{
		return exclusiveMode ? exclusiveObjects : objects;
	}
	/// <summary>
	/// Ricalcola i dati all'inizio dell'operazione. Con "fast" tutto viene fatto in un frame.
	/// </summary>
	/// <param name="fast"></param>
	public void rescan(bool fast = false)
	{
		// Update sees this flag on the next frame and rebuilds the object list there.
		doRescan = true;
		if (fast)
		{
			// The fast path rebuilds right away, then raises the flag again so the next frame
			// scans once more.
			Update();
			doRescan = true;
		}
	}
	/// <summary>
	/// Ricalcola i dati all'inizio dell'operazione in più frame.
	/// </summary>
	protected void rescanInputStack()
	{
		rescan();
	}
	/// <summary>
	/// Ricalcola i dati all'inizio dell'operazione in un frame.
	/// </summary>
	protected void rescanInputStackFast()
	{
		rescan(true);
	}
	public void orderExclusiveObjects()
	{
		// Sorting by negated priority puts the highest priority first, the same order as the
		// scanned list.
		exclusiveObjects = exclusiveObjects.OrderBy(o => -o.priority).ToList();
	}
	protected void navigate(Transform t)
	{
		// gestisce la ricerca degli inputObject partendo dalla scena e andando a recuperare i filgi.
		var these = t.GetComponents<InputObject>();
		if (these != null)
			objects.AddRange(these);

		// Walks the whole hierarchy depth first, so nested InputObjects are collected as well as
		// direct children.
		foreach (Transform child in t)
		{
			navigate(child);
		}
	}
	protected void Awake()
	{
		objects = new List<InputObject>();
		navigate(transform);
		// Handlers are asked in this order, so a higher priority object gets the first chance to
		// capture an event.
		objects = objects.OrderBy(o => -o.priority).ToList();

		foreach (var o in objects)
		{
			foreach (var i in o.getAllTheElements())
				i.initialize(this);
		}
	}
	protected void Destroy()
	{
		foreach (var o in objects)
		{
			foreach (var i in o.getAllTheElements())
				i.deinitialize(this);
		}
	}
	protected void Update()
	{
		// Scanning again calls initialize on every element again; handlers that subscribe in
		// OnInitialize will subscribe once per rescan.
		if (doRescan)
		{
			objects = new List<InputObject>();
			navigate(transform);
			objects = objects.OrderBy(o => -o.priority).ToList();
			foreach (var o in objects)
			{
				foreach (var i in o.getAllTheElements())
					i.initialize(this);
			}

			doRescan = false;
		}
	}
	/// <summary>
	/// Disabilita la maggioranza degli input oltre a quelli elencati in excluded.
	/// </summary>
	/// <param name="excluded"></param>
	public void disableInputs(InputObject[] excluded, bool withBackStack = true)
	{
		if (excluded != null)
			exclusiveObjects = new List<InputObject>(excluded);

		exclusiveMode = true;
		if (withBackStack)
		{
			if (backStack == null)
				backStack = BackStack.getBackStack();
			backStack.backWithBack = false;
		}
		rescan();
	}
	/// <summary>
	/// Disabilita la maggioranza degli input oltre a quelli elencati in excluded.
	/// </summary>
	/// <param name="excluded"></param>
	public void disableInputs(List<InputObject> excluded = null, bool withBackStack = true)
	{
		if (excluded == null)
			excluded = new List<InputObject>();

		exclusiveObjects = excluded;
		exclusiveMode = true;
		if (withBackStack)
		{
			if (backStack == null)
				backStack = BackStack.getBackStack();
			backStack.backWithBack = false;
		}
		rescan();
	}
	/// <summary>
	/// Riabilita tutti gli input disabilitati.
	/// </summary>
	public void enableInputs()
	{
		exclusiveMode = false;

		if (backStack == null)
			backStack = BackStack.getBackStack();
		backStack.backWithBack = true;

		rescan();
	}
	public void OnEnable()
	{
		EasyTouch.On_Cancel += OnCancel;
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchUp += OnTouchUp;
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_SimpleTap += OnSimpleTap;
		EasyTouch.On_SwipeStart += OnSwipeStart;
		EasyTouch.On_Swipe += OnSwipe;
		EasyTouch.On_SwipeEnd += OnSwipeEnd;
		EasyTouch.On_TouchStart2Fingers += OnTouchStart2Fingers;
		EasyTouch.On_Pinch += OnPinch;
		EasyTouch.On_PinchEnd += OnPinchEnd;

		// Each enable starts a fresh main loop, and that loop first waits for every finger to
		// lift.
		StartCoroutine(main());
	}
	public void OnDisable()
	{
		EasyTouch.On_Cancel -= OnCancel;
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchUp -= OnTouchUp;
		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		EasyTouch.On_SwipeStart -= OnSwipeStart;
		EasyTouch.On_Swipe -= OnSwipe;
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;
		EasyTouch.On_TouchStart2Fingers -= OnTouchStart2Fingers;
		EasyTouch.On_Pinch -= OnPinch;
		EasyTouch.On_PinchEnd -= OnPinchEnd;
		// The main loop and its step stop here; OnEnable starts a fresh one.
		StopAllCoroutines();
	}
	/// <summary>
	/// Se non ci sono restrizioni.
	/// </summary>
	/// <returns></returns>
	public bool isInBasecondition()
	{
		// Base condition means no exclusive lock and no finger on the screen.
		return !exclusiveMode && Input.touchCount == 0;
	}
	protected IEnumerable<InputSpecialization> elements()
	{
		foreach (var o in exclusiveMode ? exclusiveObjects : objects)
		{
			// A locked object keeps delivering events even when it is inactive or disabled.
			if (o.gameObject.activeInHierarchy && o.enabled || o.locked)
			{
				foreach (var e in o.elements)
					yield return e;
			}
		}
	}

	protected struct Event
	{
		public Gesture gesture;
		public CallbackGenerator callback;
		public bool start;
		public bool stop;
		public bool ignored;

		public Event(Gesture g, CallbackGenerator c, bool b, bool e, bool i)
		{
			gesture = g;
			callback = c;
			start = b;
			stop = e;
			ignored = i;
		}

		public InputSpecialization.State calculate(InputSpecialization i)
		{
			return callback(i)(gesture);
		}
		public bool isStarting()
		{
			return start;
		}
		public bool isStartingOrIgnored()
		{
			return start || ignored;
		}
		public bool isEnding()
		{
			return stop;
		}
		public bool isContinuing()
		{
			return !isStartingOrIgnored() && !isEnding();
		}
	}

	protected Event getEvent()
	{
		var evt = events.Peek();
		if (evt.isEnding())
			sequenceEnded = true;
		else if (evt.isContinuing())
			sequenceEnded = false;
		return evt;
	}
	/// <summary>
	/// Coroutine principale, vera e propria macchina a stati per l'rilevazione e registrazione degli input.
	/// </summary>
	/// <returns></returns>
	protected IEnumerator main()
	{
		// A sequence cannot begin partway through a touch, so the loop waits until no finger is
		// down.
		while (Input.touchCount != 0)
			yield return null;

		sequenceEnded = true;
		events = new Queue<Event>(); // pulita
		totalCount = 0;

		while (true)
		{
			if (onReset != null)
				onReset();
			// resetta l'input e attende un nuovo ingresso.
			while (true)
			{
				while (events.Count == 0) yield return null;

				// Events left over from an old sequence are thrown away until a starting or
				// ignored event comes after a sequence has ended.
				if (getEvent().isStartingOrIgnored() && sequenceEnded)
					break;
				events.Dequeue();
			}
			yield return StartCoroutine(step());
		}
	}
	/// <summary>
	/// Controlla tutti i possibili InputSpecialization ed elabora il loro input
	/// </summary>
	/// <returns></returns>
	protected IEnumerator step()
	{
		bool someCapture = false, someRelax = false;

		// The list is copied first because handlers can change the set of elements while it is
		// being walked.
		foreach (var e in elements().ToList()) // fai una lista, poichè mentre scorriamo gli elementi potrebbero cambiare
		{
			bool captured = false;
			while (true)
			{
				while (events.Count == 0) // in caso non ci fosse l'evento atteso, botto...
				{
					// Once one handler has captured and the sequence has ended, an empty queue
					// ends the step instead of waiting.
					if (someCapture && someRelax)
						yield break;
					yield return null;
				}
				var evt = getEvent();
				var state = evt.calculate(e);

				if (someCapture && evt.isEnding())
					someRelax = true;
				// A new starting event after a completed capture belongs to the next sequence, so
				// it is left in the queue for main.
				if (someCapture && someRelax && evt.isStarting()) // in caso di qualcosa di nuovo, termina tutto
					yield break;

				if (state == InputSpecialization.State.Capture)
				{
					someCapture = captured = true;
					events.Dequeue();
				}
				else if (captured && state == InputSpecialization.State.Ignore)
					events.Dequeue();

				// Any answer other than Capture or Ignore sends the same event on to the next
				// handler.
				if (state != InputSpecialization.State.Capture && state != InputSpecialization.State.Ignore)
					break;

				// A handler that has not captured yet only gets the first event; handlers that
				// capture keep the following events.
				if (!captured)
					break;
			}
		}
		if (onReset != null)
			onReset();
		// Finisce l'operazione, prosegue nel main loop.	
		events.Dequeue();
	}

	#region Callbacks

	/// <summary>
	/// Riprende il numero di dita attualmente toccate sullo schermo.
	/// </summary>
	public uint touchCount
	{
		get { return totalCount; }
	}

	protected delegate InputSpecialization.State Callback(Gesture gesture);
	protected delegate Callback CallbackGenerator(InputSpecialization input);

	protected void send(Gesture gesture, CallbackGenerator generator, bool start = false, bool stop = false, bool ignored = false)
	{
		// Example: with two fingers down, lifting one sends a stop that is cleared because
		// totalCount is still 1.
		events.Enqueue(new Event(gesture, generator, start, stop && totalCount == 0, ignored));
	}
	protected void OnCancel(Gesture gesture)
	{
		send(gesture,
			e => g =>
			{
				e.OnCancel(g);
				return InputSpecialization.State.DontCapture;
			}, stop: true);
	}
	protected void OnTouchStart(Gesture gesture)
	{
		totalCount++;
		send(gesture, e => e.OnTouchStart, start: true);
	}
	protected void OnTouchDown(Gesture gesture)
	{
		send(gesture, e => e.OnTouchDown, ignored: true);
	}
	protected void OnTouchUp(Gesture gesture)
	{
		// Floored at zero so that an unmatched TouchUp cannot wrap the unsigned counter.
		totalCount = totalCount == 0 ? 0 : totalCount - 1;
		send(gesture, e => e.OnTouchUp, stop: true);
	}
	protected void OnSimpleTap(Gesture gesture)
	{
		// A tap starts and stops in the same event, so it forms a whole sequence on its own.
		send(gesture, e => e.OnSimpleTap, start: true, stop: true);
	}
	protected void OnSwipeStart(Gesture gesture)
	{
		send(gesture, e => e.OnSwipeStart, start: true);
	}
	protected void OnSwipe(Gesture gesture)
	{
		send(gesture, e => e.OnSwipe);
	}
	protected void OnSwipeEnd(Gesture gesture)
	{
		send(gesture, e => e.OnSwipeEnd, stop: true);
	}
	protected void OnTouchStart2Fingers(Gesture gesture)
	{
		send(gesture, e => e.OnTouchStart2Fingers, start: true);
	}
	protected void OnPinch(Gesture gesture)
	{
		send(gesture, e => e.OnPinch);
	}
	protected void OnPinchEnd(Gesture gesture)
	{
		send(gesture, e => e.OnPinchEnd, stop: true);
	}

	#endregion
}
