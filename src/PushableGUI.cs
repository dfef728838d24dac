/*
 * Turns a GUITexture into a pressable button. Drag gestures over its padded screen rectangle scale
 * it up, and ending the drag inside that rectangle sends ActionSelected. generateRect measures the
 * rectangle, hands it to the DropAreaRect, and measures it once more a frame later. When
 * selfSufficient is set, enabling and disabling the component fade the texture in and out through
 * showHide; OnDisable turns the component back on so the fade can run, and inDynamic makes the
 * OnEnable and OnDisable calls caused by that return early. nextShowTime and nextShowCount
 * override how long the next few fades last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(DropAreaRect))]
[RequireComponent(typeof(DragGesture))]
[RequireComponent(typeof(GUITexture))]
public class PushableGUI : MonoBehaviour, DragGesture.IDragGesture {
    public float resizeFactor = 0.2f;
    public float resizeTime = 0.2f;
    public Camera referenceCamera;
    public float leftPad = 5;
    public float topPad = 5;
    public float rightPad = 5;
    public float bottomPad = 5;
    public float scalePadWithHeight = 0;
    public float showTime = 1;

    public bool selfSufficient = false;
    [HideInInspector]
    public float nextShowTime = -1; 
    
    [HideInInspector]
    public float nextShowCount = 0;
    
    public MonoBehaviour[] enableWithObject;
    public MonoBehaviour[] enableWithObjectFast;

    protected float size = 1;
    protected Vector3 originalScale;
    protected Rect rect;
    protected bool isGrowing = false;
    
    protected DropAreaRect rectObj;
    
    protected bool _updated = false;
    
    protected GUITexture guiTexture;
    
    protected bool inDynamic = false;
    protected bool lastState;
    
    protected bool restoreImmediately = false;

    /// <summary>
    /// Each gesture step goes to elaborateInput, where info.start restarts the animation and the
    /// end position inside or outside rect picks grow or shrink. A release inside rect counts as a
    /// press.
    /// </summary>
    void DragGesture.IDragGesture.drag (DragGesture.DragInfo info)
    {
        elaborateInput(info.start, rect.Contains(info.endPos), info.stop);
        if (info.stop && rect.Contains(info.endPos))
        {
            SendMessage("ActionSelected", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// Alpha is read and written scaled by two, so alpha 1 stores color.a 0.5 and alpha 0 stores 0.
    /// </summary>
    public float alpha {
        get {
            if (guiTexture == null)
            {
                guiTexture = GetComponent<GUITexture>();
            }
            return guiTexture.color.a * 2;
        }
        set {
            if (guiTexture == null)
            {
                guiTexture = GetComponent<GUITexture>();
            }
            Color color = guiTexture.color;
            color.a = value / 2.0f;
            guiTexture.color = color;
        }
    }
    
    public bool updated {
        get {
            return _updated;
        }
        protected set {
            _updated = value;
        }
    }
    
    protected void Awake () {
        // doAnimation multiplies this unscaled size by size; setupPushable re-reads it when the
        // transform changes later.
        originalScale = transform.localScale;
        guiTexture = GetComponent<GUITexture>();
    }
    
    public void setupPushable () {
        originalScale = transform.localScale;
    }
    
    
    public void generateRectMessage () {
        generateRect();
    }
    
    public void generateRect (bool fast = false) {
        updated = true;
        // The rect is measured with the texture enabled, and its previous enabled state is
        // restored afterwards, so a hidden button still gets measured.
        bool oldState = guiTexture.enabled;
        guiTexture.enabled = true;
        rect = guiTexture.GetScreenRect(referenceCamera);
        guiTexture.enabled = oldState;
        
        float factor = 1;
        // With scalePadWithHeight set, pads are in units of a reference screen height. For
        // example, 768 on a 1536-pixel-high screen gives factor 2, so a pad of 5 adds 10 pixels.
        if (scalePadWithHeight != 0) {
            factor = Screen.height / scalePadWithHeight;
        }
        
        rect.xMin -= leftPad * factor;
        rect.yMin -= topPad * factor;
        rect.xMax += rightPad * factor;
        rect.yMax += bottomPad * factor;
        if (rectObj == null)
        {
            rectObj = GetComponent<DropAreaRect>();
        }
        rectObj.rect = rect;
        // The non-fast call schedules one more measurement on the next frame; nextGeneration
        // passes fast=true, so it does not chain again.
        if (!fast)
        {
            StartCoroutine(nextGeneration());
        }
    }
    
    protected IEnumerator nextGeneration () {
        yield return false;
        generateRect(true);
    }
    
    /// <summary>
    /// Opening a viewer saves enabled and disables the button, and closing restores it. Two opens
    /// in a row leave lastState false.
    /// </summary>
    public void viewerChanged (bool opening) {
        if (opening) {
            lastState = enabled;
            enabled = false;
        } else {
            enabled = lastState;
        }
    }
    
    protected void OnEnable () {
        if (inDynamic)
        {
            return;
        }
        generateRect();
        // restoreImmediately marks a reactivated GameObject, which shows without a fade-in; the
        // flag is consumed here.
        if (selfSufficient && !restoreImmediately)
        {
            StartCoroutine(showHide(true));
        }
        restoreImmediately = false;
    }
    
    /// <summary>
    /// Disabling a selfSufficient button is deferred: the component turns itself back on so the
    /// fade-out coroutine can run, and showHide disables it again at the end.
    /// </summary>
    protected void OnDisable () {
        if (inDynamic)
        {
            return;
        }
        // Deactivating the GameObject also calls OnDisable; then no fade runs, and the next
        // OnEnable skips the fade-in.
        if (!gameObject.activeSelf)
        {
            restoreImmediately = true;
        } else if (selfSufficient) {
            // inDynamic is set before enabled = true, so the OnEnable this triggers returns at
            // once.
            inDynamic = true;
            enabled = true;
            StartCoroutine(showHide(false));
        }
    }
    
    protected IEnumerator showHide (bool show) {
        if (!show) {
            foreach (MonoBehaviour m in enableWithObject) {
                m.enabled = false;
            }
            foreach (MonoBehaviour m in enableWithObjectFast) {
                m.enabled = false;
            }
        } else {
            guiTexture.enabled = true;
            foreach (MonoBehaviour m in enableWithObjectFast) {
                m.enabled = true;
            }
        }
        float t = Time.time;
        float totalTime = showTime;
        // The count is decremented on every fade and clamped at zero. While it was positive, the
        // loop lasts nextShowTime, but the ramp still uses showTime. With nextShowTime 0 and a
        // count of 2, the next two fades snap straight to their final alpha.
        if (nextShowCount-- > 0) {
            totalTime = nextShowTime;
        }
        if (nextShowCount < 0) {
            nextShowCount = 0;
        }
        while (Time.time - t < totalTime) {
            if (show) {
                alpha = (Time.time - t) / showTime;
            } else {
                alpha = 1 - (Time.time - t) / showTime;
            }
            yield return null;
        }
        alpha = show ? 1 : 0;
        if (show) {
            foreach (MonoBehaviour m in enableWithObject) {
                m.enabled = true;
            }
        } else {
            // At the end of a fade-out the component is really disabled; inDynamic is still true,
            // so that OnDisable returns, and only then is it cleared.
            guiTexture.enabled = false;
            enabled = false;
            inDynamic = false;
        }
    }
    
    protected void elaborateInput (bool firstCall, bool inArea, bool end) {
        // The animation restarts only on the first call, when the pointer crosses the rect edge,
        // or at release. Release always shrinks, because grow is inArea && !end.
        if (firstCall || isGrowing != inArea || end) {
            isGrowing = inArea;
            // Only the running animation is stopped; a running showHide or pending rect
            // regeneration goes on.
            StopCoroutine("doAnimation");
            StartCoroutine("doAnimation", inArea && !end);
        }
    }
    
    /// <summary>
    /// size moves between 1 and 1 + resizeFactor at resizeFactor/resizeTime per second. With 0.2
    /// and 0.2 that is 1.0 per second, so about 12 frames at 60 fps, after which the loop ends.
    /// </summary>
    protected IEnumerator doAnimation (bool grow) {
        while (true) {
            yield return 0;
            
            float factor = Time.deltaTime / resizeTime * resizeFactor;
            if (grow) {
                size += factor;
            } else {
                size -= factor;
            }
            
            size = Mathf.Clamp (size, 1, 1 + resizeFactor);
            
            transform.localScale = originalScale * size;
            
            if (grow && size >= 1 + resizeFactor) {
                break;
            } else if (!grow && size <= 1) {
                break;
            }
        }
    }
}
