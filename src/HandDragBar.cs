using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUITexture))]
public abstract class HandMovements : MonoBehaviour {
    /*! \brief Load the texture.
    */
    protected void loadHand(Texture hand) {
        GetComponent<GUITexture>().texture = hand;
    }
    /*! \brief Stops the coroutines, disables the GUITexture.
    */
    public virtual void stopAnimation() {
        StopAllCoroutines();
        visible = false;
    }
    /*! \brief Stops the animation and starts the coroutine moveHand().
    */
    public virtual void startAnimation() {
        stopAnimation();
        StartCoroutine("moveHand");
    }
    /*! \brief Main coroutine. Must be implemented. Will be called by startAnimation().
    */
    protected abstract IEnumerator moveHand();
    /*! \brief Returns or changes changes the state of the GUITexture.
    */
    public bool visible {
        get {
            return GetComponent<GUITexture>().enabled;
        }
        set {
            GetComponent<GUITexture>().enabled = value;
        }
    }
    /*! \brief Returns or changes changes the screen position of the GUITexture.
    */
    public Vector2 position {
        get {
            // Converts viewport coordinates (0 to 1) to pixels, and the setter converts back
            // keeping z.
            return new Vector2(transform.position.x*(float) Screen.width, transform.position.y * (float) Screen.height);
        }
        set {
            Vector3 pos;
            pos.x = value.x / (float) Screen.width;
            pos.y = value.y / (float) Screen.height;
            pos.z = transform.position.z;
            transform.position = pos;
        }
    }
    /*! \brief This delegate is evaluated in doMove() along the specified time to give the positions.
    */
    protected delegate Vector2 MovementAction(float t);
    /*! \brief Given a delegate of type MovementAction, sets the position of the GUITexture during 'time' seconds.
    */
    protected IEnumerator doMove(MovementAction action, float time) {
        var startTime = Time.time;
        float t = 0;
        while (true) {
            position = action(t);
            yield return null;
            // t is measured after the frame, and the last step sets exactly 1 so the hand always
            // ends on the stop point.
            t = (Time.time - startTime) / time;
            if (t > 1) {
                position = action(1);
                break;
            }
        }
    }
    /*! \brief Starts the coroutine doMove().
    */
    protected Coroutine move(MovementAction action, float time) {
        return StartCoroutine( doMove(action, time) );
    }
    /*! \brief Waits certain amount of time.
    */
    protected IEnumerator doWait(float time) {
        yield return new WaitForSeconds(time);
    }
    /*! \brief Starts the coroutine doWait().
    */
    protected Coroutine wait(float time) {
        return StartCoroutine( doWait(time) );
    }
    /*! \brief Returns a MovementAction to do a linear movement.
    */
    protected MovementAction linearMovement(Vector2 start, Vector2 stop) {
        return delegate(float t) {
            return Vector2.Lerp(start, stop, t);
        };
    }
}
/*! \brief Does a linear movement along a drag bar.
 */
public class HandDragBar : HandMovements {
    /// Times.
    public float firstWait = 0.2f, transitionTime = 2f, secondWait = 0.2f, hiddenWait = 0.2f, startingHidden = 0.1f;
    /// Displacement.
    public float displacement = 0.25f, endDisplacement = -1;
    /// Drag bar attached
    public BarDragInfo bar;
    /// Hide when dragging bar.
    public bool hideWhenDragBar;
    /// Hidden by touches.
    [HideInInspector]
    public bool hidden = false;
    /// Sent signal to the bar.
    public bool signalExpansion;
    /// Input that disables if the bar is expanded.
    public InputObject inputObject; 
    /// Texture of the hand.
    public Texture baseTexture;
    /// Last expansion of the bar.
    protected float lastExpansion;
    
    /// Caller sequence.
    public SequenceExpandBar caller;
    protected void Start() {
        // A negative endDisplacement means it mirrors displacement.
        if (endDisplacement < 0)
            endDisplacement = displacement;
    }
    protected Vector2 getPoint(bool starting) {
        var area = bar.area;
        float x = area.x + area.width / 2f;
        float y;
        // The start measures displacement from the top of the area and the end from the bottom, so
        // the hand moves along the bar.
        if (starting)
            y = area.y + area.height * (1 - displacement);
        else
            y = area.y + area.height * endDisplacement;
        return new Vector2(x, y);
    }
    protected override IEnumerator moveHand() {
        if (hideWhenDragBar)
            enabled = true;
        if (signalExpansion)
            bar.receiver = this;
        if (inputObject != null)
            inputObject.enabled = true;
        var start = getPoint(true);
        var stop = getPoint(false);
        loadHand(baseTexture);
        yield return wait(startingHidden);
        // Loops until stopped: show, wait, slide, wait, hide, wait.
        while (true) {
            this.position = start;
            visible = true;
            yield return wait(firstWait);
            yield return move(linearMovement(start, stop), transitionTime);
            yield return wait(secondWait);
            visible = false;
            yield return wait(hiddenWait);
        }
    }
    protected void Update() {
        // Any touch or any change of the bar's expansion hides the hand; it restarts once both
        // stop.
        bool doStop = Input.touchCount != 0;
        bool doReset = bar.expansion != lastExpansion;
        lastExpansion = bar.expansion;
        if (doStop || doReset) {
            if (!hidden) {
                StopAllCoroutines();
                visible = false;
            }
            hidden = true;
        }
        else if (hidden) {
            hidden = false;
            // Restarting replays from the start point rather than resuming the previous movement.
            StartCoroutine( moveHand() );
        }
    }
    protected void barExpansion(bool expanded) {
        if (bar.receiver == null)
            return;
        // Only the hand that registered itself as receiver reacts to the bar's signal.
        if (bar.receiver.GetInstanceID() != GetInstanceID())
            return ;
        // Collapsing is ignored; only a full expansion ends the hint.
        if (! expanded)
            return;
        bar.receiver = null;
        if (inputObject != null)
            inputObject.enabled = false;
        if (caller != null)
            caller.ended = true;
    }
    public override void stopAnimation() {
        base.stopAnimation();
        enabled = false;
        // Marks the expansion as 1 so a bar at 1 is not taken as a change on the next Update.
        lastExpansion = 1f;
    }
}
