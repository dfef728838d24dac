/*
 * Runs a high-chair feeding game. It moves the character onto a chair, draws a hunger bar and
 * spoon counters with IMGUI, and scores spoons against a random hunger value. endPlayAnimation and
 * startPlayAnimation launch the start and stop coroutines. Each coroutine fades the screen through
 * fadeCamera around the swap. hungry, spoons, spoonsGiven and the bonus totals are reset in start,
 * raised by addBonus and consumed by tryToEat. tryToEat ends the session through goBack once
 * enough spoons are given. Start must run first, because it sets objectsData, inputStack,
 * backStack and the GUI rectangles.
 */
using UnityEngine;
using System.Collections;

public class HighChairAction : MonoBehaviour {
    public GameObject[] hideObjects;
    public GameObject[] showObjects;
    public Transform child;
    public Transform target;
    public Transform backTarget;
    public FullscreenFade fadeCamera;
    public float fadeTime = 1.0f;
    public Ciuccio[] ciucci;
    public bool contractBarsAtStart;
    public BarDragInfo[] bars;
    public string objectsDataString;
    public Texture bar;
    public Texture overlay;
    /// <summary>
    /// Indexed by the clamped count of accepted spoons. Reaching the last index completes the
    /// objective.
    /// </summary>
    public Texture[] spoonsNumbers;
    public Texture spoonLife;
    public Texture indicator;
    public float barSize = 0.1f;
    public float barPosition = 0.8f;
    public float heightCorrector = 0.25f;
    public float spoonSize = 0.1f;
    public float relativeYForMiniSpoons;
    /// <summary>
    /// Its length sets the number of spoons per session and the number of mini-spoon icons.
    /// </summary>
    public float[] relativeXsForMiniSpoons;
    public float indicatorSize = 0.1f;
    public EaserEase bonusCurveIn;
    public EaserEase bonusCurveOut;
    public EaserEase eatCurveIn;
    public EaserEase eatCurveOut;
    public float eatCenter = 20;
    public float eatHalfSize = 10;
    public EaserEase initialHungryCurveIn;
    public EaserEase initialHungryCurveOut;
    public float initialHungryCenter = 20;
    public float initialHungryHalfSize = 10;
    public PlayAnimation playAnimation;
    public ObjectiveHighChair objective;
    public GameObject[] objectsToPlay;
    public Animation plate;
    public float goBackDelay = 2;
    public ChildAnimationOnDragWater water;
    public GameObject bookBar;
    public MyButton bookButton;
    public DragAnimation[] bookCloseAnimations;
    public DragAnimation[] bookOpenAnimations;
    public HelpAction helpAction;
    public HelpSlides slides;
    public ObjectViewer[] viewers;

    [HideInInspector]
    public int spoons;
    /// <summary>
    /// Hunger in the range 0 to 100. addBonus caps it at 100 and tryToEat floors it at 0 before
    /// adding permanent bonuses back.
    /// </summary>
    [HideInInspector]
    public float hungry;
    [HideInInspector]
    public int spoonsGiven;
    [HideInInspector]
    public float bonuses;
    [HideInInspector]
    public float permanentBonuses;

    protected ObjectsData objectsData;
    protected InputStack inputStack;
    protected System.Random r = new System.Random();
    protected CharacterBase characterBase;
    protected IEnumerator currentAnimation;
    protected bool showBars;
    protected Rect barRect;
    protected Rect[] miniSpoonRects;
    protected float indicatorMax;
    protected CharacterManageDresses dresses;
    protected BackStack backStack;
    protected bool completedObjective;

    /// <summary>
    /// hungry scaled to 0..1, used as the lerp factor for the indicator's x position.
    /// </summary>
    public float showedHungry {
        get {
            return getBar() / 100.0f;
        }
    }

    /// <summary>
    /// Bonuses already given for the current spoon; tryToEat clears this set. Stable bonuses go in
    /// the second set, which is renewed only when a session starts.
    /// </summary>
    protected System.Collections.Generic.HashSet<ObjectViewerInfo> givenBonuses =
        new System.Collections.Generic.HashSet<ObjectViewerInfo>();
    protected System.Collections.Generic.HashSet<ObjectViewerInfo> givenStableBonuses =
        new System.Collections.Generic.HashSet<ObjectViewerInfo>();

    /// <summary>
    /// Plays the plate clip at once and freezes it at normalized time t by setting its speed to 0.
    /// </summary>
    public void setupPlate(float t) {
        var a = plate.PlayQueued(plate.clip.name, QueueMode.PlayNow);
        a.normalizedTime = t;
        a.speed = 0;
    }

    protected void Start() {
        // Example: barSize 0.1 on a 1000 px wide screen gives a 100 px bar at x 450, centred. A
        // 200x100 bar texture with heightCorrector 0.25 gives a height of 0.5 * 0.25 * 100 = 12.5
        // px.
        float barSize = this.barSize * Screen.width;
        float barX = (1 - this.barSize) * Screen.width / 2;
        float correct = bar.height / (float)bar.width * heightCorrector;
        float barHeight = correct * barSize;
        float barY = Screen.height * barPosition - barHeight / 2;

        // Mini-spoon size works out to spoonLife's size * Screen.width / bar.width * spoonSize, so
        // it scales with the screen as the bar does.
        float normalizedWidth = bar.width / (float)Screen.width;
        barRect = new Rect(barX, barY, barSize, barHeight);
        miniSpoonRects = new Rect[relativeXsForMiniSpoons.Length];
        int i = 0;
        foreach(var relativeX in relativeXsForMiniSpoons)
            miniSpoonRects[i++] = new Rect(relativeX * Screen.width,
                                            barY + relativeYForMiniSpoons * Screen.height,
                                            spoonLife.width / normalizedWidth * spoonSize,
                                            spoonLife.height / normalizedWidth * spoonSize);
        // The x position the indicator reaches at full hunger; OnGUI lerps from barRect.x toward
        // it.
        indicatorMax = Screen.width * (0.5f - indicatorSize) + barSize / 2;

        var scene = SwapScene.GetScene(this.transform);
        objectsData = scene.data[objectsDataString].data as ObjectsData;
        inputStack = scene.inputStack;

        backStack = BackStack.getBackStack();
    }

    /// <summary>
    /// It waits one frame before the first step. Fading in sets factor to elapsed / fadeTime,
    /// clamped to 0..1; fading out sets 1 minus that. At 0.5 s of a 1 s fade, both give 0.5.
    /// </summary>
    protected IEnumerator fade(bool fadeIn = true) {
        var initial = Time.time;
        while(true) {
            yield return null;
            float value = Mathf.Clamp((Time.time - initial) / fadeTime, 0, 1);
            if(!fadeIn)
                value = Mathf.Clamp(1.0f - value, 0, 1);
            fadeCamera.factor = value;
            // && binds tighter than ||, so each direction ends at its own limit.
            if(value >= 1.0f && fadeIn || value <= 0.0f && !fadeIn)
                yield break;
        }
    }

    /// <summary>
    /// With reverse set, it only replays the book animations and clicks the book button, and only
    /// once after a completed objective. Otherwise it restarts the start coroutine. Any running
    /// start or stop is stopped first so the two never overlap.
    /// </summary>
    protected void endPlayAnimation(bool reverse) {
        if(reverse) {
            if(completedObjective) {
                foreach(var a in bookCloseAnimations)
                    a.expandFast(false, true);
                foreach(var a in bookOpenAnimations)
                    a.expandFast(true, true);
                bookBar.SendMessage("ButtonClicked", bookButton.gameObject);
                completedObjective = false;
            }
            return;
        }
        if(currentAnimation != null)
            StopCoroutine(currentAnimation);
        currentAnimation = start();
        StartCoroutine(currentAnimation);
    }

    /// <summary>
    /// Acts only in reverse, and swaps any running coroutine for stop.
    /// </summary>
    protected void startPlayAnimation(bool reverse) {
        if(!reverse)
            return;
        if(currentAnimation != null)
            StopCoroutine(currentAnimation);
        currentAnimation = stop();
        StartCoroutine(currentAnimation);
    }

    /// <summary>
    /// helpAction and slides are switched in opposite directions. stop then closes any open slides
    /// without a fade.
    /// </summary>
    protected void setup(bool show) {
        foreach(var go in hideObjects)
            go.SetActive(!show);
        foreach(var go in showObjects) {
            go.SetActive(show);
        }
        helpAction.actived = !show;
        slides.actived = show;
        slides.stop();
    }

    /// <summary>
    /// The screen is fully faded in before the child is reparented, which hides the jump. Three
    /// frames then pass before the plate, water and bars are reset.
    /// </summary>
    protected IEnumerator start() {
        completedObjective = false;
        showBars = false;
        playAnimation.locked = true;
        // Stable bonuses can be given again in each new session.
        givenStableBonuses = new System.Collections.Generic.HashSet<ObjectViewerInfo>();
        yield return StartCoroutine(fade());
        foreach(var go in objectsToPlay)
            go.SetActive(true);
        foreach(var ciuccio in ciucci)
            ciuccio.delete();
        child.parent = target;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        yield return null;
        yield return null;
        yield return null;
        setupPlate(0.0f);
        water.reset();
        if(contractBarsAtStart) {
            foreach(var bar in bars)
                bar.instantExpansion(false);
        }
        setup(true);
        initialBar();
        spoons = 0;
        spoonsGiven = 0;
        bonuses = 0;
        permanentBonuses = 0;
        showBars = true;
        if(dresses == null)
            dresses = child.GetComponentInChildren<CharacterManageDresses>();
        // updateDresses unsubscribes itself after the first dress that gives a bonus. stop and
        // OnDestroy also unsubscribe.
        dresses.changedDresses += updateDresses;
        updateDresses();
        if(characterBase == null)
            characterBase = child.GetComponentInChildren<CharacterBase>();
        // The state is read, edited and written back through the property. Feed flags start
        // cleared for the new session.
        var state = characterBase.state;
        state.highChair = true;
        state.highChairFeedReady = false;
        state.highChairFeedAccepted = false;
        state.highChairFeedRefused = false;
        state.highChairFeedWater = false;
        state.highChairFeedKeys = false;
        state.highChairFeedBall = false;
        characterBase.state = state;
        characterBase.setupAnimationNow(false);
        yield return StartCoroutine(fade(false));
        // The first time only, the help flag is stored and saved through change(), and the slides
        // open by themselves.
        if(!objectsData.helpHighChairDone) {
            objectsData.helpHighChairDone = true;
            objectsData.change();
            slides.ButtonClicked();
        }
    }

    protected IEnumerator stop() {
        showBars = false;
        // Unsubscribed before the fade, so dress changes during the exit give no bonus.
        dresses.changedDresses -= updateDresses;
        yield return StartCoroutine(fade());
        playAnimation.locked = false;
        child.parent = backTarget;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        if(characterBase == null)
            characterBase = child.GetComponentInChildren<CharacterBase>();
        var state = characterBase.state;
        state.highChair = false;
        state.highChairFeedReady = false;
        state.highChairFeedAccepted = false;
        state.highChairFeedRefused = false;
        characterBase.state = state;
        characterBase.goAwake(false, state);
        characterBase.setupAnimationNow(false);
        setup(false);
        // Undoes the lock set by updateDresses.
        dresses.locked = false;
        foreach(var go in objectsToPlay)
            go.SetActive(false);
        yield return StartCoroutine(fade(false));
    }

    protected void OnDestroy() {
        if(dresses != null) {
            dresses.changedDresses -= updateDresses;
        }
    }

    /// <summary>
    /// At the first dress whose info has feedBonus, it tries addBonus, stops listening and locks
    /// the dresses. This happens even when addBonus returns false because the item was already
    /// given.
    /// </summary>
    protected void updateDresses() {
        foreach(var dress in dresses.dresses) {
            var obj = dress.info;
            if(obj == null)
                continue;
            if(!obj.feedBonus)
                continue;
            addBonus(obj);
            dresses.changedDresses -= updateDresses;
            dresses.locked = true;
            break;
        }
    }

    protected void OnGUI() {
        // Nothing is drawn while the slides are shown or while any viewer is expanded.
        if(!showBars || slides.showed)
            return;
        foreach(var viewer in viewers) {
            if(viewer.expanded)
                return;
        }
        // The count is clamped to a valid texture index: with 5 textures, 7 spoons shows index 4.
        int n = spoons;
        if(n < 0)
            n = 0;
        if(n >= spoonsNumbers.Length)
            n = spoonsNumbers.Length - 1;
        GUI.DrawTexture(barRect, bar);
        GUI.DrawTexture(barRect, spoonsNumbers[n]);
        // Draws the icons for spoons not yet given. Example: with 5 rects and 2 spoons given, n
        // starts at 3 and three icons are drawn. At n 0 the first icon is still drawn before the
        // check.
        n = miniSpoonRects.Length - spoonsGiven;
        foreach(var x in miniSpoonRects) {
            GUI.DrawTexture(x, spoonLife);
            if(--n <= 0)
                break;
        }
        var imageRect = barRect;
        imageRect.x = Mathf.Lerp(imageRect.x, indicatorMax, showedHungry);
        GUI.DrawTexture(imageRect, indicator);
        GUI.DrawTexture(barRect, overlay);
    }

    /// <summary>
    /// d is uniform in 0..2. Below 1, the in-curve is eased between center - halfSize and center at
    /// d. Otherwise the out-curve is eased between center + halfSize and center at 2 - d. Both
    /// halves meet at center when d is 1; for center 20 and halfSize 10, the ends are 10 and 30.
    /// </summary>
    protected float generateRandomPointInCurve(EaserEase inCurve, EaserEase outCurve, float center, float halfSize) {
        var d = (float)r.NextDouble() * 2.0f;
        if(d < 1)
            return Easer.Ease(inCurve, center - halfSize, center, d);
        else
            return Easer.Ease(outCurve, center + halfSize, center, 2.0f - d);
    }

    /// <summary>
    /// Returns false when the item was already counted. Stable items are checked against the
    /// per-session set, others against the per-spoon set.
    /// </summary>
    protected bool addGivenBonus(ObjectViewerInfo obj) {
        if(obj.stableFeedBonus) {
            if(givenStableBonuses.Contains(obj))
                return false;
            givenStableBonuses.Add(obj);
        } else {
            if(givenBonuses.Contains(obj))
                return false;
            givenBonuses.Add(obj);
        }
        return true;
    }

    public bool addBonus(ObjectViewerInfo obj) {
        if(!addGivenBonus(obj))
            return false;
        var perc = generateRandomPointInCurve(bonusCurveIn, bonusCurveOut, obj.feedCenter, obj.feedHalfSize);
        // Only items that are both stable and permanent add to permanentBonuses, which tryToEat
        // keeps as a floor.
        if(obj.stableFeedBonus && obj.permanentFeedBonus)
            permanentBonuses += perc;
        else
            bonuses += perc;
        hungry += perc;
        if(hungry > 100)
            hungry = 100;
        return true;
    }

    public float getBar() {
        return hungry;
    }

    /// <summary>
    /// The success chance is hungry / 100, drawn before hunger drops. Example: hungry 60, perc 15
    /// and permanent bonuses 10 give 60 - 25 = 35, then 45. With hungry 20 the result is 0 + 10 =
    /// 10.
    /// </summary>
    public bool tryToEat() {
        var perc = generateRandomPointInCurve(eatCurveIn, eatCurveOut, eatCenter, eatHalfSize);
        var positive = r.NextDouble() < hungry / 100.0f;
        hungry -= perc + permanentBonuses;
        if(hungry < 0)
            hungry = 0;
        hungry += permanentBonuses;
        if(positive)
            spoons++;
        spoonsGiven++;
        // Non-stable bonus items may be given again for the next spoon.
        bonuses = 0;
        givenBonuses.Clear();
        // The session ends when every mini spoon is used or when accepted spoons reach the last
        // number texture. Only the second case counts for the objective; with 6 textures, that is
        // 5 accepted spoons.
        if(spoonsGiven == relativeXsForMiniSpoons.Length ||
            spoons >= spoonsNumbers.Length - 1) {
            if(spoons >= spoonsNumbers.Length - 1) {
                completedObjective = true;
                objective.tryDone();
            }
            StartCoroutine(goBack());
        }
        return positive;
    }

    public void initialBar() {
        hungry = generateRandomPointInCurve(initialHungryCurveIn, initialHungryCurveOut, initialHungryCenter, initialHungryHalfSize);
    }

    /// <summary>
    /// After goBackDelay seconds, it leaves through the back stack with playAnimation.
    /// </summary>
    protected IEnumerator goBack() {
        inputStack.disableInputs((System.Collections.Generic.List<InputObject>)null, true);
        yield return new WaitForSeconds(goBackDelay);
        backStack.goBack(playAnimation);
    }
}
