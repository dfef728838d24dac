using UnityEngine;

/// <summary>
/// Utilizzato per mantenere il tocco dell'utente su un oggetto e capire uno slide verso qualsiasi direzione di esso. Reso stabile rispetto al passato in cui aveva anche un funzionamento per cui lo slide effettuava uno scorrimento delle immagini nell'oggetto.
/// L'input/output deve rispettare il gestore degli input e accettare solo gesture di tipo Partial Touch and Touch.
/// </summary>
public class LongPressGesture : InputSpecialization
{
	public DropArea area;

	protected Gesture oldGesture;
	protected DragGesture.IDragGesture[] gestures;
	protected bool started;
	protected bool ended;

	public override float basePriority
	{
		get
		{
			return 0.5f;
		}
	}

	virtual protected bool skip(Gesture gesture)
	{
		return false;
	}
	virtual protected bool test(Gesture gesture)
	{
		return true;
	}
	protected override void OnInitialize()
	{
		// OnReset runs at every sequence boundary, so a drag that never got its end still receives
		// one here.
		inputStack.onReset += OnReset;
	}
	protected override void OnDeinitialize()
	{
		inputStack.onReset -= OnReset;
	}
	virtual protected void OnReset()
	{
		if (started && !ended)
			OnTouchUp(oldGesture);

		started = false;
		ended = false;
	}
	/// <summary>
	/// Returns true without starting when skip matches; otherwise starts the gesture on the first
	/// event that passes test.
	/// </summary>
	protected bool resume(Gesture gesture)
	{
		if (skip(gesture))
			return true;

		if (!started && !test(gesture))
			return false;

		if (!started)
			return OnSwipeStart(gesture) == State.Capture;

		return true;
	}
	protected bool send(Gesture gesture, bool start = false, bool stop = false)
	{
		if (skip(gesture))
			return true;

		if (!started && !test(gesture))
			return false;

		oldGesture = gesture;

		var dinfo = new DragGesture.DragInfo(gesture, start, stop, area);

		if (started)
		{
			// Only targets returned by getActives receive the drag, and a single DragInfo object
			// goes to all of them.
			foreach (var t in getActives<DragGesture.IDragGesture>(gestures))
				t.drag(dinfo);
		}

		return true;
	}
	public override State OnTouchStart(Gesture gesture)
	{
		// this action is started only if the touch happens on the source area.
		if (area != null && area.drop(gesture.startPosition) == null)
			return State.DontCapture;

		if (!skip(gesture) && test(gesture))
			started = true;
		if (send(gesture, start: true))
			return State.Capture;

		// started is cleared again when send refuses, so a later OnReset does not end a gesture
		// that never began.
		started = false;
		return State.DontCapture;
	}
	public override State OnTouchDown(Gesture gesture)
	{
		if (!resume(gesture))
			return State.DontCapture;


		if (send(gesture))
			return State.Capture;
		return State.DontCapture;
	}
	public override State OnTouchUp(Gesture gesture)
	{
		if (!resume(gesture))
			return State.DontCapture;


		// multiple methods.
		if (send(gesture, stop: true) && started)
		{
			ended = true;
			return State.Capture;
		}
		return State.DontCapture;
	}

	public override void OnCancel(Gesture gesture)
	{
		// try to continue
		OnTouchUp(oldGesture);
	}

	protected void Awake()
	{
		// not only one method can be called, we need a list.
		gestures = getTargets<DragGesture.IDragGesture>();
	}
}
