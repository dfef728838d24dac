using System;
using UnityEngine;

/*
 * An InputDispatcher holds a list of InputControllers
 * It dispatches input events to each of them
 * as long as they accept them.
 * As a component, this holds its controllers as children.
 * 
 * An InputSource is supposed to call this,
 * generating a list of events at each update
 * and dispatching them each, sequentially.
 * As a component, this would hold the dispatcher as a child.
 * 
 */

public class InputDispatcher: MonoBehaviour
{
	/// <summary>
	/// Per-controller dispatch state: lastActions collects the cancellable event types this
	/// controller has seen, and filtering marks a controller that claimed one of them.
	/// </summary>
	private struct Controller
	{
		public InputController controller;
		public int lastActions;
		public bool filtering;
	}

	private Controller[] controllers;

	private void Start()
	{
		InputController[] all = GetComponentsInChildren<InputController>(true);
		controllers = new Controller[all.Length];

		for (int i=0; i<all.Length; ++i)
		{
			all[i].reset();
			controllers[i].controller = all[i];
			controllers[i].lastActions = 0;
			controllers[i].filtering = false;
		}
	}

	//
	// Currently dispatch is called at each update.
	// The InputSource is asked to provide an event at each frame.
	// It is however supposed that this can happen to be more direct,
	// and the InputSource should ask the Controller if a new event is made
	// at a given time base (e.g. 0.04 seconds, 25 frames per second).
	//
	// We do not assume that, but we might do here.
	//
	
	private static Comparison<Controller> dispatchOrder = (x, y) =>
    {
    	// Controllers holding a claimed gesture go first, then the rest by descending priority.
    	if (x.filtering && !y.filtering)
    	{
    		return -1;
    	}
    	if (y.filtering && !x.filtering)
    	{
    		return 1;
    	}
        return - x.controller.priority.CompareTo(y.controller.priority);
    };
    
	public int dispatchEvent(InputTypes.Event ievt, int? initialMask = null)
	{
		int mask = initialMask.HasValue? initialMask.Value: InputTypes.All;

		// The list is re-sorted on every event because filtering and priority can change between
		// events.
		Array.Sort(controllers, dispatchOrder);

		for (int i=0; i<controllers.Length; ++i)
		{
			InputController ctrl = controllers[i].controller;
			int lastActions = controllers[i].lastActions;

			InputTypes.Event evt = ievt;

			// Utility events and continuations of a tracked gesture clear filtering, so a
			// controller does not stay first forever.
			if ((evt.type & InputTypes.Utilities) != 0 || InputTypes.compareEventContinuation(evt.type, lastActions))
			{
				controllers[i].filtering = false;
			}

			if (!ctrl.gameObject.activeInHierarchy || !ctrl.enabled)
			{
				// An inactive controller loses its gesture history, so it later gets no Cancel,
				// Change or Revert for gestures it missed.
				controllers[i].lastActions = 0;
				controllers[i].filtering = false;
				continue;
			}
			ctrl.sample();

			if ((evt.type & ctrl.filter) == 0)
			{
				continue;
			}
			bool accepted = (evt.type & mask) != 0;
			// Cancel and Change still reach a controller that took part in the gesture, even when
			// an earlier controller masked them out.
			bool unaccepted = (evt.type & lastActions) != 0 && (evt.type == InputTypes.Cancel || evt.type == InputTypes.Change);

			if (!accepted && !unaccepted)
			{
				if ((evt.type & InputTypes.Revert) != 0 && InputTypes.compareEventContinuation(evt.type, lastActions))
				{
					// A masked-out continuation is turned into a data-less Revert, so the
					// controller can undo its partial work.
					evt.type = InputTypes.Revert;
					evt.data = null;
					ctrl.inputSocket(evt);
				}
				continue;
			}
			int? returnedMask = ctrl.inputSocket(evt);
			if (returnedMask.HasValue)
			{
				// Masks only narrow: each returned mask is ANDed in, so a later controller can
				// never widen what an earlier one blocked.
				mask &= returnedMask.Value;
			}

			if ((evt.type & InputTypes.Cancellable) != 0)
			{
				controllers[i].lastActions |= evt.type;
				if (returnedMask.HasValue)
				{
					controllers[i].filtering = true;
				}
			} 
		}

		if ((ievt.type & InputTypes.EndCancellable) != 0)
		{
			for (int i=0; i<controllers.Length; ++i)
			{
				// An end event clears the matching cancellable bit from every controller,
				// including those that never saw the end.
				controllers[i].lastActions &= ~InputTypes.correspondentCancellableEvent(ievt.type);
				if (controllers[i].lastActions == 0)
				{
					controllers[i].filtering = false;
				}
			}
		}

		return mask;
	}
}
