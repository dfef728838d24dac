/*
 * Runs a scripted birthday scene as a chain of coroutines. A button click starts birthday(), which
 * fades into the party layout, zooms the camera, then walks through photo shots, a wristle drag,
 * two gifts and the candle before zooming back and restoring the room. Each interactive stage
 * waits in waitStep() until some callback sets the shared _step flag through step(). setup(true)
 * pushes this component onto the BackStack, and back() cancels the running chain and calls
 * stopBirthday() with inback set, which tears the scene down without granting any reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirthdayAction : MonoBehaviour, TriggerActionSprite.Act, IBackStack {
    /// <summary>
    /// Key into scene.data; stopBirthday() casts the stored data to BabyStatusData and marks
    /// hadBirthday on it.
    /// </summary>
    public string babyStatusDataString = "babyStatus";

    public float fadeTime = 1.0f;
    public float initialWait = 5.0f;
    public float pauseAudio = 0.5f;
    public float waitHappy = 5.0f;
    public float waitCandle = 2.0f;
    public float waitEnding = 5.0f;
    /// <summary>
    /// Passed as fixedSeconds to changeLight both when the party lights come on in setup(true) and
    /// when they dim for the candle.
    /// </summary>
    public float timeWhenDoGifts;
    public Animation zoomCamera;
    public string zoomAnimation;
    public FullscreenFade fadeCamera;

    public MyButton otherButton;
    public GameObject[] hideObjects;
    public GameObject[] showObjects;
    public BirthdayPackAction[] gifts;
    public Transform baby;
    public Transform startPosition;
    public Transform endPosition;
    public GenerateChildren generateChildren;
    public TextMonitor coins;
    public ObjectViewerInfo endGift;
    public int endCoins;
    public TextMonitor parentPoints;
    public int endParentPoints;
    public BackgroundAudio backgroundAudio;
    public AudioSource baseAudio;
    public AudioSource candleAudio;
    public ButtonShot buttonShot;
    public InputObject[] inputs;

    public TouchSpriteManager wristleManager;
    public InputObject wristleInput;
    public GameObject wristle;
    public GiftAction giftAction;
    public ButtonInput giftExpander;
    public GameObject[] extraReceiversGift;
    public ObjectViewer viewerGifts;
    public GameObject candle;
    public InputObject candleInput;
    public GameObject cakeIcons;
    public ObjectiveShower shower;

    protected bool firstTime = true;
    /// <summary>
    /// Blocks ButtonClicked from starting a second run while one is in progress; back() clears it
    /// so the scene can be started again.
    /// </summary>
    protected bool done = false;
    protected ObjectiveManager objectiveManager;
    protected SwapScene scene;
    protected InputStack inputStack;
    protected BackStack backStack;
    protected CharacterBase character;
    protected GUIInfo guiInfo;

    /// <summary>
    /// One-shot latch set by step() and consumed by waitStep(). A step that arrives while no wait
    /// is running stays set and satisfies the next wait at once.
    /// </summary>
    protected bool _step = false;
    /// <summary>
    /// Set by back() and cleared at the end of stopBirthday(); while set, clicks are ignored and
    /// the rewards block is skipped.
    /// </summary>
    protected bool inback = false;

    void TriggerActionSprite.Act.act() {
        step();
    }
    /// <summary>
    /// StopAllCoroutines also ends the nested coroutines this behaviour started, so the interrupted
    /// stage cannot resume; the teardown then runs from scratch. Returning true reports that the
    /// back press was consumed.
    /// </summary>
    bool IBackStack.back() {
        inback = true;
        this.done = false;
        StopAllCoroutines();
        StartCoroutine(stopBirthday());
        return true;
    }

    protected void OnEnable() {
        MyButton button = GetComponent<MyButton>();
        if (button != null) {
            button.forceSetupNow();
        }
        // Kept hidden until a completed birthday reveals it in stopBirthday().
        otherButton.gameObject.SetActive(false);
        scene = SwapScene.GetScene(transform);
        inputStack = scene.inputStack;
        backStack = BackStack.getBackStack();
        character = baby.GetComponentInChildren<CharacterBase>();
        objectiveManager = GetComponentInParent<ObjectiveManager>();
    }

    public void ButtonClicked() {
        if (inback || done) {
            return;
        }
        done = true;
        StartCoroutine(birthday());
    }
    /// <summary>
    /// Drives fadeCamera.factor from 0 to 1 when fading in, or from 1 to 0 when fading out, over
    /// fadeTime seconds. One frame is yielded before the first update. With fadeTime 1 and 0.25 s
    /// elapsed, the factor is 0.25 fading in and 0.75 fading out. The loop ends on the frame the
    /// target value is reached.
    /// </summary>
    protected IEnumerator fade(bool fadeIn = true) {
        float time = Time.time;
        while (true) {
            yield return null;
            float t = Mathf.Clamp((Time.time - time) / fadeTime, 0.0f, 1.0f);
            if (!fadeIn) {
                t = Mathf.Clamp(1.0f - t, 0.0f, 1.0f);
            }
            fadeCamera.factor = t;
            if ((t >= 1.0f && fadeIn) || (t <= 0.0f && !fadeIn)) {
                break;
            }
        }
    }
    /// <summary>
    /// Plays zoomAnimation forward from its start, after initialWait, or backward from its end with
    /// no delay. backWithBack is switched off for the length of the animation and its previous
    /// value is put back afterwards.
    /// </summary>
    protected IEnumerator playCamera(bool back) {
        if (!back) {
            yield return new WaitForSeconds(initialWait);
        }
        bool oldBack = backStack.backWithBack;
        backStack.backWithBack = false;
        AnimationState state = zoomCamera.PlayQueued(zoomAnimation, QueueMode.PlayNow);
        state.normalizedSpeed = back ? -1 : 1;
        state.normalizedTime = back ? 1 : 0;
        // Applies the pose at the chosen start time right away, so the first frame shows the start
        // or end pose and not the current one.
        zoomCamera.Sample();
        // At least one frame passes in either direction. The reverse case keeps waiting here until
        // the time reaches 0; the forward case goes on to the next loop and waits until it reaches
        // 1.
        do {
            yield return null;
        } while (back && state.normalizedTime > 0);
        while (!back && state.normalizedTime < 1) {
            yield return null;
        }
        backStack.backWithBack = oldBack;
    }
    /// <summary>
    /// forceUpdate makes generateChildren apply the new lighted value; the default of -1 is handed
    /// on unchanged as fixedSeconds.
    /// </summary>
    protected void changeLight(bool lighted, float seconds = -1) {
        generateChildren.forceUpdate = true;
        generateChildren.fixedSeconds = seconds;
        generateChildren.lighted = lighted;
    }
    /// <summary>
    /// A null source, as passed by setup(false), is written straight into fixedSource.
    /// </summary>
    protected void setupAudio(AudioSource source, float nextPause = -1) {
        backgroundAudio.nextPause = nextPause;
        backgroundAudio.changeMusic = true;
        backgroundAudio.fixedSource = source;
    }
    /// <summary>
    /// Shared by entering (show true) and leaving (show false). The camera fade goes to factor 1,
    /// every visible change happens while it is there, and then it fades back to 0. When entering,
    /// this component is pushed onto the back stack before the fade. When leaving, it is removed
    /// only after the fade-out completes.
    /// </summary>
    protected IEnumerator setup(bool show) {
        bool oldBack = backStack.backWithBack;
        backStack.backWithBack = false;
        if (show) {
            objectiveManager.showBlocked = true;
            backStack.addToStack(this);
        }
        yield return StartCoroutine(fade());
        foreach (GameObject obj in hideObjects) {
            obj.SetActive(!show);
        }
        foreach (GameObject obj in showObjects) {
            obj.SetActive(show);
        }
        if (show) {
            // Entering disables the listed inputs; leaving calls enableInputs() with no arguments.
            inputStack.disableInputs(inputs, true);
        } else {
            inputStack.enableInputs();
        }
        // The baby is reparented and zeroed so it sits exactly on the chosen anchor.
        baby.parent = show ? endPosition : startPosition;
        baby.localPosition = Vector3.zero;
        baby.localRotation = Quaternion.identity;
        // The state is read, changed and assigned back as a whole, the same pattern
        // setupBabyAnimation uses.
        CharacterBase.State state = character.state;
        state.birthday = show;
        character.state = state;
        character.setupAnimationNow(false);
        setupAudio(show ? baseAudio : null);
        if (show) {
            changeLight(true, timeWhenDoGifts);
            guiInfo.place = GUIState.Place.Birthday;
        } else {
            // Leaving resets every interactive piece (wristle, gifts, viewer overrides, candle,
            // icons, baby flags) so a later run starts from the initial state.
            changeLight(false);
            guiInfo.place = GUIState.Place.Room;
            wristleManager.gameObject.SetActive(false);
            wristleInput.enabled = false;
            wristle.SetActive(true);
            foreach (BirthdayPackAction obj in gifts) {
                resetGift(obj);
            }
            viewerGifts.reference = null;
            giftAction.forceGift = null;
            viewerGifts.extraReceivers = new GameObject[0];
            candle.SetActive(false);
            candleInput.enabled = false;
            cakeIcons.SetActive(false);
            setupBabyAnimation();
        }
        SendMessageUpwards("updateGUIInfo");
        yield return StartCoroutine(fade(false));
        if (!show) {
            objectiveManager.showBlocked = false;
            backStack.removeElement(this);
        }
        backStack.backWithBack = oldBack;
    }
    /// <summary>
    /// waitGame 0 sets birthdayWait1, waitGame 1 sets birthdayWait2, and any other value (default
    /// -1) sets neither. Called with no arguments, it clears every flag here and leaves the
    /// birthday flag alone.
    /// </summary>
    protected void setupBabyAnimation(int waitGame = -1, bool open = false, bool wirstle = false, bool candle = false) {
        CharacterBase.State state = character.state;
        state.birthdayOpen = open;
        state.birthdayWait1 = waitGame == 0;
        state.birthdayWait2 = waitGame == 1;
        state.birthdayWirstle = wirstle;
        state.birthdayCandle = candle;
        character.state = state;
    }

    public void step() {
        _step = true;
    }
    /// <summary>
    /// Polls once per frame and resets the latch on exit, so each call consumes exactly one step.
    /// </summary>
    public IEnumerator waitStep() {
        while (!_step) {
            yield return null;
        }
        _step = false;
    }
    /// <summary>
    /// shot(), draggedObject() and objectRectractShow() are not called from this class. Each one
    /// only calls step(), so whichever fires advances the stage that is currently waiting.
    /// </summary>
    protected void shot() {
        step();
    }
    /// <summary>
    /// Makes this object the buttonShot receiver and turns on the photo GUI until one step arrives,
    /// then undoes both and refreshes the GUI again.
    /// </summary>
    protected IEnumerator setupShot() {
        buttonShot.receiver = gameObject;
        guiInfo.withPhotos = true;
        SendMessageUpwards("updateGUIInfo");
        yield return StartCoroutine(waitStep());
        buttonShot.receiver = null;
        guiInfo.withPhotos = false;
        SendMessageUpwards("updateGUIInfo");
    }
    protected void draggedObject() {
        step();
    }
    /// <summary>
    /// Enables the wristle touch manager and input, waits for one step, then hides the wristle and
    /// switches the baby to its wristle animation.
    /// </summary>
    protected IEnumerator setupWristle() {
        wristleManager.gameObject.SetActive(true);
        wristleInput.enabled = true;
        yield return StartCoroutine(waitStep());
        wristle.SetActive(false);
        setupBabyAnimation(-1, false, true);
    }
    protected void objectRectractShow(ObjectViewer viewer) {
        step();
    }
    /// <summary>
    /// Needs two steps. The first comes while the gift icons are shown. The viewer is then pointed
    /// at this gift's reference with forceGift and extra receivers set, and giftExpander is clicked
    /// in its simple form. The second step ends the viewing. The earlier reference is restored, the
    /// pack is swapped for the opened gift, and the scene waits waitHappy seconds.
    /// </summary>
    public IEnumerator setupGift(BirthdayPackAction gift) {
        gift.icons.SetActive(true);
        yield return StartCoroutine(waitStep());
        gift.icons.SetActive(false);
        SphereCollider oldRef = viewerGifts.reference;
        viewerGifts.reference = gift.reference;
        giftAction.forceGift = gift.giftObject;
        viewerGifts.extraReceivers = extraReceiversGift;
        giftExpander.forceClick();
        yield return StartCoroutine(waitStep());
        giftAction.forceGift = null;
        viewerGifts.extraReceivers = new GameObject[0];
        viewerGifts.reference = oldRef;
        setupBabyAnimation(-1, true);
        gift.giftPack.SetActive(false);
        gift.gift.SetActive(true);
        yield return new WaitForSeconds(waitHappy);
    }
    /// <summary>
    /// Undoes the swap setupGift makes, so the pack shows again and the opened gift is hidden.
    /// </summary>
    public void resetGift(BirthdayPackAction gift) {
        gift.giftPack.SetActive(true);
        gift.gift.SetActive(false);
    }
    /// <summary>
    /// Dims the lights and shows the candle, requires one photo shot, then shows the cake icons and
    /// waits for a step (BirthdayCandle sends one on its touch gesture). After waitCandle seconds,
    /// the candle is hidden and the lights return.
    /// </summary>
    public IEnumerator setupCandle() {
        candleInput.enabled = false;
        setupBabyAnimation();
        changeLight(false, timeWhenDoGifts);
        candle.SetActive(true);
        yield return StartCoroutine(setupShot());
        candleInput.enabled = true;
        cakeIcons.SetActive(true);
        yield return StartCoroutine(waitStep());
        cakeIcons.SetActive(false);
        setupBabyAnimation(-1, false, false, true);
        yield return new WaitForSeconds(waitCandle);
        candle.SetActive(false);
        candleInput.enabled = true;
        changeLight(true);
        setupBabyAnimation();
    }

    protected IEnumerator birthday() {
        // guiInfo is looked up here because setup() and setupShot() write to it.
        guiInfo = GetComponentInParent<GUIInfo>();
        yield return StartCoroutine(setup(true));
        yield return StartCoroutine(playCamera(false));
        yield return StartCoroutine(setupShot());
        yield return StartCoroutine(setupWristle());
        yield return StartCoroutine(setupShot());
        // Selects the waiting animation per gift: waitGame 0 for the first gift and 1 for the
        // second. gifts must hold at least two entries.
        setupBabyAnimation(0);
        yield return StartCoroutine(setupGift(gifts[0]));
        setupBabyAnimation(1);
        yield return StartCoroutine(setupGift(gifts[1]));
        yield return StartCoroutine(setupCandle());
        yield return new WaitForSeconds(waitEnding);
        yield return StartCoroutine(stopBirthday());
    }
    /// <summary>
    /// Reverse zoom, then the teardown fade. Rewards, status change and the button swap only happen
    /// on a run that finished normally, not one ended by back().
    /// </summary>
    protected IEnumerator stopBirthday() {
        yield return StartCoroutine(playCamera(true));
        yield return StartCoroutine(setup(false));
        if (!inback) {
            endGift.owned = true;
            endGift.insert(false);
            // The extra amounts are set before finalize() is called on each monitor.
            coins.extraPoints = endCoins;
            parentPoints.extraPoints = endParentPoints;
            coins.finalize();
            parentPoints.finalize();
            otherButton.gameObject.SetActive(true);
            this.gameObject.SetActive(false);
            BabyStatusData status = scene.data[babyStatusDataString].data as BabyStatusData;
            status.hadBirthday = true;
            status.change();
            shower.enabled = true;
        }
        inback = false;
    }
}
