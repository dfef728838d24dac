using UnityEngine;

/// <summary>
/// Interfaccia con la quale immettere gli input in InputStack.
/// </summary>
public abstract class InputController : MonoBehaviour {

	/// <summary>
	/// Attributi di input per controllare che input vengono accettati.
	/// </summary>
	[HideInInspector]
	public int filter { get { return _filter; } protected set { _filter = value; } }
	protected int _filter = 0;

	/// <summary>
	/// Priorità dell'input rispetto all'InputStack. Assegnata nel campo initialPriority.
	/// </summary>
	[HideInInspector]
	public float priority { get { return _priority; } protected set { _priority = value; } }
	protected float _priority = 0.0f;
	public float initialPriority = 1.0f;
	
	/// <summary>
	/// Inizializzazione.
	/// </summary>
	protected void Awake()
	{
		// Starts from touch screen input and removes touch events, partial touches, cancel and revert.
		filter = InputTypes.TouchScreen;
		_filter &= ~InputTypes.TouchEvent;
		_filter &= ~InputTypes.PartialTouch;
		_filter &= ~InputTypes.Cancel;
		_filter &= ~InputTypes.Revert;

		// By default cancel and change end the last action, never revert or cancel it.
		cancelAsEnd = InputTypes.All;
		changeAsRevert = 0;
		changeAsCancel = 0;
		changeAsEnd = InputTypes.All;

		priority = initialPriority;
	}

	/// <summary>
	/// Metodo di campionatura degli input.
	/// </summary>
	public virtual void sample()
	{
		// With no fingers down, touches left over are cleared before sampling.
		if(Input.touchCount == 0)
		{
			unfiltered_clearTouches();
		}
		OnSample();
	}

	/// <summary>
	/// Richiamato dopo il sample.
	/// </summary>
	protected virtual void OnSample()
	{
	}

	/// <summary>
	/// Metodo di reset.
	/// </summary>
	public void reset()
	{
		// Forgets the last action so a later cancel or change has nothing to end.
		lastAction = 0;
		OnReset();
	}

	/// <summary>
	/// Richiamato dopo il reset.
	/// </summary>
	protected virtual void OnReset()
	{
	}

	protected virtual void OnEnable()
	{
	}

	/// <summary>
	/// Reset in disable.
	/// </summary>
	protected virtual void OnDisable()
	{
		// Disable and destroy reset, so no action is left open.
		reset();
	}

	/// <summary>
	/// Reset in destroy.
	/// </summary>
	protected virtual void OnDestroy()
	{
		reset();
	}

	/// <summary>
	/// Magic di input socket. Coordina la logica interna ai vari input.
	/// </summary>
	public virtual int? inputSocket(InputTypes.Event evt)
	{
		if((evt.type & InputTypes.Cancellable) != 0)
		{
			// Data is saved so cancel or change can replay it as an end.
			lastAction = evt.type;
			lastData = evt.data;
		}
		else if((evt.type & InputTypes.EndCancellable) != 0)
		{
			lastAction = 0;
		}

		if(evt.type == InputTypes.Acceleration)
		{
			return unfiltered_acceleration((Vector3) evt.data);
		}
		else if(evt.type == InputTypes.TouchEvent)
		{
			return unfiltered_touchEvent((Touch) evt.data);
		}
		else if(evt.type == InputTypes.PartialTouch)
		{
			return unfiltered_touch((InputTypes.TouchInfo) evt.data, false);
		}
		else if(evt.type == InputTypes.Touch)
		{
			return unfiltered_touch((InputTypes.TouchInfo) evt.data, true);
		}
		else if(evt.type == InputTypes.Drag)
		{
			return unfiltered_drag((InputTypes.DragInfo) evt.data, false);
		}
		else if(evt.type == InputTypes.EndDrag)
		{
			return unfiltered_drag((InputTypes.DragInfo) evt.data, true);
		}
		else if(evt.type == InputTypes.RotoTranslateScale)
		{
			return unfiltered_rotoTranslateScale((InputTypes.RotoTranslateScaleInfo) evt.data, false);
		}
		else if(evt.type == InputTypes.EndRotoTranslateScale)
		{
			return unfiltered_rotoTranslateScale((InputTypes.RotoTranslateScaleInfo) evt.data, true);
		}
		else if(evt.type == InputTypes.Other)
		{
			return unfiltered_other();
		}
		else if(evt.type == InputTypes.Revert)
		{
			return unfiltered_revert();
		}
		else if(evt.type == InputTypes.Cancel)
		{
			return unfiltered_cancel();
		}
		else if(evt.type == InputTypes.Change)
		{
			return unfiltered_change((InputTypes.Event) evt.data);
		}
		
		// Unknown types are logged and left unhandled.
		Debug.LogError("Tipo non previsto");
		return null;
	}

	/// <summary>
	/// Comando clear dei touch.
	/// </summary>
	protected virtual void unfiltered_clearTouches()
	{
		clearTouches();
	}

	/// <summary>
	/// Comando clear dei touch.
	/// </summary>
	protected virtual void clearTouches()
	{
	}

	/// <summary>
	/// Comando di acceleration.
	/// </summary>
	protected virtual int? unfiltered_acceleration(Vector3 a)
	{
		return acceleration(a);
	}

	/// <summary>
	/// Acceleration da override.
	/// </summary>
	protected virtual int? acceleration(Vector3 a)
	{
		return null;
	}

	/// <summary>
	/// Comando di touch event.
	/// </summary>
	protected virtual int? unfiltered_touchEvent(Touch touch)
	{
		return touchEvent(touch);
	}

	/// <summary>
	/// Touch event da override.
	/// </summary>
	protected virtual int? touchEvent(Touch touch)
	{
		return null;
	}

	/// <summary>
	/// Comando di touch.
	/// </summary>
	protected virtual int? unfiltered_touch(InputTypes.TouchInfo info, bool end)
	{
		return touch(info, end);
	}

	/// <summary>
	/// Touch da override.
	/// </summary>
	protected virtual int? touch(InputTypes.TouchInfo info, bool end)
	{
		return null;
	}
	
	/// <summary>
	/// Comando di drag.
	/// </summary>
	protected virtual int? unfiltered_drag(InputTypes.DragInfo info, bool end)
	{
		return drag(info, end);
	}
	
	/// <summary>
	/// Drag da override.
	/// </summary>
	protected virtual int? drag(InputTypes.DragInfo info, bool end)
	{
		return null;
	}
	
	/// <summary>
	/// Comando del transform.
	/// </summary>
	protected virtual int? unfiltered_rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end)
	{
		return rotoTranslateScale(info, end);
	}
	
	/// <summary>
	/// Transform da override.
	/// </summary>
	protected virtual int? rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end)
	{
		return null;
	}

	/// <summary>
	/// Comando di altro input.
	/// </summary>
	protected virtual int? unfiltered_other()
	{
		return other();
	}

	/// <summary>
	/// Altro input da override.
	/// </summary>
	protected virtual int? other()
	{
		return null;
	}
	
	/// <summary>
	/// Comando di revert.
	/// </summary>
	protected virtual int? unfiltered_revert()
	{
		return revert();
	}
	
	/// <summary>
	/// Revert da override.
	/// </summary>
	protected virtual int? revert()
	{
		return null;
	}

	/// <summary>
	/// Comando di cancel.
	/// </summary>
	protected virtual int? unfiltered_cancel(bool reset = false)
	{
		// A subclass handling cancel itself wins; otherwise the last action is ended, unless it is
		// a reset.
		int? output = cancel(reset);
		if(output != null)
		{
			return output;
		}
		if(reset)
		{
			return null;
		}
		// Only action types set in cancelAsEnd are ended.
		if((cancelAsEnd & lastAction) == 0)
		{
			return null;
		}
		
		if(lastAction == InputTypes.PartialTouch)
		{
			return touch((InputTypes.TouchInfo) lastData, true);
		}
		if(lastAction == InputTypes.Drag)
		{
			return drag((InputTypes.DragInfo) lastData, true);
		}
		if(lastAction == InputTypes.RotoTranslateScale)
		{
			return rotoTranslateScale((InputTypes.RotoTranslateScaleInfo) lastData, true);
		}

		// Reached if cancelAsEnd has a type with no end form.
		Debug.LogError("Ultimo input di tipo non supportato");
		return null;
	}
	
	/// <summary>
	/// Cancel da override.
	/// </summary>
	protected virtual int? cancel(bool reset = false)
	{
		return null;
	}

	/// <summary>
	/// Comando di change.
	/// </summary>
	protected virtual int? unfiltered_change(InputTypes.Event evt)
	{
		// Checked in order: revert, cancel, end; the first type whose flag matches the last action
		// wins.
		int? output = change(evt);
		if(output != null)
		{
			return output;
		}

		if((changeAsRevert & lastAction) != 0)
		{
			return revert();
		}
		if((changeAsCancel & lastAction) != 0)
		{
			return cancel(false);
		}
		if((changeAsEnd & lastAction) != 0)
		{
			if(lastAction == InputTypes.PartialTouch)
			{
				return touch((InputTypes.TouchInfo) lastData, true);
			}
			if(lastAction == InputTypes.Drag)
			{
				return drag((InputTypes.DragInfo) lastData, true);
			}
			if(lastAction == InputTypes.RotoTranslateScale)
			{
				return rotoTranslateScale((InputTypes.RotoTranslateScaleInfo) lastData, true);
			}
		}

		return null;
	}

	/// <summary>
	/// Change da override.
	/// </summary>
	protected virtual int? change(InputTypes.Event evt)
	{
		return null;
	}

	protected int cancelAsEnd;
	protected int changeAsRevert;
	protected int changeAsCancel;
	protected int changeAsEnd;
	protected int lastAction;
	protected object lastData;
}
