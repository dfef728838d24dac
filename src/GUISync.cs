using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/*! \brief Synchronizes the behaviours with a GUI state.
*/  
public class GUISync : MonoBehaviour {
    /// Automatically update the states when starting.
    public bool autoUpdateStates = true;
    /// Behaviours that are activated/deactivated.
    public MonoBehaviour[] behaviours;
    /// %GUI States to compare with.
    public GUIState[] states;
    /// Button to activate/deactivate.
    public MyButton button;
    /// Input of the button to activate/deactivate if active.
    public ButtonInput buttonInput;
    /// Make draggable the button.
    public bool draggable;
    /// Make clickable the button.
    public bool clickable;
    /// Unclick a clicked button when changing state to inactive (always for buttons with unclickFast true)?
    public bool unclick=true;
    /// Unclick a clicked button when changing state to inactive fast (inmediately)?
    public bool unclickFast;
    /// Do not use button.
    public bool skipButton;
    /// InputObjects to activate/deactivate.
    public InputObject[] inputObjects;
    /// Automatically find button and inputObjects.
    public bool autoInputObjects = true;
    /// ObjectViewerInfo to mark draggable or not.
    public ObjectViewerInfo info;
    /// Automatically find info.
    public bool autoInfo;
    /// Automatically find area actions.
    public bool addAreaActions;
    /// Automatically find area selectors.
    public bool addAreaSelectors;
    /// Sequence to disable all objects during tutorials.
    public Sequence sequence;
    /// AreaActions to activate/deactivate.
    public AreaActionBase[] areaActions;
    /// AreaSelectors to activate/deactivate.
    protected AreaSelector[] areaSelectors;
    /// Area types to activate/deactivate.
    public InputHighlighterButton.DraggingType[] areaTypes;
    /// Activate/deactivate area object instead of disabling it.
    public bool activeAreaObjects;
    /// Disable drop areas in an area action.
    public bool addCollidersWithAreas;
    /// Disable drop areas with an area action.
    protected DropArea[] colliders;
    /// Scene with the data.
    protected SwapScene scene;
    /// The state matches?
    public bool match {
        get;
        protected set;
    }
    /// Name of the data to get.
    public string gameDataString = "game";
    /// Awaked flag.
    protected bool awaked = false;
    /// Sequence calculation done?
    protected bool sequenceDone = false;
    /*! \brief Automatically finds states and buttons.
     */
    protected void Awake() {
        // Awake is also called from updateSync, so the flag keeps the lookups from running twice
        // when updateSync runs before Unity's own Awake.
        if (awaked)
            return;
        // Only fills states when the inspector array is empty; a filled array is kept as set.
        if (autoUpdateStates && states.Length == 0)
            states = GetComponents<GUIState>();
        if (!button && !skipButton)
            button = GetComponent<MyButton>();
        // The ButtonInput is looked up on the button's object, not on this one, so a button found
        // elsewhere brings its own input.
        if (button && !buttonInput)
            buttonInput = button.GetComponent<ButtonInput>();
        // With no InputObject found the array becomes empty rather than null, so the loop in
        // updateSync can run without a null check.
        if (autoInputObjects && inputObjects.Length == 0) {
            var input = GetComponent<InputObject>();
            if (input != null)
                inputObjects = new InputObject[] { input };
            else
                inputObjects = new InputObject[] {};
        }
        if (autoInfo)
            info = GetComponent<ObjectViewerInfo>();
        setupAreaActions();
        awaked = true;
    }
    public void setupAreaActions() {
        setupAreaActions(false);
    }
    /*! \brief Compares an AreaActionBase with the type filter.
     *  \param[in]  x  AreaActionBase to compare.
     */
    protected bool filterType(AreaActionBase x) {
        // Actions that ask to be skipped in enumerations are never collected, even if their type
        // is listed.
        if (x.skipInEnumerations)
            return false;
        foreach (var y in areaTypes) {
            if (y == x.type)
                return true;
        }
        return false;
    }
    /*! \brief Setup the tag actions.
     *  \param[in] fast InputMessages are updated (at start only).
     */
    public void setupAreaActions(bool fast) {
        // The sequence lookup runs only once; sequenceDone stays true afterwards even when no
        // Sequence was found.
        if (sequence == null && !sequenceDone) {
            var scene = SwapScene.GetScene(transform);
            // Falls back to the default scene when this transform belongs to none.
            if (scene == null)
                scene = SwapScene.GetScene(null);
            sequence = scene.GetComponentInChildren<Sequence>();
            if (sequence != null)
                sequence.updateTutorial();
        }
        sequenceDone = true;
        // Without a sequence, or while a tutorial runs, nothing is collected and areaActions keeps
        // its inspector value.
        if (sequence == null || sequence.tutorial)
            return;
        if (addAreaActions) {
            areaActions = GetComponentsInChildren<AreaActionBase>().Where( filterType ).ToArray();
            if (addCollidersWithAreas) {
                // Actions without a DropArea are dropped, so colliders holds only existing
                // components.
                colliders = areaActions.Select( x => x.GetComponent<DropArea>() ).Where( x => x != null).ToArray();
            }
        }
        if (addAreaSelectors) {
            areaSelectors = GetComponentsInChildren<AreaSelector>();
        }
        // The fast call comes from the one-frame-late coroutine and does not schedule another one,
        // which stops an endless repeat.
        if (!fast) {
            doLateSetup(); // Wait one cycle to update InputMessages
            // Before Awake the fields updateSync needs are not found yet, so the sync is left to
            // Start.
            if (awaked)
                updateSync();
        }
    }
    /*! \brief Wait one cycle to setup the area actions again.
     */
    protected void doLateSetup() {
        StartCoroutine( doLateSetupCoroutine() );
    }
    /*! \brief Coroutine for doLateSetup().
     */
    protected IEnumerator doLateSetupCoroutine() {
        // Waits one frame so InputMessages of the children exist before collecting again.
        yield return null;
        setupAreaActions(true);
    }
    /*! \brief Update the state of the objects
     */
    protected void Start() {
        updateSync();
    }
    /*! \brief Update the state of the objects.
     */
    public void updateSync()
    {
        Awake();
        // Unlike setupAreaActions this path assumes both the default scene and a Sequence exist.
        if (sequence == null && !sequenceDone) {
            sequence = SwapScene.GetScene(null).GetComponentInChildren<Sequence>();
            sequence.updateTutorial();
            setupAreaActions(true);
        }
        sequenceDone = true;
        if (sequence == null || sequence.tutorial)
            return;
        // A disabled component leaves every object in the state it was last given.
        if (!enabled)
            return;
        // With no states the element always matches; otherwise the first matching state wins.
        match = states.Length == 0;
        bool mClickable = clickable;
        bool mDraggable = draggable;
        // Draggable objects of every state are cleared first, so only the matching state's objects
        // end up draggable.
        foreach (var x in states) {
            foreach (var y in x.draggableObjects) {
                y.draggable = false;
            }
        }
        foreach(var x in states) {
            if (x.match()) {
                foreach (var y in x.draggableObjects) {
                    y.draggable = true;
                }
                match = true;
                // A state only overrides click or drag when its change flag is set; otherwise the
                // inspector values apply.
                mClickable = x.changeClick ? x.clickable : mClickable;
                mDraggable = x.changeDrag ? x.draggable : mDraggable;
                break;
            }
        }
        if (info != null)
            info.draggable = match;
        BroadcastMessage("syncMatch", match, SendMessageOptions.DontRequireReceiver);
        foreach (var x in behaviours) {
            x.enabled = match;
        }
        foreach (var x in areaActions) {
            // activeAreaObjects switches the area itself instead of the component.
            if (activeAreaObjects)
                x.activedArea = match;
            else
                x.enabled = match;
        }
        if (activeAreaObjects && addCollidersWithAreas && colliders != null) {
            foreach (var x in colliders) {
                x.enabled = match;
            }
        }
        if (addAreaSelectors && areaSelectors != null) {
            foreach (var x in areaSelectors) {
                x.enabled = match;
            }
        }
        foreach (var x in inputObjects) {
            x.enabled = match;
        }
        if (button != null) {
            if (match) {
                button.setActive();
            } else {
                button.setInactive();
            }
            if (buttonInput != null) {
                // An inactive button is never clickable or draggable, whatever the flags say.
                buttonInput.clickable = match && mClickable;
                buttonInput.draggable = match && mDraggable;

                buttonInput.setupActions();
                // A clicked button is released here even when it stays active, as long as unclick
                // is set.
                if (buttonInput.clicked && unclick) {
                    if (unclickFast) {
                        buttonInput.clicked = false;
                    }
                    else {
                        ((TouchGesture.ITouchGesture) buttonInput).act();
                    }
                }
            }
        }
    }
}
