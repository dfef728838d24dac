using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icon that must be dragged with exactly one finger and dropped onto its DropArea; the result is
/// sent to the parent as a DragAction.
/// </summary>
public class DraggableIcon : Icon
{
	public DropArea dropArea;
	
	protected DIMultitouchEvent evt; // we can't declare these directly
	
	public DraggableIcon ()
	{
		base_evt = evt = new DIMultitouchEvent(this); // we can declare them this way, though...
	}
	
	public override void doAction( Action action ) {
		SendMessage("DragAction", action, SendMessageOptions.DontRequireReceiver);
	}

	public override void exitAction() {				
		SendMessage("ExitDragAction", this, SendMessageOptions.DontRequireReceiver);		
	}
	
	protected void Awake()
	{					
		base.Awake();
		texture.texture = normal;
		setSize(normal.width, normal.height);
		
		// Falls back to a DropArea in the children, then to one among the siblings' children under
		// the parent.
		if (dropArea == null)
		{
			dropArea = GetComponentInChildren<DropArea>();
			if (dropArea == null)
			{
				dropArea = transform.parent.GetComponentInChildren<DropArea>();
			}
		}
	}
	
	//! @class DragAction
	//! @brief Represents the an interaction occurring when an Icon is dragged.
	//! This extends the base Icon Action class with a way to store a pointer to a DropArea, enabling the Icon to be drag
	public class DragAction : Icon.Action {
		public DropArea area; // the DropArea associated with the current drag.
				
		//! Constructor for DragAction
		/*!
			@param i A pointer to the parent Icon.
			@param a A pointer to the DropArea.
		*/
		public DragAction(DraggableIcon i, DropArea a = null): base(i) {
			area = a;
		}
	}
	
	public class DIMultitouchEvent : MultitouchEvent
	{
		protected DraggableIcon icon;
		protected int touchNumber; // the id of the touch that triggered the event.
		protected bool correctTouchNumber; // Tracks whether the last TouchDown created a clean (i.e. first) touch, or an extra(i.e. multitouch) one.
		
		protected Vector2 partialDrag;
		
		public DIMultitouchEvent(DraggableIcon di): base(true, 1) {
			icon = di;
			correctTouchNumber = true;
		}
	
		/// <summary>
		/// Background listener: decides whether a single, clean touch started on the icon and has
		/// moved far enough to become an active drag.
		/// </summary>
		public override void listenEvent(int? i)
		{
			maybeActive = false;
			// A frame with no touches clears the multitouch flag; any later problem sets it again
			// until every finger is lifted.
			if (parent.touchCount == 0) // in the last event, no touches were detected.
			{
				correctTouchNumber = true;
			}

			if (!isEnabled() || isActive) // we're busy, so fuck this event
			{
				correctTouchNumber = false;
			}
			if (parent.touchCount > 1) // there's an extra finger on the screen, so we're in reality not touching the icon
			{
				correctTouchNumber = false;
			}
			if (!completeRelease) // there was a cancel, so we ignore the current touches.
			{
				correctTouchNumber = false;
			}

			if (parent.touchCount != 1 || !correctTouchNumber) // there's a problem with the multitouch
			{
				icon.partiallyActive = false;
				return;
			}
			
			if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) // the last event was about closing a touch event, not about touch detection
			{
				return;
			}
			
			
			SelsaNiaMultitouch.InfoTouch touch = new SelsaNiaMultitouch.InfoTouch();
			
			// With exactly one touch this loop picks up that touch and its id.
			foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> t in parent.touches) {
  				touch = t.Value;
				touchNumber = t.Key;
			}			
			
			// we compute the area.
			float minX = (icon.transform.position.x - (icon.transform.lossyScale.x * 0.5f)) * Screen.width - 20f;
			float minY = (icon.transform.position.y - (icon.transform.lossyScale.y * 0.5f)) * Screen.height - 20f;
			
			float maxX = (icon.transform.lossyScale.x) * Screen.width + 2.0f * 10.0f;
			float maxY = (icon.transform.lossyScale.y) * Screen.height + 2.0f * 10.0f;
			

			Rect area = new Rect(	minX, 
									minY, // this is the start position
									maxX,
									maxY // this is the width and height
							);
			if (!area.Contains(touch.start)) // the touch starts outside the icon
			{
				return;
			}
			
			icon.partiallyActive = true;
			maybeActive = true;
			
			// If dragging, sets the icon to isActive.
			if (touch.totalDrag.sqrMagnitude <  16f)
			{
				return;
			}

			partialDrag = new Vector2(Mathf.Clamp(touch.totalDrag.x, -4.0f, 4.0f), Mathf.Clamp(touch.totalDrag.y, -4.0f, 4.0f));

			maybeActive = false;
			shouldBeActive = true;
		}
		
		public override void listenEventActive(int? i)
		{	
			if (!isConfirmed)
			{
				isConfirmed = true;
				icon.pressed = true;
				icon.texture.texture = icon.touched;
				icon.activate(true);
			}	
			
			if (!isEnabled()) // something was dropped in the scene
			{
				cancel(false);
				return;
			}

			
			// On an End or Cancel event the lifting finger is no longer counted, so it is added
			// back to check for a single touch.
			int usableTouches = parent.touchCount;
			
			if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) // once again, the last event was not about touch detection.
			{
				usableTouches += 1;
			}
			
			if (usableTouches != 1) // there's a problem with the multitouch
			{
				cancel(false);
				return;
			}
			
			// Only events for the touch that started the drag move the icon.
			if (!i.HasValue || i.Value != touchNumber) // this is not the touch we needed.
			{
				return;
			}
			
			Vector2 correction = parent.touches[touchNumber].totalDrag - partialDrag;
			
			Vector3 g = 	icon.transform.lossyScale;
			Vector3 l =		icon.transform.localScale;
						
			// Ratio between world and local scale, which turns the pixel drag back into the icon's
			// own units.
			Vector2 scale = new Vector2(g.x/l.x, g.y/l.y);

			Vector2 newCorrection = new Vector2(correction.x/scale.x, correction.y/scale.y);
			
			Vector2 position = newCorrection + new Vector2(icon.startX * Screen.width, icon.startY * Screen.height);
			
			icon.setPosition(position);

			if (parent.lastEvent == SelsaNiaMultitouch.eventType.End) // we stopped touching the screen, so the drag action is over.
			{
				
				// if we dropped the icon in the correct area, the action is to be accepted.
				DropArea area = icon.dropArea.drop(parent.touches[touchNumber].pos);
				if (area == null)
				{
					cancel(false);
					return;
				}
				
				// we set the parameters accordingly - to subside.
				
				icon.pressed = false;
				icon.texture.texture = icon.normal;
				isEnded = true;
				icon.deactivate();
				icon.partiallyActive = false;
				icon.parent.doAction(new DraggableIcon.DragAction(icon, area));
			}
			else if (parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel) // touch was cancelled, so we reject the action.
			{
				cancel(false);
			}
		}
		
		public override bool cancel(bool force)
		{
			bool r = base.cancel(force);
			
			icon.pressed = false;
			icon.texture.texture = icon.normal;
			icon.deactivate();
			icon.partiallyActive = false;
			// Every cancel tells the parent with a DragAction whose area is null.
			icon.parent.doAction(new DraggableIcon.DragAction(icon));
			
			return r;
		}	
		
		public override void register(SelsaNiaMultitouch multitouch)
		{
			base.register(multitouch);
			parent.EventDelegatePartialBackground += listenEvent;
		}
		public override void unregister()
		{
			base.unregister();
			parent.EventDelegatePartialBackground -= listenEvent;
		}
	}
}
