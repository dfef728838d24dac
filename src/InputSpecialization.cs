using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/*
 * An InputSpecialization is a component
 * that defines the InputController for an object.
 *
 * An InputObject is a component that defines a set of specializations,
 * and holds them for each object.
 */

[RequireComponent(typeof(InputObject))]
public abstract class InputSpecialization: MonoBehaviour
{
	/// <summary>
	/// Added to basePriority to shift this handler's rank without changing subclasses.
	/// </summary>
	public float correctionPriority;

	[HideInInspector]
	public bool locked;

	protected InputStack inputStack;
	protected InputOptions inputOptions;

	protected bool initialized;

	protected TargetType[] getTargets<TargetType>() where TargetType: class
	{
		return this.GetComponents<MonoBehaviour>().OfType<TargetType>().ToArray();
	}

	protected TargetType[] getActives<TargetType>(TargetType[] targets) where TargetType: class
	{
		return targets.Where(m => (m as MonoBehaviour).enabled && (m as MonoBehaviour).gameObject.activeInHierarchy).ToArray();
	}

	public virtual float basePriority {
		get {
			return 0;
		}
	}

	public float priority
	{
		get
		{
			return basePriority + correctionPriority;
		}
	}

	
	//
	// The entire point is to repeat input method names
	// (OnTouchStart, OnSwipe, OnSwipeEnd, etc)
	// and return a state: Capture, DontCapture, Skip or Ignore.
	// Capture means:
	// 	accept this event, and stop to propagate to all the other controllers
	// DontCapture means:
	// 	reject this event, but stop to propagate to all the other controllers
	// Skip means:
	// 	do not do anything
	// Ignore means:
	// 	reject this event, and continue accepting all the remainin events
	//
	
	public enum State
	{
		Capture, DontCapture,
		Skip, Ignore
	};

	protected virtual State defaultReturn {
		get {
			return State.Ignore;
		}
	}


	protected void Start()
	{
	}


	public void initialize(InputStack stack)
	{
		// Initialization happens once per initialize and deinitialize pair; repeat calls are
		// no-ops.
		if (initialized) return;
		initialized = true;
		inputStack = stack;
		inputOptions = InputOptions.current;
		OnInitialize();
	}

	public void deinitialize(InputStack stack)
	{
		// OnDeinitialize runs with the given stack, and then the previous stack is restored. Only
		// the initialized flag is reset.
		var previousStack = inputStack;
		inputStack = stack;
		OnDeinitialize();
		inputStack = previousStack;
		initialized = false;
	}

	protected virtual void OnInitialize() {}
	protected virtual void OnDeinitialize() {}
	
	public virtual void OnCancel(Gesture gesture) {}

	public virtual State OnTouchStart(Gesture gesture) { return defaultReturn; }
	public virtual State OnTouchDown(Gesture gesture) { return defaultReturn; }
	public virtual State OnTouchUp(Gesture gesture) { return defaultReturn; }
	public virtual State OnSimpleTap(Gesture gesture) { return defaultReturn; }

	public virtual State OnSwipeStart(Gesture gesture) { return defaultReturn; }
	public virtual State OnSwipe(Gesture gesture) { return defaultReturn; }
	public virtual State OnSwipeEnd(Gesture gesture) { return defaultReturn; }

	public virtual State OnTouchStart2Fingers(Gesture gesture) { return defaultReturn; }
	public virtual State OnPinch(Gesture gesture) { return defaultReturn; }
	public virtual State OnPinchEnd(Gesture gesture) { return defaultReturn; }
}
