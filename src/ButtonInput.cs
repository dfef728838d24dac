/*
 * Drives a MyButton from DragGesture and TouchGesture callbacks. A tap selects or toggles the
 * button through forceClick. A drag moves the button by the gesture delta while optional inputs
 * stay locked. Outcomes reach ancestors through SendMessageUpwards as ButtonClicked,
 * ButtonDragging, ButtonContinueDragging and ButtonDragged. An ObjectViewer on the same object
 * that is not draggable turns a drag into an error sound and an ignored gesture.
 */
using UnityEngine;

[RequireComponent (typeof (MyButton))]
public class ButtonInput : MonoBehaviour,
    DragGesture.IDragGesture, TouchGesture.ITouchGesture {
    public bool draggable = true;
    public bool clickable = false;
    public bool deselectOthers = true;
    public bool selectOnClick = true;
    public bool selectOnDrag = false;
    public bool clicked = false;
    public bool deselectable = false;
    public bool unclickedOnClick = false;
    public bool unclickedOnDrag = false;
    public bool sendDeactivations = false;
    public bool doNotDragIfSelected = false;

    public bool respondsOnClicks = true;
    public bool respondsOnDrags = true;
    public bool playAudio = true;
    public bool canSetupDrag = true;
    public bool canSetupTouch = true;

    public DragGesture dragGesture;
    public TouchGesture touchGesture;
    public AudioSource errorSound;

    public InputSpecialization inputToLock;
    public InputObject inputObjectToLock;
    
    protected MyButton button;
    protected Vector2 startingButtonPosition;
    protected ObjectViewer viewer;
    /// <summary>
    /// Set at drag start and cleared only at stop, so the whole gesture is ignored.
    /// </summary>
    protected bool skipCurrentDrag = false;
    /// <summary>
    /// The clicked value at drag start, restored at drag end unless selectOnDrag or a skip flag is
    /// set.
    /// </summary>
    protected bool draggedSelected = false;
    protected AudioSource audio;

    /// <summary>
    /// Either flag, if set during a drag, keeps whatever selection state the drag produced; both
    /// are cleared at every drag end.
    /// </summary>
    [HideInInspector]
    public bool skipNextDeselect = false;
    [HideInInspector]
    public bool skipNextDeselect2 = false;

    [HideInInspector]
    public bool inDrag = false;

    void TouchGesture.ITouchGesture.act() {
        if (!clickable) {
            return;
        }
        if (!respondsOnClicks) {
            return;
        }
        // false selects the full toggle path in forceClick, with icon and audio.
        forceClick(false);
    }
    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
        if (!draggable) {
            return;
        }
        if (!respondsOnDrags) {
            return;
        }
        if (doNotDragIfSelected && clicked) {
            return;
        }
        if (info.start) {
            // The locks are taken at start and released at stop on both the skipped and the normal
            // path.
            if (inputToLock != null) {
                inputToLock.locked = true;
            }
            if (inputObjectToLock != null) {
                inputObjectToLock.locked = true;
            }
            draggedSelected = clicked;
            if (viewer && !viewer.draggable) {
                skipCurrentDrag = true;
                if (errorSound) {
                    errorSound.Play();
                }
            }
            if (!skipCurrentDrag) {
                startingButtonPosition = button.position;
                button.startDrag();
            }
            inDrag = true;
        }
        if (skipCurrentDrag) {
            if (info.stop) {
                skipCurrentDrag = false;
                inDrag = false;
                if (inputToLock != null) {
                    inputToLock.locked = false;
                }
                if (inputObjectToLock != null) {
                    inputObjectToLock.locked = false;
                }
            }
            return;
        }
        Vector2 drag = info.delta;
        button.position = startingButtonPosition + drag;
        // The icon shows pressed only on the stop frame, unless unclickedOnClick is set; the
        // restore below may then overwrite it.
        button.pressIcon(unclickedOnClick ? false : info.stop);
        MyButton.DragInfo dragInfo = new MyButton.DragInfo();
        dragInfo.button = button.gameObject;
        dragInfo.position = startingButtonPosition + drag;
        SendMessageUpwards("ButtonContinueDragging", dragInfo, SendMessageOptions.DontRequireReceiver);
        if (info.stop) {
            if (inputToLock != null) {
                inputToLock.locked = false;
            }
            if (inputObjectToLock != null) {
                inputObjectToLock.locked = false;
            }
            button.stopDrag();
            if (deselectOthers) {
                SendMessageUpwards("ButtonDragged", dragInfo, SendMessageOptions.DontRequireReceiver);
            }
            // Without selectOnDrag, the selection from before the drag is put back.
            if (!selectOnDrag && !skipNextDeselect && !skipNextDeselect2) {
                clicked = draggedSelected;
                button.pressIcon(draggedSelected);
            }
            skipNextDeselect = false;
            skipNextDeselect2 = false;
        } else if (info.start) {
            SendMessageUpwards("ButtonDragging", dragInfo, SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// The DragGesture's enabled state follows draggable. The TouchGesture is only switched on here
    /// when clickable and is otherwise left as it is.
    /// </summary>
    public void setupActions() {
        if (canSetupDrag) {
            DragGesture drag = dragGesture ? dragGesture : GetComponent<DragGesture>();
            if (drag != null) {
                drag.enabled = draggable;
            }
        }
        if (canSetupTouch) {
            TouchGesture touch = touchGesture ? touchGesture : GetComponent<TouchGesture>();
            if (clickable) {
                touch.enabled = clickable;
            }
        }
    }
    protected void Awake() {
        button = GetComponent<MyButton>();
        viewer = GetComponent<ObjectViewer>();
        audio = GetComponent<AudioSource>();
        setupActions();
    }
    public void unselect() {
        clicked = false;
        button.pressIcon(false);
    }
    public void selectAndClick() {
        clicked = true;
        button.pressIcon(true);
    }
    /// <summary>
    /// The default simple form skips the state change, icon and audio and only sends ButtonClicked.
    /// The full form uses the same toggle rule as a tap. ButtonClicked is sent when the button was
    /// not clicked before, or always with sendDeactivations. Audio plays only when the clicked
    /// state actually changed.
    /// </summary>
    public void forceClick(bool simple = true) {
        bool wasClicked = clicked;
        bool play = false;
        if (selectOnClick || wasClicked) {
            if (!simple) {
                clicked = unclickedOnClick ? false : deselectable ? !clicked : true;
                if (audio != null && playAudio && clicked != wasClicked) {
                    play = true;
                }
                button.pressIcon(clicked);
            }
        }
        if (!wasClicked || sendDeactivations) {
            SendMessageUpwards("ButtonClicked", button.gameObject, SendMessageOptions.DontRequireReceiver);
        }
        if (play) {
            Invoke("audioPlay", 0.0f);
        }
    }
    protected void audioPlay() {
        audio.Play();
    }
}
