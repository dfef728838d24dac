using UnityEngine;
using System.Collections.Specialized;

public static class InputTypes
{
	// Input - Actions
	/// <summary>
	/// Levetta giroscopica.
	/// </summary>
	public static readonly int Acceleration = BitVector32.CreateMask();
	/// <summary>
	/// This is an alias of Acceleration and shares its bit.
	/// </summary>
	public static readonly int Accelerometers = Acceleration;
	/// <summary>
	/// Evento di inizio del tocco (continua con il Touch o col Drag o col RotoTranslateScale.)
	/// </summary>
	public static readonly int TouchEvent = BitVector32.CreateMask(Acceleration);
	/// <summary>
	/// Toccato con un dito, attesa di una mossa, magari con l'aiuto del "Minimum tap time".
	/// </summary>
	public static readonly int PartialTouch = BitVector32.CreateMask(TouchEvent);
	/// <summary>
	/// Toccato con un dito per poco tempo.
	/// </summary>
	public static readonly int Touch = BitVector32.CreateMask(PartialTouch);
	/// <summary>
	/// Combined masks are ORs of single bits, for testing membership with a bitwise AND.
	/// </summary>
	public static readonly int Touches = PartialTouch | Touch;
	/// <summary>
	/// Trascinato con un dito oppure tenuto premuto prima di cominciare a trascinare o Partial Touch a seconda del "minimum dragging speed"
	/// </summary>
	public static readonly int Drag = BitVector32.CreateMask(Touch);
	/// <summary>
	/// Levato il dito dopo un Drag.
	/// </summary>
	public static readonly int EndDrag = BitVector32.CreateMask(Drag);
	public static readonly int Drags = Drag | EndDrag;
	public static readonly int TouchScreenSingle = TouchEvent | Touches | Drags;

	/// <summary>
	/// Toccato con due dita, trascinato con due dita per ruotare + zoom oppure partial touch/drag diventa "one drag then lift" solo se impostato in questo modo dal correspondente elemento.
	/// </summary>
	public static readonly int RotoTranslateScale = BitVector32.CreateMask(EndDrag);
	/// <summary>
	/// Toccato con due dita, rototraslato e scalato.
	/// </summary>
	public static readonly int EndRotoTranslateScale = BitVector32.CreateMask(RotoTranslateScale);
	public static readonly int TouchScreenMulti = RotoTranslateScale | EndRotoTranslateScale;
	public static readonly int TouchScreen = TouchScreenSingle | TouchScreenMulti;

	// Input - Both actions and utilities
	public static readonly int Other = BitVector32.CreateMask(EndRotoTranslateScale);
	public static readonly int Cancel = BitVector32.CreateMask(Other);
	/// <summary>
	/// Utilizzato dopo un Cancel.
	/// </summary>
	public static readonly int Revert = BitVector32.CreateMask(Cancel);
	/// <summary>
	/// Cambiamento di orientazione del dispositivo.
	/// </summary>
	public static readonly int Change = BitVector32.CreateMask(Revert);
	/// <summary>
	/// Any action of this list of input actions.
	/// </summary>
	public static readonly int All = Accelerometers | TouchScreen | Other | Cancel | Revert | Change;
	/// <summary>
	/// No action.
	/// </summary>
	public static readonly int None = 0;

	// Input - Utilities
	public static readonly int Utilities = Cancel | Revert | Change;

	// Coupling
	/// <summary>
	/// Cancellable actions have a starting event (that will be always called at the beginning)
	/// and a stopping event which may not be a single event but one of the various stopping events
	/// corresponding to same starting event, which is called before the starting event is released.
	/// </summary>
	public static readonly int Cancellable = PartialTouch | Drag | RotoTranslateScale;
	public static readonly int EndCancellable = Touch | EndDrag | EndRotoTranslateScale;

	/// <summary>
	/// True when evt equals actions, or when evt is a start whose matching end bit is set in
	/// actions.
	/// </summary>
	public static bool compareEventContinuation(int evt, int actions)
	{
		return
			evt == actions ||
			evt == PartialTouch && (actions & Touch) != 0 ||
			evt == Drag && (actions & EndDrag) != 0 ||
			evt == RotoTranslateScale && (actions & EndRotoTranslateScale) != 0;
	}
	/// <summary>
	/// Maps an end event back to its start; any other value, including a start, gives None.
	/// </summary>
	public static int correspondentCancellableEvent(int evt)
	{
		if (evt == Touch)
			return PartialTouch;
		if (evt == EndDrag)
			return Drag;
		if (evt == EndRotoTranslateScale)
			return RotoTranslateScale;
		return None;
	}

	public struct Event
	{
		public int type;
		public object data;
	}
	/// <summary>
	/// Struct used by one-touch gestures, including Simple Tap, Drag.
	/// </summary>
	public struct TouchInfo
	{
		public Vector2[] positions;
		public Vector2 delta;
		public int n;
		public float startTime;
		public float endTime;
	}
	public struct DragInfo
	{
		public Vector2 start;
		public Vector2 stop;
		public Vector2 delta;
		public float time;
		public Vector2 speed;

		public bool moving; // se l'ultima informazione dice che siamo in movimento, cioè non è stato appena finito il gesto del drag
		public bool moved; // se c'è stato un movimento, cioè la velocità è non-nulla.
	}
	/// <summary>
	/// Struct used by Rotate, Rototranslate, Zoom and Two Fingers Simple Tap
	/// </summary>
	public struct RotoTranslateScaleInfo
	{
		public enum Behaviour
		{
			Rotation, Translation, Scale, None
		}
		public Vector2[] starts;
		public Vector2[] stops;
		public Vector2[] deltas;
		public float time;

		public float speed;

		public float rotation;
		public float scale;
		public Vector2 delta;


		public float rotationStrength;
		public float translationStrength;
		public float scaleStrength;

		public Behaviour[] initialBehaviours;
		public Behaviour[] currentBehaviours;
	}
}
