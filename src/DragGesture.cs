using UnityEngine;

/// <summary>
/// Gesture di active dragging.
/// </summary>
public class DragGesture : InputSpecialization {

	///<summary>
	/// Area in cui avviene il dragging.
	///</summary>
	public DropArea area;
	
	/// <summary>
	/// Se true, viene inviato un messaggio di tipo ping ad ogni invio.
	/// </summary>
	public bool sendPing;
	
	/// <summary>
	/// L'ultimo gesture per il cancel.
	/// </summary>
	protected Gesture oldGesture;
	
	/// <summary>
	/// Gesture relata ai targets.
	/// </summary>
	protected IDragGesture[] gestures;

	/// <summary>
	/// Se true sono iniziato.
	/// </summary>
	protected bool started;
	
	/// <summary>
	/// Se true sono terminato.
	/// </summary>
	protected bool ended;

	/// <summary>
	/// Struttura di info del drag.
	/// </summary>
	public struct DragInfo { 
		/// <summary>
		/// Se true stiamo iniziando.
		/// </summary>
		public bool start;
		/// <summary>
		/// Se true stiamo finendo.
		/// </summary>
		public bool stop; 
		/// <summary>
		/// Posizione iniziale.
		/// </summary>
		public Vector2 startPos; 
		/// <summary>
		/// Posizione finale.
		/// </summary>
		public Vector2 endPos; 
		/// <summary>
		/// Spostamento tra posizione iniziale e finale.
		/// </summary>
		public Vector2 delta { get { return endPos - startPos; } }
		/// <summary>
		/// Tempo trascorso da quando è nato il tocco.
		/// </summary>
		public float deltaTime;
		/// <summary>
		/// Area dal parent.
		/// </summary>
		public DropArea area;
		/// <summary>
		/// Se true stiamo inviando un ping.
		/// </summary>
		public bool ping;
		/// <summary>
		/// Se true l'input è interno all'area.
		/// </summary>
		public bool inArea { get { return (area == null) || (area.drop(endPos) != null); } }
		
		/// <summary>
		/// Ctor per use da gesture.
		/// </summary>
		public DragInfo(Gesture gesture, bool _start = false, bool _stop = false, DropArea _area = null)
		{
			start = _start;
			stop = _stop;
			area = _area;
			deltaTime = gesture.actionTime;
			startPos = gesture.startPosition;
			endPos = gesture.position;
			ping = false;
		}

		/// <summary>
		/// Ctor per use interno.
		/// </summary>
		public DragInfo(bool sendPing)
		{
			start = false;
			stop = false;
			area = null;
			deltaTime = 0.0f;
			startPos = Vector2.zero;
			endPos = Vector2.zero;
			ping = sendPing;
		}
	}
	
	/// <summary>
	/// Interfaccia per i target di DragGesture.
	/// </summary>
	public interface IDragGesture
	{
		void drag(DragInfo info);
	}
	
	/// <summary>
	/// Priority base della gesture.
	/// </summary>
	/// <value>La priorità.</value>
	public override float basePriority { get { return 0.1f; } }

	/// <summary>
	/// Skip override.
	/// </summary>
	protected virtual bool skip(Gesture gesture) { return false; }

	/// <summary>
	/// Test override.
	/// </summary>
	protected virtual bool test(Gesture gesture) { return true; }
	
	/// <summary>
	/// Iscrizione a Reset.
	/// </summary>
	protected override void OnInitialize()
	{
		// Reset can arrive mid-drag, and OnReset then closes any open drag.
		inputStack.onReset += OnReset;
	}
	
	/// <summary>
	/// Disiscrizione a Reset.
	/// </summary>
	protected override void OnDeinitialize()
	{
		inputStack.onReset -= OnReset;
	}
	
	/// <summary>
	/// Se Reset termino la gesture.
	/// </summary>
	protected virtual void OnReset()
	{
		// Targets always get a stop message, even when input is reset before the finger lifts.
		if(started && !ended) //Se la gesture è stata terminata prematuramente eseguo la terminazione come se il dito venisse alzato ora
		{
			OnSwipeEnd(oldGesture); //Invio un messaggio di fine fittizio						
		}
		started = false;
		ended = false;
	}

	/// <summary>
	/// Controllo resume.
	/// </summary>
	protected bool resume(Gesture gesture)
	{
		// A skipping gesture is kept alive but not started.
		if(skip(gesture))
		{
			return true;
		}
		if(!started && !test(gesture)) //se non sono partito controllo la coerenza della direzione
		{
			return false; //se la coerenza non c'è, non procedo
		}
		if(!started) //se invece c'è, avvio il drag
		{
			// The first coherent event starts the drag and decides the capture.
			return OnSwipeStart(gesture) == State.Capture;
		}
		return true;
	}

	/// <summary>
	/// Invio un messaggio.
	/// </summary>
	protected bool send(Gesture gesture, bool start = false, bool stop = false)
	{
		// The ping goes out before the skip and test checks, so targets receive it even for events
		// that send nothing else.
		if(sendPing) //un messaggio di ping viene inviato ogni volta che viene richiamato il send
		{
			DragInfo infoPing = new DragInfo(true);
			foreach(IDragGesture target in getActives(gestures))
			{
				target.drag(infoPing);
			}
		}
		if(skip(gesture))
		{
			return true;
		}
		if(!started && !test(gesture)) //se non siamo partiti serve la coerenza nella direzione
		{
			return false;
		}
		// Kept so cancel and reset can send the end with the last known position.
		oldGesture = gesture;
		DragInfo info = new DragInfo(gesture, start, stop, area);
		// Before start, a passing event is captured but not forwarded to targets.
		if(started)
		{
			foreach(IDragGesture target in getActives(gestures))
			{
				target.drag(info);
			}
		}
		return true;
	}

	/// <summary>
	/// Test sul drag.
	/// </summary>
	public override State OnSwipeStart(Gesture gesture)
	{
		// Only touches starting inside the area are taken.
		if((area != null) && (area.drop(gesture.startPosition) == null)) //se il tocco è fuori dall'area non viene catturato
		{
			return State.DontCapture;
		}
		// While skipping, or before the test passes, started stays false, so no start message
		// reaches targets.
		if(!skip(gesture) && test(gesture))
		{
			started = true;
		}
		if(send(gesture, true))
		{
			return State.Capture;
		}
		// A refused send rolls the start back.
		started = false;
		return State.DontCapture;
	}

	/// <summary>
	/// Impostazione dinamica.
	/// </summary>
	public override State OnSwipe(Gesture gesture)
	{
		if(!resume(gesture))
		{
			return State.DontCapture;
		}
		if(send(gesture))
		{
			return State.Capture;
		}
		return State.DontCapture;
	}

	/// <summary>
	/// Reset sul drag.
	/// </summary>
	public override State OnSwipeEnd(Gesture gesture)
	{
		if(!resume(gesture))
		{
			return State.DontCapture;
		}
		// ended is set only if a real drag was running, so a later reset does not end it twice.
		if(send(gesture, false, true) && started)
		{
		    ended = true;
			return State.Capture;
		}
		return State.DontCapture;
	}

	/// <summary>
	/// Cancel del drag.
	/// </summary>
	public override void OnCancel(Gesture gesture)
	{
		// The cancel gesture is ignored; the last stored one ends the drag.
		OnSwipeEnd(oldGesture); //termino come se il dito venisse alzato ora
	}

	/// <summary>
	/// Inizializzazione.
	/// </summary>
	protected void Awake()
	{
		// Targets are collected once here; ones added later are not seen.
		gestures = getTargets<IDragGesture>();
	}
}
