/*
 * Plays a one-shot clip on an Animation component, and plays it backwards when the back stack pops
 * it. Around the clip it manages camera limits, the GUI place, input locking, object visibility
 * and the baby character's cry and sleep settings. act() or back() enters doAnimation, which
 * prepares that state and then calls play, either at once or after the pre time. playCoroutine
 * starts the clip and schedules endAnimation at the clip length and stop after the post time. The
 * reversing, ended and goBack flags carry state between these steps, and back() refuses to reverse
 * until the forward run has ended.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimation : AreaActionBase, IBackStack, TriggerActionSprite.Act {
	
	public Animation objectToAnimate;
	public AnimationClip animationClip;
	public AnimationClip reverseAnimationClip;
	public SequenceWait wait;
	public GameObject endReceiver;
	public bool reverseBack;
	
	public CameraRotation cameraRotation;
	public bool setLimits;
	
	/// <summary>
	/// Camera limits applied during the animation only when setLimits is set; the camera's previous
	/// limits are kept in the old fields and restored on reverse.
	/// </summary>
	public float maxHorizontal = 1, minHorizontal = -1;
	public float maxVertical = 1, minVertical = -1;
	public float zoomPower = 1;
	public float maxZoom = 40, minZoom = 60;
	public float naturalZoom = 60;
	
	protected float oldMaxHorizontal, oldMinHorizontal;
	protected float oldMaxVertical, oldMinVertical;
	protected float oldMaxZoom, oldMinZoom;
	protected float oldNaturalZoom;
	
	/// <summary>
	/// Seconds: pre times delay play in doAnimation, and post times are added after the clip length
	/// before stop runs.
	/// </summary>
	public float preTime = 0;
	public float postTime = 0;
	public float reversePreTime = 0;
	public float reversePostTime = 0;
	
	/// <summary>
	/// Reactivated when a reverse run starts and deactivated when a forward run's clip ends.
	/// </summary>
	public GameObject[] objectsDisabled;
	
	/// <summary>
	/// GUI place shown after a forward run; during any run the place is None, and None here leaves
	/// the GUI untouched.
	/// </summary>
	public GUIState.Place place;
	public GUIInfo guiInfo;
	
	public Transform baby;
	/// <summary>
	/// Cry timings copied onto the character: In values when the forward clip ends, Out values when
	/// reversing starts; the default -1 keeps the character's current value.
	/// </summary>
	public float currentImmediateCryIn = -1, currentMinWaitCryIn = -1, currentMaxWaitCryIn = -1;
	public float currentMinCryIn = -1, currentMaxCryIn = -1;
	public float currentMinCryAfterPauseIn = -1, currentMaxCryAfterPauseIn = -1;
	public float currentImmediateCryOut = -1, currentMinWaitCryOut = -1, currentMaxWaitCryOut = -1;
	public float currentMinCryOut = -1, currentMaxCryOut = -1;
	public float currentMinCryAfterPauseOut = -1, currentMaxCryAfterPauseOut = -1;
	
	public bool immediateCryOnReturn = true, immediateCry, immediateCryOnReturnWashing;
	public bool avoidCry = true;
	public bool avoidSleep = true;
	
	protected ObjectsData objectsData;
	public string objectsDataString = "objects";
	
	public DressBaby dressBaby;
	public WashBaby washBaby;

	/// <summary>
	/// True once the current run's clip has ended; back() will not reverse before then.
	/// </summary>
	protected bool ended = false;
	
	public string gameDataString = "game";
	
	protected BackStack backStack;
	protected bool goBack = false;
	
	protected bool reversing = false;
	
	protected CharacterBase characterBase;
	
	protected InputStack inputStack;
	public bool permitBack = true;
	protected GameData gameData;
	
	public bool locked;
	
	/// <summary>
	/// Action started when this one's clip ends, then cleared.
	/// </summary>
	[HideInInspector]
	public PlayAnimation playNext;
	/// <summary>
	/// Makes the next run skip the pre time and the clip and finish at once.
	/// </summary>
	[HideInInspector]
	public bool nextFast;
	
	/// <summary>
	/// Cancels the next run in playCoroutine before it changes anything; cleared when checked.
	/// </summary>
	[HideInInspector]
	public bool aborted;

	public ObjectiveHighChair objectiveHighChair;
	public TextBoxShower box;
	/// <summary>
	/// Keeps the next run off the back stack; cleared by that run.
	/// </summary>
	[HideInInspector]
	public bool skipNextStack;
	
	void TriggerActionSprite.Act.act() {
		act();
	}
	
	/// <summary>
	/// Marks this as a back run; only when the forward run has ended does it lock the stack, play
	/// reversed and return true.
	/// </summary>
	bool IBackStack.back() {
		backing = true;
		if (!ended)
			return false;
		backStack.locked = true;
		goBack = true;
		doAnimation(true, reset : true);
		if (gameData.withTutorial)
			locked = false;
		return true;
	}
	
	public override InputHighlighterButton.DraggingType type {
		get {
			return InputHighlighterButton.DraggingType.Observe;
		}
	}
	
	public void Start() {
		
		backStack = BackStack.getBackStack();
		
		// Game data comes from the scene owning this transform and objects data from the current
		// scene; act() needs the latter for its premium check.
		gameData = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
		
		objectsData = MySceneManager.getCurrent().data[objectsDataString].data as ObjectsData;
		
	}
	
	public GUIState.Place oldPlace = GUIState.Place.Room;
	
	public bool subCamera;
	
	/// <summary>
	/// A forward run applies the Start lists when play begins and the End lists in stop; a reverse
	/// run undoes them in the opposite order with inverted values.
	/// </summary>
	public MonoBehaviour[] enableAtStart;
	public MonoBehaviour[] enableAtEnd;
	
	public MonoBehaviour[] disableAtStart;
	public MonoBehaviour[] disableAtEnd;
	
	/// <summary>
	/// skipAnimation treats the clip length as zero so every timed step runs without playing;
	/// skipResetOnReversing keeps the camera rotation when reversing.
	/// </summary>
	public bool skipAnimation;
	public bool skipResetOnReversing;
	
	public override void act() {
		// Non-premium users are blocked once the high-chair objective reaches its recurrence
		// limit, and the text box is shown instead.
		if (objectiveHighChair != null && objectiveHighChair.currentRecurrences >= objectiveHighChair.numberOfRecurrencesForNonGoldUsers && !objectsData.premium) {
			if(box!=null){
				box.show();
			}
			return;
		}
		
		// An active camera rotation is backed out before the forward run starts.
		if (cameraRotation && cameraRotation.actived)
			cameraRotation.back();
		doAnimation(false, true);
	}
	
	protected void play() {
		// Restarting stops an earlier run that is still waiting on the lock.
		StopCoroutine("playCoroutine");
		StartCoroutine(playCoroutine());
	}
	
	protected IEnumerator playCoroutine() {
		// A locked reverse run waits frame by frame, except in tutorial mode; forward runs never
		// wait.
		while(locked && (reversing && !gameData.withTutorial))
			yield return null;
		
		if (aborted) {
			aborted = false;
			yield break;
		}
		
		// On reverse, the End lists are undone here, mirroring what stop did at the end of the
		// forward run.
		foreach (MonoBehaviour m in reversing ? enableAtEnd : enableAtStart)
			m.enabled = !reversing;
		foreach (MonoBehaviour m in reversing ? disableAtEnd : disableAtStart)
			m.enabled = reversing;
		
		// Example: with a 2 s clip and postTime 0.5, endAnimation fires at 2 s and stop at 2.5 s;
		// with skipAnimation these become 0 and 0.5 s.
		float len = skipAnimation ? 0 : reversing && reverseAnimationClip != null ? reverseAnimationClip.length : animationClip.length;
		
		float stopTime = (reversing ? reversePostTime : postTime)
			+ len;
		
		// Out settings reach the character as soon as reversing starts, while In settings wait
		// until the forward clip ends.
		if (reversing)
			setup(exit : true);
		
		if (!reversing || !skipResetOnReversing)
			resetRotation();
		
		// Captured because the fast branch clears nextFast before the back-stack step needs it.
		bool fast = nextFast;
		
		if (!nextFast) {
			objectToAnimate.Stop(animationClip.name);
			if (reverseAnimationClip != null)
				objectToAnimate.Stop(reverseAnimationClip.name);
			
			if (!skipAnimation) {
				// Without a reverse clip, the forward clip plays backwards at speed -1 from its
				// last frame.
				if (reverseAnimationClip == null || !reversing) {
					objectToAnimate.Rewind(animationClip.name);
					objectToAnimate[animationClip.name].speed = reversing ? -1 : 1;
					objectToAnimate[animationClip.name].normalizedTime = reversing ? 1 : 0;
					objectToAnimate.Play(animationClip.name);
				} else {
					objectToAnimate.Rewind(reverseAnimationClip.name);
					objectToAnimate.Play(reverseAnimationClip.name);
				}
			}
		
			Invoke("endAnimation", len);
			Invoke("stop", stopTime);
			
			if (wait != null)
				Invoke("setupWait", stopTime);
		} else {
			endAnimation ();
			stop();
			
			if (wait != null)
				setupWait();
			
			nextFast = false;
		}
		// Runs started by back() are not pushed again; the stack stays locked until endAnimation
		// or stop, except after a fast run, which has already finished.
		if(permitBack && !goBack){
			if(skipNextStack)
				skipNextStack = false;
			else{
				backStack.addToStack(this);
				if(!fast)
					backStack.locked = true;
			}
		}
	}
	
	protected void stop() {
		ended = true;
		foreach (MonoBehaviour m in reversing ? enableAtStart : enableAtEnd)
			m.enabled = !reversing;
		foreach (MonoBehaviour m in reversing ? disableAtStart : disableAtEnd)
			m.enabled = reversing;
		goBack = false;
		if (permitBack)
			backStack.locked = false;
	}
	
	public bool backing {
		get {
			return goBack;
		}
		protected set {
			goBack = value;
		}
	}
	
	protected void resetRotation() {
		if (cameraRotation)
			cameraRotation.resetRotation(skipAnimation ? 0 : animationClip.length);
	}
	
	/// <summary>
	/// A negative source means "leave unset".
	/// </summary>
	protected void setElement(ref float dest, float source)  {
		if (source >= 0)
			dest = source;
	}
	
	/// <summary>
	/// Applies or reverts this animation's effect on the baby; does nothing without a baby, and
	/// caches the CharacterBase after the first lookup.
	/// </summary>
	protected void setup(bool exit) {
		if (baby == null)
			return;
		if (characterBase == null)
			characterBase = baby.GetComponentInChildren<CharacterBase>();
		
		bool dressing = dressBaby != null && dressBaby.dressing;
		bool washing = washBaby != null && washBaby.washing;
		
		setElement(ref characterBase.currentImmediateCry, exit ? currentImmediateCryOut : currentImmediateCryIn);
		setElement(ref characterBase.currentMinWaitCry, exit ? currentMinWaitCryOut : currentMinWaitCryIn);
		setElement(ref characterBase.currentMaxWaitCry, exit ? currentMaxWaitCryOut : currentMaxWaitCryIn);
		setElement(ref characterBase.currentMinCry, exit ? currentMinCryOut : currentMinCryIn);
		setElement(ref characterBase.currentMaxCry, exit ? currentMaxCryOut : currentMaxCryIn);
		setElement(ref characterBase.currentMinCryAfterPause, exit ? currentMinCryAfterPauseOut : currentMinCryAfterPauseIn);
		setElement(ref characterBase.currentMaxCryAfterPause, exit ? currentMaxCryAfterPauseOut : currentMaxCryAfterPauseIn);
		
		characterBase.currentTransitionTime = 0;
		
		// A counter: +1 on entry and -1 on exit, so entry and exit calls must pair up.
		if (avoidCry)
			characterBase.stopCryNumber += exit ? -1 : 1;
		
		// Sleep is blocked during the animation and allowed again on exit.
		if (avoidSleep)
			characterBase.canSleep =  exit;
	
		// Cries at once when dressing starts with immediateCry, or on exit while dressing or
		// washing if the matching flag allows it.
		if (immediateCry && dressing && !exit || (immediateCryOnReturn && dressing && exit || immediateCryOnReturnWashing && washing && exit))
			characterBase.canCryNow();

		characterBase.setupAnimationNow(false);
	}
	
	protected void doAnimation(bool reverse, bool reset = false) {
	
		if (inputStack == null)
			inputStack = SwapScene.GetScene(null).inputStack;
		
		if (reverse) {
			foreach (GameObject go in objectsDisabled)
				go.SetActive(true);
		}
		
		// The GUI place is cleared for the whole run and set again in endAnimation.
		if (place != GUIState.Place.None) {
			guiInfo.place = GUIState.Place.None;
			guiInfo.change();
		}
		
		reversing = reverse;
	
		// A forward run saves the camera's limits before applying its own, so the reverse run
		// restores the limits from before this animation.
		if (setLimits) {
			if (!reverse) {
				oldMaxHorizontal = cameraRotation.maxHorizontal;
				oldMinHorizontal = cameraRotation.minHorizontal;
				
				oldMaxVertical = cameraRotation.maxVertical;
				oldMinVertical = cameraRotation.minVertical;
				
				oldMaxZoom = cameraRotation.maxZoom;
				oldMinZoom = cameraRotation.minZoom;
				
				oldNaturalZoom = cameraRotation.naturalZoom;
				
				cameraRotation.maxHorizontal = maxHorizontal;
				cameraRotation.minHorizontal = minHorizontal;
				
				cameraRotation.maxVertical = maxVertical;
				cameraRotation.minVertical = minVertical;
				
				cameraRotation.maxZoom = maxZoom;
				cameraRotation.minZoom = minZoom;
				
				cameraRotation.naturalZoom = naturalZoom;
			} else {
				cameraRotation.maxHorizontal = oldMaxHorizontal;
				cameraRotation.minHorizontal = oldMinHorizontal;
				
				cameraRotation.maxVertical = oldMaxVertical;
				cameraRotation.minVertical = oldMinVertical;
				
				cameraRotation.maxZoom = oldMaxZoom;
				cameraRotation.minZoom = oldMinZoom;
				
				cameraRotation.naturalZoom = oldNaturalZoom;
			}
		}
		
		ended = false;
		
		float delay = reverse ? reversePreTime : preTime;
		
		if (endReceiver == null)
			endReceiver = gameObject;
		
		// Input, including the back stack, stays disabled until endAnimation.
		inputStack.disableInputs(withBackStack : true);
			
		endReceiver.SendMessage("startPlayAnimation", reversing, SendMessageOptions.DontRequireReceiver);
		
		// Cancels every pending Invoke on this component, so a new run replaces any pending play,
		// endAnimation, stop or setupWait from an earlier run.
		CancelInvoke();
		
		if (delay == 0 || nextFast)
			play();
		else
			Invoke("play", delay);
	}
	
	protected void setupWait() {
		wait.terminated = true;
	}
	
	/// <summary>
	/// Called when the clip ends, or at once on a fast run: applies the forward effects, restores
	/// input and the GUI, and starts any chained action.
	/// </summary>
	protected void endAnimation() {
		if (!reversing) {
			foreach (GameObject go in objectsDisabled)
				go.SetActive(false);
			
			setup(exit : false);
		}
		inputStack.enableInputs();
		endReceiver.SendMessage("endPlayAnimation", reversing, SendMessageOptions.DontRequireReceiver);
		ended = true;
		goBack = false;
		backing = false;
		
		if (permitBack)
			backStack.locked = false;
		
		if (place != GUIState.Place.None) {
			if (reversing) {
				guiInfo.place = oldPlace;
			} else {
				guiInfo.place = place;
			}
			// subCamera is switched on after a forward run and off after a reverse one.
			if(subCamera)
				guiInfo.subCamera = !reversing;
			guiInfo.change();
		}
	
		if (playNext != null) {
			playNext.act();
			playNext = null;
		}
	}
}
