/*
 * Adapts area-based input to a MyButton. Touches and drags inside the button's area toggle its
 * pressed state or move it. Results are reported upwards with SendMessageUpwards as ButtonClicked,
 * ButtonDragging, ButtonContinueDragging and ButtonDragged. setupActions decides from draggable
 * and clickable which input kinds the filter accepts.
 */
using UnityEngine;
[RequireComponent (typeof (MyButton))]
public class ButtonDragInput : InputControllerArea {
    public bool draggable = true;
    public bool clickable = false;
    public bool deselectOthers = true;
    public bool selectOnClick = true;
    public bool clicked = false;
    public bool deselectable = false;
    public bool unclickedOnClick = false;
    public bool unclickedOnDrag = false;
    
    protected MyButton button;
    protected Vector2 startingButtonPosition;
    
    /// <summary>
    /// Rebuilds the filter from scratch, so it must be called again after draggable or clickable
    /// change.
    /// </summary>
    public void setupActions() {
        _filter = InputTypes.Utilities | InputTypes.TouchEvent;
        if (draggable) {
            _filter |= InputTypes.Drags;
        }
        if (clickable) {
            _filter |= InputTypes.Touches;
        }
    }
    protected void Awake() {
        base.Awake();
        button = GetComponent<MyButton>();
        _filter = InputTypes.Utilities | InputTypes.TouchEvent;
        setupActions();
    }
    protected override bool inArea(Vector2 point) {
        return button.area.Contains(point);
    }
    public void unselect() {
        clicked = false;
        button.pressIcon(false);
    }

    /// <summary>
    /// Only the end of a touch acts. The new state is false when unclickedOnClick, flipped when
    /// deselectable, and true otherwise. ButtonClicked goes out only if the button was not already
    /// clicked, so tapping a selected deselectable button clears it silently.
    /// </summary>
    protected override int? touch(InputTypes.TouchInfo info, bool end) {
        if (!end) {
            return 0;
        }
        bool wasClicked = clicked;
        if (selectOnClick || wasClicked) {
            clicked = unclickedOnClick ? false : deselectable ? !clicked : true;
            button.pressIcon(clicked);
        }
        if (!wasClicked) {
            SendMessageUpwards("ButtonClicked", button.gameObject, SendMessageOptions.DontRequireReceiver);
        } 
        return 0;
    }
    /// <summary>
    /// The first call of a drag records the start position and begins the drag; after that the
    /// button follows start plus delta. Start (100, 50) with delta (20, -10) gives (120, 40).
    /// ButtonDragging is sent only on that first call and ButtonDragged only at the end, both only
    /// with deselectOthers.
    /// </summary>
    protected override int? drag(InputTypes.DragInfo info, bool end) {
        if (!inDragAction) {
            startingButtonPosition = button.position;
            button.startDrag();
        }
        button.position = startingButtonPosition + info.delta;
        button.pressIcon(unclickedOnClick ? false : !end);
        MyButton.DragInfo dragInfo = new MyButton.DragInfo();
        dragInfo.button = button.gameObject;
        dragInfo.position = startingButtonPosition + info.delta;
        SendMessageUpwards("ButtonContinueDragging", dragInfo, SendMessageOptions.DontRequireReceiver);
        if (end) {
            button.stopDrag();
            if (deselectOthers) {
                SendMessageUpwards("ButtonDragged", dragInfo, SendMessageOptions.DontRequireReceiver);
            }
        } else if (!inDragAction && deselectOthers) {
            SendMessageUpwards("ButtonDragging", dragInfo, SendMessageOptions.DontRequireReceiver);
        }
        return 0;
    }
}
