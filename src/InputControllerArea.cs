/*
 * Filters single touches, drags and two-finger gestures by whether their points fall inside an
 * area that each subclass defines through inArea. Each override first records whether the relevant
 * points lie outside the area, then checks that against bitmasks of InputTypes values. A refused
 * event is diverted to unacceptedAction, which returns null by default. Otherwise the event goes
 * on to the base handler. For drags and two-finger gestures, where the gesture started is fixed
 * when it is first accepted and kept until it ends, while where it stops is rechecked on every
 * event.
 */
using UnityEngine;

public abstract class InputControllerArea: InputController
{
	//
	// HIGHER 
	//             V
	//             |  ACCEPT (dragging INTO)
	//             V
	//        0    a    1    SPACE
	//
	//             ^
	//             |  ACCEPT EX (whole)
	//             |
	//             V

	protected int acceptFromExtern;
	/// <summary>
	/// Bitmask of gesture types allowed to end outside the area; Awake sets it to InputTypes.All,
	/// so by default ending outside never refuses anything.
	/// </summary>
	protected int acceptToExtern;
	/// <summary>
	/// Bitmask of single-touch types allowed when the touch lies outside the area; Awake clears it,
	/// so outside touches are refused.
	/// </summary>
	protected int acceptExtern;

	/// <summary>
	/// Set from the first point, or either of the two start points, of the current gesture;
	/// isExtern uses the touch's first position only.
	/// </summary>
	protected bool fromExtern;
	protected bool toExtern;
	protected bool isExtern;

	/// <summary>
	/// True while an accepted drag or two-finger gesture has not yet ended; this freezes
	/// fromExtern.
	/// </summary>
	protected bool inDragAction;
	protected bool inMultiTouchAction;

	protected abstract bool inArea(Vector2 point);

	/// <summary>
	/// With acceptFromExtern at 0, a drag starting outside has fromExtern true and (0 &amp; Drag)
	/// == 0, so both Drag and EndDrag are refused.
	/// </summary>
	protected void Awake()
	{
		base.Awake();
		acceptFromExtern = 0;
		acceptToExtern = InputTypes.All;
		acceptExtern = 0;
		inDragAction = inMultiTouchAction = false;
	}

	protected override void OnReset()
	{
		base.OnReset();
		inDragAction = inMultiTouchAction = false;
	}

	/// <summary>
	/// A type counts as refused when its bit is clear in the mask, so a mask of 0 refuses every
	/// type.
	/// </summary>
	private bool externRefused(int type)
	{
		return (acceptExtern & type) == 0;
	}

	private bool externRefusedFrom(int type)
	{
		return (acceptFromExtern & type) == 0;
	}

	private bool externRefusedTo(int type)
	{
		return (acceptToExtern & type) == 0;
	}

	/// <summary>
	/// Refusal needs both conditions: the point must be outside and its type must be missing from
	/// the mask.
	/// </summary>
	private bool isRefused(int type)
	{
		return isExtern && externRefused(type);
	}

	private bool isRefusedFrom(int type)
	{
		return fromExtern && externRefusedFrom(type);
	}

	private bool isRefusedTo(int type)
	{
		return toExtern && externRefusedTo(type);
	}

	private bool isRefusedFromTo(int type)
	{
		return isRefusedFrom(type) || isRefusedTo(type);
	}

	protected override int? unfiltered_touch(InputTypes.TouchInfo info, bool end)
	{
		isExtern = !inArea(info.positions[0]);

		// End events are checked as Touch, and unfinished ones as PartialTouch, so each kind can
		// be allowed separately.
		if (end && isRefused(InputTypes.Touch))
		{
			return unacceptedAction(InputTypes.Touch, info, end);
		}

		if (!end && isRefused(InputTypes.PartialTouch))
		{
			return unacceptedAction(InputTypes.PartialTouch, info, end);
		}

		return base.unfiltered_touch(info, end);
	}

	protected override int? unfiltered_drag(InputTypes.DragInfo info, bool end)
	{
		// Once a drag has been accepted, its start side is not recomputed, so a drag that began
		// inside keeps being judged as starting inside.
		if (!inDragAction)
		{
			fromExtern = !inArea(info.start);
		}
		toExtern = !inArea(info.stop);

		if (end && isRefusedFromTo(InputTypes.EndDrag))
		{
			return unacceptedAction(InputTypes.EndDrag, info, end);
		}

		if (!end && isRefusedFromTo(InputTypes.Drag))
		{
			return unacceptedAction(InputTypes.Drag, info, end);
		}
		
		// inDragAction changes only when the base returns a mask; a refused event or a null result
		// leaves the latch as it was.
		var ret = base.unfiltered_drag(info, end);
		if (ret.HasValue)
		{
			inDragAction = !end;
		}
		return ret;
	}

	protected override int? unfiltered_rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end)
	{
		if (!inMultiTouchAction)
		{
			// The gesture counts as external if either finger started outside; the same rule
			// applies to the stops below.
			fromExtern = !inArea(info.starts[0]) || !inArea(info.starts[1]);
		}
		toExtern = !inArea(info.stops[0]) || !inArea(info.stops[1]);

		if (end && isRefusedFromTo(InputTypes.EndRotoTranslateScale))
		{
			return unacceptedAction(InputTypes.EndRotoTranslateScale, info, end);
		}

		if (!end && isRefusedFromTo(InputTypes.RotoTranslateScale))
		{
			return unacceptedAction(InputTypes.RotoTranslateScale, info, end);
		}
		
		var ret = base.unfiltered_rotoTranslateScale(info, end);
		if (ret.HasValue)
		{
			inMultiTouchAction = !end;
		}
		return ret;
	}

	/// <summary>
	/// Overridable hook that by default forwards to unacceptedAction with the same arguments.
	/// </summary>
	protected virtual int? unfiltered_unacceptedAction(int type, object info, bool end)
	{
		return unacceptedAction(type, info, end);
	}

	/// <summary>
	/// Returning null here means a refused event contributes no mask to the caller.
	/// </summary>
	protected virtual int? unacceptedAction(int type, object info, bool end)
	{
		return null;
	}
}
