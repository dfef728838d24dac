/*
 * Makes a camera-viewed object act as a drag-activated button: its renderer bounds are turned into
 * a padded screen rectangle, and drag input is tested against that rectangle or an optional
 * DropArea. Crossing in or out of the area restarts a coroutine that swaps the back texture or
 * sprite and scales the object between 1 and 1+resizeFactor. Releasing the drag while over the
 * area sends ActionSelected to the object's components. The screen rectangle is rebuilt on enable
 * and again one Update later, after the first pass has run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(DragGesture))]
public class resizeText : MonoBehaviour, DragGesture.IDragGesture {
        /// <summary>
        /// Extra scale at full size: 0.2 grows the object up to 1.2 times.
        /// </summary>
        public float resizeFactor = .2f;
        /// <summary>
        /// Seconds for a full grow or shrink across the whole range.
        /// </summary>
        public float resizeTime = .2f;
        public float leftPad = 5;
        public float topPad = 5;
        public float rightPad = 5;
        public float bottomPad = 5;
        public Camera referenceCamera;
        public float scalePadWithHeight; //scale padding also with the height
        public float scalePadWithWidth; //scale padding also with the width
        public float maximumWidthRatio = 2; //ratio used to set a maximum width - used after the larger scale
        public int originalTextSize;
        public Texture baseImage, pressedImage;
        public Sprite baseSprite, pressedSprite;
        public Renderer backMesh;
        public Image backImage;
        public bool updateMesh = true, updateImage = true;
        public bool dontUnselect;
        public DropArea dropArea;
	
        protected Rect rect;
        protected bool isGrowing;
        protected DropAreaRect rectObj;

        /// <summary>
        /// Uses the DropArea hit test when one is set, otherwise the cached screen rect. Selection
        /// fires only if the drag ends over the area.
        /// </summary>
        void DragGesture.IDragGesture.drag (DragGesture.DragInfo info) {
                bool overed;
                if(dropArea != null)
                        overed = (dropArea.drop(info.endPos) != null);
                else
                        overed = rect.Contains(info.endPos);
                elaborateInput(info.start, overed, info.stop);
                if(info.stop && overed)
                        SendMessage("ActionSelected", SendMessageOptions.DontRequireReceiver);
	}

        //if you try to change rect in these two functions, it will be messed up because the screen coords will be treated like local coords...
        public bool updated { get { return _updated; } protected set { _updated = value; } }
        protected bool _updated;
        public void generateRectMessage () { generateRect(); } //this is for those prefabs that cannot receive a bool message
        protected bool nextGeneration = false;
        protected bool initialized = false;
        /// <summary>
        /// Builds the rect from the renderer's bounds. Returns early, leaving rect unchanged, when
        /// there is no DropAreaRect to receive it.
        /// </summary>
        public void generateRect(bool fast = false) {
                if(!initialized) {
                        rectObj = GetComponent<DropAreaRect>();
                        initialized = true;
                }
                if(rectObj == null) {
                        return;
                }
                nextGeneration = false;
                updated = true;
                // Bounds are read with the renderer enabled, then its previous enabled state is
                // restored.
                bool rendererEnabled = GetComponent<Renderer>().enabled;
                GetComponent<Renderer>().enabled = true;
                Vector3 min = referenceCamera.WorldToScreenPoint(GetComponent<Renderer>().bounds.min),
                        max = referenceCamera.WorldToScreenPoint(GetComponent<Renderer>().bounds.max);
                GetComponent<Renderer>().enabled = rendererEnabled;
                float padScale = 1;
                // Aspect ratio capped at maximumWidthRatio, times screen width. At 1920x1080 with
                // the ratio at 2 this is 1.78*1920, about 3413.
                float horizontalPad = Mathf.Min(1.0f*Screen.width/Screen.height, maximumWidthRatio)*Screen.width;
                // With both divisors set, the smaller scale wins. A zero divisor is skipped rather
                // than divided by, and with both zero the padding stays unscaled.
                if(scalePadWithHeight != 0 && scalePadWithWidth != 0)
                        padScale = Mathf.Min (Screen.height/scalePadWithHeight, horizontalPad/scalePadWithWidth);
                else if(scalePadWithHeight != 0)
                        padScale = Screen.height/scalePadWithHeight;
                else if(scalePadWithWidth != 0)
                        padScale = horizontalPad/scalePadWithWidth;
                min.x -= leftPad*padScale;
                min.y -= topPad*padScale;
                max.x += rightPad*padScale;
                max.y += bottomPad*padScale;
                rect = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
                if(rectObj == null)
                        rectObj = GetComponent<DropAreaRect>();
                rectObj.rect = rect;
                if(!fast && this.enabled && gameObject.activeSelf) { //we need the rect function to be called two times in order to take into account the button re-size that we operate after the first function call
                        nextGeneration = true; //never do this in the same step, it will be done during the next routine step (if the object is enabled)
                }
        }

        protected void Update() {
                if(nextGeneration) {
                        // The fast pass does not schedule another one, so this runs once per
                        // non-fast call.
                        generateRect(true);
                }
        }
        protected void OnEnable() {
                generateRect();
        }

        /// <summary>
        /// The animation restarts when a drag starts, when the pointer crosses the area edge, or
        /// when the drag ends. It grows only while inside and not yet released.
        /// </summary>
        protected void elaborateInput(bool firstCall, bool inArea, bool end) {
                if(firstCall || isGrowing != inArea || end) {
                        isGrowing = inArea;
                        StopAllCoroutines();
                        StartCoroutine("doAnimation", inArea && !end);
                }
        }

        /// <summary>
        /// Selected shows the pressed art. Unselected shows the base art, except that a fast call
        /// with dontUnselect set keeps the pressed art, so a released button stays pressed.
        /// </summary>
        public void changeTexture(bool selected, bool fast = false) {
                Texture target = baseImage;
                if(!selected && dontUnselect && fast)
                        target = pressedImage;
                Sprite targetSprite = baseSprite;
                if(!selected && dontUnselect && fast)
                        targetSprite = pressedSprite;
                //change texture
                if(backMesh != null && updateMesh)
                        backMesh.material.mainTexture = selected ? pressedImage : target;
                if(backImage != null && updateImage)
                        backImage.sprite = selected ? pressedSprite : targetSprite;
        }

        /// <summary>
        /// The texture swap always happens, even when resizeFactor is zero and no scaling follows.
        /// </summary>
        protected IEnumerator doAnimation(bool grow) {
                changeTexture(grow, true);
                if(resizeFactor == 0)
                        yield break;
                while(true) {
                        yield return 0;
                        // Starts from the current x scale, so a reversal midway continues from
                        // where the last animation stopped.
                        float size = transform.localScale.x;
                        // Each step moves resizeFactor/resizeTime per second. With 0.2 and 0.2
                        // that is dt per frame, about 12 frames at 60 fps.
                        float factor = Time.deltaTime/resizeTime*resizeFactor;
                        if(grow)
                                size += factor;
                        else
                                size -= factor;
                        size = Mathf.Clamp(size, 1, 1+resizeFactor);
                        transform.localScale = new Vector3(size, size, transform.localScale.y);
                        // Clamping above guarantees these end tests are reached.
                        if(grow && size >= 1+resizeFactor)
                                break;
                        else if(!grow && size <= 1)
                                break;
                }
        }
}
