/*
 * Makes an icon act as a tap toggle for a nested draggable group. The nested event class watches
 * single-finger taps on the icon's screen rectangle and flips the icon's active state when a tap
 * ends without dragging more than 20 pixels. Activation sets the expanded flag, and Update drives
 * the attached state machine to show or hide so that it matches the flag. Size changes recompute
 * the state machine's layout from the enclosing panel's icon size and spacing. close reports a
 * CloseAction to the panel and then deactivates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DraggableInputStateMachine))]
public class ExpandibleIcon : Icon
{
    public class EIMultitouchEvent : MultitouchEvent
    {
        
        protected ExpandibleIcon icon;
        /// <summary>
        /// A latch: once any check fails it stays false until every finger is lifted.
        /// </summary>
        protected bool correctTouch;
        /// <summary>
        /// The dictionary key of the tracked touch, looked up again in listenEventActive.
        /// </summary>
        protected int touchNumber;

        /// <summary>
        /// The event starts enabled and with priority 1.
        /// </summary>
        public EIMultitouchEvent(ExpandibleIcon ei) : base(true, 1) {
            icon = ei;
            correctTouch = true;
        }

        public override void listenEvent(int? i)
        {
            // The latch is re-armed only when no fingers are down, so a gesture that was
            // disqualified once stays disqualified until full release.
            if (parent.touchCount == 0)
            {
                correctTouch = true;
            }

            if (!isEnabled() || isActive)
            {
                correctTouch = false;
            }

            if(parent.touchCount>1)
            {
                correctTouch = false;
            }
            if(!completeRelease)
            {
                correctTouch = false;
            }
            if(!(parent.touchCount == 1 && correctTouch))
            {
                return;
            }
            if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
            {
                return;
            }
            SelsaNiaMultitouch.InfoTouch info = new SelsaNiaMultitouch.InfoTouch();
            // The loop keeps the last entry; the checks above ensure exactly one touch, so this is
            // that touch.
            foreach (KeyValuePair<int, SelsaNiaMultitouch.InfoTouch> touch in (parent.touches))
            {
                info = touch.Value;
                touchNumber = touch.Key;
            }
            float top, left, width, height;
            // Position and lossyScale are normalized screen units, converted here to pixels.
            // Example: x 0.5, scale x 0.1, width 800 gives left = (0.5 - 0.05) * 800 - 20 = 340
            // and width = 80 + 20 = 100.
            left = (icon.transform.position.x - icon.transform.lossyScale.x / 2)*Screen.width - 20;
            top = (icon.transform.position.y - icon.transform.lossyScale.y / 2)*Screen.height - 20;
            width = icon.transform.lossyScale.x * Screen.width+20;
            height = icon.transform.lossyScale.y * Screen.height+20;
            Rect iconRect = new Rect(left, top, width, height);
            // A squared drag of 400 is 20 pixels; a longer movement counts as a drag, not a tap,
            // and the latch is cleared for the rest of the gesture.
            if (info.totalDrag.sqrMagnitude>400)
            {
                correctTouch = false;
                return;
            }
            if(!iconRect.Contains(info.start))
            {
                return;
            }
            // Asks the multitouch system to activate this event and marks the icon partially
            // active, which holds off the panel's auto-hide timer.
            shouldBeActive = true;
            icon.partiallyActive = true;
        }

        public override void listenEventActive(int? i)
        {            
            // If the event was disabled during the gesture, the toggle is applied at once and the
            // gesture is cancelled.
            if (!isEnabled())
            {
                
                    icon.activate(!icon.isActive());
                 cancel(false);
                return;
            }
            // On the first active call, the icon shows the texture it would have after toggling,
            // as feedback.
            if (!isConfirmed)
            {
                isConfirmed = true;
                if (!icon.isActive())
                {
                    icon.texture.texture = icon.touched;
                }
                else
                {
                    icon.texture.texture = icon.normal;
                }
            }
            // On End or Cancel the lifted finger is no longer counted, so one is added back; a
            // one-finger tap that just ended still yields 1.
            int usableTouches = parent.touchCount;
            if (parent.lastEvent == SelsaNiaMultitouch.eventType.End || parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
            {
                usableTouches += 1;
            }

            if(usableTouches != 1)
            {
                cancel(false);
                return;
            }

            SelsaNiaMultitouch.InfoTouch info;
            // The tracked touch may already be gone from the dictionary, which also cancels the
            // tap.
            try
            {
                info = parent.touches[touchNumber];
            }
            catch (KeyNotFoundException)
            {
                cancel(false);
                return;
            }
            if(info.totalDrag.sqrMagnitude > 400)
            {
                cancel(false);
                return;
            }
            // Lifting the finger completes the tap: the active state is toggled and the event is
            // ended instead of cancelled.
            if (parent.lastEvent == SelsaNiaMultitouch.eventType.End)
            {
                
                    icon.activate(!icon.isActive());
                
                isEnded = true;
                icon.partiallyActive = false;
                return;
            }
            if (parent.lastEvent == SelsaNiaMultitouch.eventType.Cancel)
            {
                cancel(false);            
                return;
            }
            
        }

        public override bool cancel(bool force = false)
        {
            bool res;
            res = base.cancel(force);
            // Restores the texture that matches the real active state, undoing the preview set in
            // listenEventActive.
            if (icon.isActive())
            {
                icon.texture.texture = icon.touched;
            }
            else
            {
                icon.texture.texture = icon.normal;
            }
            icon.partiallyActive = false;
            return res;
        }


        public override void register(SelsaNiaMultitouch multitouch)
        {
            // Besides subscribing to partial background events, every icon of the state machine is
            // resized; on ExpandibleIcon this also triggers refreshSize.
            base.register(multitouch);
            parent.EventDelegatePartialBackground += listenEvent;
            DraggableInputStateMachine sm = icon.GetComponent<DraggableInputStateMachine>();
            foreach(Icon i in sm.icons)
            {
                i.setSize(new Vector2(1, 1));                
            }
        }

        public override void unregister()
        {
            base.unregister();
            // Mirrors the subscription made in register.
            parent.EventDelegatePartialBackground -= listenEvent;

        }
    }
    public class CloseAction : Icon.Action
    {
        public CloseAction(Icon icon) : base(icon) { }
    }



    protected DraggableInputStateMachine sm;
    protected EIMultitouchEvent evt;
    protected bool expanded;

    public ExpandibleIcon() : base()
    {
        // The same event object is stored in base_evt, so Icon's enable, disable and isEnabled
        // operate on it.
        base_evt = evt = new EIMultitouchEvent(this);
    }

    protected void Awake()
    {
        base.Awake();
        // The icon starts collapsed, with the normal texture, and is sized to that texture's pixel
        // dimensions.
        expanded = false;
        texture.texture = normal;
        setSize(normal.width, normal.height);        
    }

    public bool isExpanded()
    {
        return expanded;
    }

    /// <summary>
    /// Expand this icon, show all the siblings and the children
    /// </summary>
    public virtual void expand(bool exp = true)
    {
        expanded = exp;
    }

    /// <summary>
    /// Contract this icon, hide all the siblings and the children 
    /// </summary>
    public void contract()
    {
        expand(false);
    }

    /// <summary>
    /// The base only notifies the parent when the state changes, but the expanded flag and texture
    /// are set on every call.
    /// </summary>
    public override void activate(bool b=true)
    {
        base.activate(b);
        expand(b);
        texture.texture = b?touched:normal;
    }
       
    protected void refreshSize()
    {
        // Every direct child carrying an Icon counts as one slot in the column.
        sm = GetComponent<DraggableInputStateMachine>();
        sm.iconsPerColumn = 0;
        foreach(Transform child in transform)
        {
            Icon p = child.GetComponent<Icon>();
            if(p!=null)
            {
                sm.iconsPerColumn++;
            }
        }
        IconPannel pannel = DraggableInputStateMachine.getPannel(sm.transform);
        DraggableInputStateMachine parentPannel = pannel.GetComponent<DraggableInputStateMachine>();
        float rapport = 1;
        // When this group and the panel differ in orientation, lengths are converted by the screen
        // aspect ratio. Example: 1600x900 with a horizontal group under a vertical panel gives
        // 1600/900 ≈ 1.78, inverted to 0.5625.
        if (parentPannel.horizontal!=sm.horizontal)
        {
            rapport = (float)Screen.width / (float)Screen.height;
            if(sm.horizontal)
            {
                rapport = 1 / rapport;
            }
        }
        float size = sm.horizontal ? pannel.IconSizeX : pannel.IconSizeY;
        float screensize = sm.horizontal ? Screen.width : Screen.height;
        sm.leftSpace = 0;
        sm.horizontalInnerSpace = 0;
        // Starts half a slot in: half of the scaled separator plus one normalized icon size.
        sm.initialSpace = ((pannel.SeparatorSpace())*rapport + size / screensize) / 2;
        sm.lenghtColumn = pannel.DraggableSize(sm.iconsPerColumn)*rapport;
    }

    public override void setSize(float x, float y)
    {
        base.setSize(x, y);
        refreshSize();
    }

    public override void setSize(Vector2 vector)
    {
        base.setSize(vector);
        refreshSize();
    }
    /// <summary>
    /// Update this instance.
    /// </summary>
    protected void Update()
    {
        base.Update();
        // Only the Hidden and Draggable states are synced to the expanded flag; any other state is
        // left alone.
        Type state = sm.automata.currentState.GetType();
        if (state == typeof(DraggableInputStateMachine.DraggableInputAutomata.Hidden))
        {
            if (expanded)
            {
                DraggableInputStateMachine.DraggableInputAutomata.Hidden hidden = sm.automata.currentState as DraggableInputStateMachine.DraggableInputAutomata.Hidden;
                hidden.show();
            }
        }else if(state == typeof(DraggableInputStateMachine.DraggableInputAutomata.Draggable))
        {
            if (!expanded)
            {
                DraggableInputStateMachine.DraggableInputAutomata.Draggable draggable = sm.automata.currentState as DraggableInputStateMachine.DraggableInputAutomata.Draggable;
                draggable.hideAct();
            }
        }
    }

    public override void close()
    {
        IconPannel pannel = DraggableInputStateMachine.getPannel(sm.transform);
        pannel.doAction(new CloseAction(this));
        deactivate();
    }
}
