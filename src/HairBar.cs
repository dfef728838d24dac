/*
 * Shows a swipeable strip of hair icons for a baby character. Each HairIcon resolves, once, the
 * first of its infos that fits the bar's setups. Icons without a match are hidden, and the rest
 * are laid out xDistance apart. Opening and closing run a fade coroutine that holds inputs off and
 * registers the bar on the back stack, and on close it deactivates the object. Tapping an icon
 * changes the character's hair and refreshes every icon's owned and current state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

[RequireComponent(typeof(Image))] 
public class HairIcon : MonoBehaviour, TouchGesture.ITouchGesture {
    public GameObject checkedObject;
    public ObjectViewerInfo[] infos;
    public Color normalColor = Color.white;
    public Color disabledColor = Color.gray;
    protected bool sampled = false;
    protected ObjectViewerInfo currentInfo;
    protected bool _activated = false;
    protected bool _activable = false;
    protected Image image;
    protected HairBar hairBar;
    protected int currentHair;
    /// <summary>
    /// Setting activated to true also raises the activable flag, without recolouring. Input stays
    /// on only for owned icons that are not the current hair.
    /// </summary>
    public bool activated {
        get {
            return _activated;
        }
        protected set {
            _activated = value;
            if (value)
                _activable = true;
            checkedObject.SetActive(value);
            GetComponent<InputObject>().enabled = _activable && !_activated;
        }
    }
	public bool activable {
        get {
            return _activable;
        }
        protected set {
            _activable = value;
            // The colour is swapped but its alpha is kept, so a running fade is not undone.
            Color newColor = value ? normalColor : disabledColor;
            newColor.a = image.color.a;
            image.color = newColor;
            GetComponent<InputObject>().enabled = _activable && !_activated;
        }
    }
    protected void setup() {
        if (image == null) {
            image = GetComponent<Image>();
            hairBar = GetComponentInParent<HairBar>();
        }
    }
    protected ObjectViewerInfo getCurrentInfo() {
        setup();
        // The search runs only once. A null result is cached as well, and later calls return it
        // without searching again.
        if (sampled)
            return currentInfo;
        sampled = true;
        foreach(var x in infos) {
            if (x.canBeHair(hairBar.setups) != null) {
                currentInfo = x;
                return x;
            }
        }
        return null;
    }
    public bool setupIcon() {
        return getCurrentInfo() != null;
    }
    public void refreshIcon() {
        var info = getCurrentInfo();
        if (info == null)
            return;
        // activable is set before activated, so the input flag ends up computed from both new
        // values.
        activable = info.owned;
        activated = info.hairCurrent;
    }
    protected void OnEnable() {
        refreshIcon();
    }
    void TouchGesture.ITouchGesture.act() {
        hairBar.setupHair(getCurrentInfo());
    }
}
public class HairBar : MonoBehaviour, IBackStack, DragGesture.IDragGesture, TouchGesture.ITouchGesture {
    public CharacterHairSetup[] setups;
    public Transform baby;
    protected HairIcon[] icons;
    protected CharacterGenerateChild characterGenerateChild;
    public InputObject[] inputs;
    protected InputStack inputStack;
    protected BackStack backStack;
    protected Canvas canvas;
    public float xDistance = 50;
    public float xSwipeCorrection = 50;
    protected float swipePosition = 0;
    public RectTransform startFade;
    public RectTransform stopFade;
    protected int n = 0;
    public float fadeTime = 1f;
    
    /// <summary>
    /// Stops any fade in progress and fades out instead. The object is deactivated when that fade
    /// completes.
    /// </summary>
    bool IBackStack.back() {
        StopAllCoroutines();
        StartCoroutine( setupInOut(false) );
        return true;
    }
    void TouchGesture.ITouchGesture.act() {
        close();
    }
    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
        // A drag starts from the first visible icon's current offset, so the strip continues from
        // where it was left.
        if (info.start) {
            foreach (var x in icons) {
                if (x.isActiveAndEnabled) {
                    swipePosition = x.GetComponent<MoveIcon>().currentX;
                    break;
                }
             }
        }
        // The screen delta is divided by the canvas scale to get canvas units, then clamped to
        // [min(-n*xDistance + xSwipeCorrection, 0), 0]. With n = 5, xDistance 50 and correction
        // 50, the strip can slide left by at most 200.
        float newSwipePosition = Mathf.Clamp(swipePosition + info.delta.x / canvas.scaleFactor, Mathf.Min(-n * xDistance + xSwipeCorrection, 0), 0);
        int i = 0;
        foreach (var x in icons) {
            if (x.isActiveAndEnabled)
                x.GetComponent<MoveIcon>().currentX = xDistance * i++ + newSwipePosition;
        }
    }
    protected float getXElement(RectTransform rect, bool min) {
        var corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        var camera = Camera.main;
        var x = corners.Select(c => camera.WorldToScreenPoint(c).x);
        // Returns the rectangle's leftmost or rightmost screen x as a fraction of the screen
        // width.
        return (min ? x.Min() : x.Max()) / Screen.width;
    }
    public void OnEnable() {
        // The icons and the character's hair generator are looked up once and reused on later
        // enables.
        if (icons == null) {
            icons = GetComponentsInChildren<HairIcon>();
            characterGenerateChild = baby.GetComponentInChildren<CharacterGenerateChild>();
        }
        setupIcons(false);
        StopAllCoroutines();
        StartCoroutine( setupInOut(true) );
    }
    protected IEnumerator fade(bool fadeIn) {
        // Inactive images are included. Each frame, alpha follows elapsed time over fadeTime, and
        // the final loop snaps alpha to exactly 1 or 0.
        var images = GetComponentsInChildren<Image>(true);
        float start_time = Time.time;
        while (Time.time - start_time < fadeTime) {
            foreach(var image in images) {
                var color = image.color;
                float t = (Time.time - start_time)/fadeTime;
                color.a = Mathf.Clamp01(fadeIn ? t : 1 - t);
                image.color = color;
            }
            yield return null;
        }
        foreach(var image in images) {
            var color = image.color;
            color.a = Mathf.Clamp01(fadeIn ? 1 : 0);
            image.color = color;
        }
    }
    protected IEnumerator setupInOut(bool starting) {
        // On the first run only, this gathers the scene's input and back stacks and publishes the
        // fade band to shaders as screen fractions. _FadeSize is the screen width of stopFade.
        if (inputStack == null) {
            var scene = SwapScene.GetScene(transform);
            inputStack = scene.inputStack;
            backStack = BackStack.getBackStack();
            canvas = GetComponent<Canvas>();
            float x1 = getXElement(startFade, true), x2 = getXElement(stopFade, false);
            float size = Mathf.Abs(getXElement(stopFade, true) - x2);
            Shader.SetGlobalFloat("_StartFade", x1);
            Shader.SetGlobalFloat("_StopFade", x2);
            Shader.SetGlobalFloat("_FadeSize", size);
        }
        // All inputs stay off during the fade. Afterwards, opening leaves only the bar's listed
        // inputs disabled, while closing deactivates the bar.
        inputStack.disableInputs((List<InputObject>) null, true);
        if (starting)
            backStack.addToStack(this);
        yield return StartCoroutine(fade(starting));
        inputStack.enableInputs();
        if (starting)
            inputStack.disableInputs(inputs);
        else
            gameObject.SetActive(false);
    }
    public void setupIcons(bool fast = true) {
        // A full pass recounts n, the number of visible icons that drag clamping relies on, and
        // lays them out again. The fast pass only refreshes icon states.
        if (!fast)
            n = 0;
        foreach(var x in icons) {
            if (!fast) {
                bool enable = x.setupIcon();
                x.gameObject.SetActive(enable);
                if (enable) {
                    x.GetComponent<MoveIcon>().currentX = xDistance * n++;
                }
                }
            x.refreshIcon();
        }
    }
    public void setupHair(ObjectViewerInfo info) {
        // Only the first hair in the chosen info's list is applied.
        characterGenerateChild.changeHair(info.hairList[0]);
        setupIcons();
    }
    public void close() {
        // Closing goes through the back stack rather than starting the fade directly.
        backStack.goBack(this);
    }
}
