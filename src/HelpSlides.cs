/*
 * Shows a series of help images on a plane inside a slides camera that it spawns, fading the plane
 * in and out. While the slides are up, it pauses other gameplay objects and narrows the scene's
 * input stack to the slide inputs. ButtonClicked is the only entry point. When nothing is shown it
 * runs the start coroutine; when slides are shown it runs next. Clicks are guarded by actived, an
 * objective check and the inTransition flag. start and next share currentCamera, plane,
 * inputStack, bar and currentSlide, so next relies on start having run. stop tears the same state
 * down at once, without a fade.
 */
using UnityEngine;
using System.Linq;
using System.Collections;


public class HelpSlides : MonoBehaviour {
    /// <summary>
    /// Seconds for a full fade. Each frame the alpha moves by Time.deltaTime / time, so with time 1
    /// at 50 fps it changes by 0.02 per frame.
    /// </summary>
    public float time = 1.0f;
    public InputObject[] inputs;
    public Camera slidesCamera;

    [HideInInspector]
    public bool wait;
    public ButtonShot buttonShot;
    public string[] slides;
    public string[] iosSlides;
    public BuggyMover buggy;
    public bool actived = true;
    /// <summary>
    /// Matched against Reference.reference on the slides camera's children to find the Renderer
    /// that shows the slides.
    /// </summary>
    public int referencePlane = 20;
    public CrawlAction crawl;
    /// <summary>
    /// Inputs handed back to the stack when the slides close. When the array is empty, the whole
    /// stack is re-enabled instead.
    /// </summary>
    public InputObject[] backInputs;
    /// <summary>
    /// When set, start overwrites backInputs with the stack's exclusive objects as they were before
    /// the slides took over.
    /// </summary>
    public bool fillBackInputs;
    [HideInInspector]
    public bool showed;
    [HideInInspector]
    public GameObject receiver;
    /// <summary>
    /// Empty means the slides can always be opened. Otherwise a current dynamic objective must have
    /// this name.
    /// </summary>
    public string objectiveName;

    protected InputStack inputStack;
    protected BarDragInfo bar;
    protected Camera currentCamera;
    protected Renderer plane;
    protected int currentSlide;
    protected bool inTransition;

    protected void Awake() {
    }

    /// <summary>
    /// Passes while slides are showing, when no objective name is set, or when the current scene's
    /// objective manager lists a current dynamic objective with the same name.
    /// </summary>
    protected bool selected() {
        if(showed)
            return true;
        if(string.IsNullOrEmpty(objectiveName))
            return true;
        foreach(var objective in MySceneManager.getCurrent().objectiveManager.currentDynamicObjectives) {
            if(objectiveName == objective.objectiveName)
                return true;
        }
        return false;
    }

    public void ActionSelected() {
        ButtonClicked();
    }

    public void ButtonClicked() {
        if(!actived)
            return;
        if(!selected())
            return;
        if(inTransition)
            return;
        // Each click starts a fresh coroutine. inTransition blocks clicks during the fades, but a
        // slide change in next completes within that one call.
        var call = showed ? next() : start();
        StartCoroutine(call);
    }

    /// <summary>
    /// Loads the resource named by slides[i], instantiates it and puts it on the shared material.
    /// Every renderer that uses this material shows the new texture.
    /// </summary>
    protected void loadSlide(int i) {
        Texture texture = Instantiate(Resources.Load(slides[i])) as Texture;
        plane.sharedMaterial.mainTexture = texture;
    }

    protected IEnumerator start() {
        // Set at once, so a click while the start is held by wait is ignored as during a fade.
        inTransition = true;
        if(crawl != null)
            crawl.terminateSlides = true;
        if(receiver != null) {
            receiver.BroadcastMessage("slides", true);
            receiver.BroadcastMessage("startSlides");
        }
        while(wait)
            yield return null;
        if(buttonShot != null)
            buttonShot.wait = true;
        // Kept so that next and stop can turn auto-retract back on for the same bar.
        bar = GetComponentInParent<BarDragInfo>();
        if(bar != null)
            bar.stopAutoRetract();
        if(buggy != null)
            buggy.pause = true;
        // A camera left over from an earlier show is destroyed before a new one is made.
        if(currentCamera != null)
            Destroy(currentCamera.gameObject);
        var scene = SwapScene.GetScene(this.transform);
        currentCamera = Instantiate(slidesCamera) as Camera;
        currentCamera.transform.parent = scene.transform;
        // If no child Reference matches referencePlane, plane keeps its previous value, which is
        // null on the first show.
        foreach(var r in currentCamera.GetComponentsInChildren<Reference>()) {
            if(r.reference == referencePlane) {
                plane = r.GetComponent<Renderer>();
                break;
            }
        }
        inputStack = scene.inputStack;
        // Captured before disableInputs below changes the stack, so closing the slides restores
        // the earlier exclusive set.
        if(fillBackInputs)
            backInputs = inputStack.exclusiveObjects.ToArray();
        showed = true;
        loadSlide(currentSlide = 0);
        // The fade starts from the shared material's current alpha. next leaves that alpha at 0,
        // so a later show fades up from 0.
        var fadePercentage = plane.sharedMaterial.color.a;
        currentCamera.enabled = true;
        foreach(var input in inputs)
            input.enabled = true;
        inputStack.disableInputs(inputs, true);
        yield return null;
        // Example: from alpha 0 with time 1 and deltaTime 0.02, the loop runs 50 frames; Mathf.Min
        // keeps the last step at exactly 1.
        while(fadePercentage < 1.0f) {
            fadePercentage += Time.deltaTime / time;
            var c = plane.sharedMaterial.color;
            c.a = Mathf.Min(fadePercentage, 1);
            plane.sharedMaterial.color = c;
            yield return null;
        }
        inTransition = false;
    }

    protected IEnumerator next() {
        // Pre-increment: with 3 slides, clicks two and three show slides 1 and 2. Click four makes
        // currentSlide 3 and falls through to the fade-out.
        if(++currentSlide < slides.Length) {
            loadSlide(currentSlide);
            yield break;
        }
        // showed and inTransition both change before the first yield, so a click during the
        // fade-out is ignored instead of restarting the show.
        showed = false;
        var fadePercentage = plane.sharedMaterial.color.a;
        // The cast selects the List overload for the null argument.
        inputStack.disableInputs((System.Collections.Generic.List<InputObject>)null, true);
        inTransition = true;
        while(fadePercentage > 0.0f) {
            fadePercentage -= Time.deltaTime / time;
            var c = plane.sharedMaterial.color;
            c.a = Mathf.Max(fadePercentage, 0);
            plane.sharedMaterial.color = c;
            yield return null;
        }
        inTransition = false;
        currentCamera.enabled = false;
        foreach(var input in inputs)
            input.enabled = false;
        if(backInputs.Length == 0)
            inputStack.enableInputs();
        else
            inputStack.disableInputs(backInputs, true);
        if(bar != null)
            bar.autoRetract();
        // The camera is destroyed only after the fade reaches 0, so the plane stays visible while
        // it fades.
        Destroy(currentCamera.gameObject);
        currentCamera = null;
        if(buttonShot != null)
            buttonShot.wait = false;
        if(buggy != null)
            buggy.pause = false;
        if(crawl != null)
            crawl.terminateSlides = false;
        if(receiver != null)
            receiver.BroadcastMessage("slides", false);
    }

    /// <summary>
    /// Immediate close with no fade, and it acts only while showed. It clears inTransition so the
    /// next click is not blocked, and, unlike next, it also broadcasts endSlides.
    /// </summary>
    public void stop() {
        if(!showed)
            return;
        showed = false;
        inTransition = false;
        currentCamera.enabled = false;
        foreach(var input in inputs)
            input.enabled = false;
        if(backInputs.Length == 0)
            inputStack.enableInputs();
        else
            inputStack.disableInputs(backInputs, true);
        if(bar != null)
            bar.autoRetract();
        Destroy(currentCamera.gameObject);
        currentCamera = null;
        if(buttonShot != null)
            buttonShot.wait = false;
        if(buggy != null)
            buggy.pause = false;
        if(crawl != null)
            crawl.terminateSlides = false;
        if(receiver != null) {
            receiver.BroadcastMessage("slides", false);
            receiver.BroadcastMessage("endSlides");
        }
    }
}
