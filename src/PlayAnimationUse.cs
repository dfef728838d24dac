/*
 * Plays one clip forward when used and backwards when the back stack pops it. Around the clip it
 * handles camera limits, the GUI, input and the baby's cry and sleep settings as PlayAnimation
 * does, but without skip, chaining or disable lists. act() runs doAnimation, which calls play
 * after the pre time. playCoroutine then schedules endAnimation at the clip length and stop after
 * the post time. back() reverses only once the forward run has ended.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimationUse : AreaActionBase, IBackStack {
	
	public Animation objectToAnimate;
	public AnimationClip animationClip;	
	public SequenceWait wait;
	public GameObject endReceiver;
	public bool reverseBack;
	
	public CameraRotation cameraRotation;
	public bool setLimits;
	
	public float maxHorizontal = 1, minHorizontal = -1;
	public float maxVertical = 1, minVertical = -1;
	public float zoomPower = 1;
	public float maxZoom = 40, minZoom = 60;
	public float naturalZoom = 60;
	
	protected float oldMaxHorizontal, oldMinHorizontal;
	protected float oldMaxVertical, oldMinVertical;
	protected float oldMaxZoom, oldMinZoom;
	protected float oldNaturalZoom;
	
	public float preTime = 0;
	public float postTime = 0;
	public float reversePreTime = 0;
	public float reversePostTime = 0;
	
	public GameObject[] objectsDisabled;
	
	public GUIState.Place place;
	public GUIInfo guiInfo;
	
	public Transform baby;
	/// <summary>
	/// Cry timings copied onto the character; -1 keeps its current value.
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
		
	public DressBaby dressBaby;
	public WashBaby washBaby;

	protected bool ended = false;
	
	public string gameDataString = "game";
	
	protected BackStack backStack;
	protected bool goBack = false;
	
	protected bool reversing = false;
	
	protected CharacterBase characterBase;
	
	protected InputStack inputStack;
	public bool permitBack = true;
	protected GameData gameData;
	
	/// <summary>
	/// While set, reverse runs wait in playCoroutine unless the game is in tutorial mode.
	/// </summary>
	public bool locked;
	
	public ObjectiveCrawling objectiveCrawling;
	public TextBoxShower box;
	
	/// <summary>
	/// GUI place restored when a reverse run ends.
	/// </summary>
	public GUIState.Place oldPlace = GUIState.Place.Room;
	
	/// <summary>
	/// A forward run switches enableAtStart on when play begins and enableAtEnd on in stop; a
	/// reverse run switches them off in the opposite order.
	/// </summary>
	public MonoBehaviour[] enableAtStart;
	public MonoBehaviour[] enableAtEnd;
	
	/// <summary>
	/// Returns false without reversing while the forward run is still going; otherwise it locks the
	/// back stack and plays backwards.
	/// </summary>
	bool IBackStack.back () {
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
			return InputHighlighterButton.DraggingType.Use;
		}
	}
	
	public void Start() {
		
		backStack = BackStack.getBackStack();
		
		gameData = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
	}
	
	public override void act() {
		
		// Blocked while the crawling objective cannot run, and the text box is shown instead.
		if(objectiveCrawling!=null && !objectiveCrawling.canRun){
			if(box!=null){
				box.show();
			}
			return;
		}
		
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
		while(locked && (reversing && !gameData.withTutorial))
			yield return null;
		
		foreach (MonoBehaviour m in reversing ? enableAtEnd : enableAtStart)
			m.enabled = !reversing;
		
		// Example: a 1.5 s clip with postTime 1 ends the animation at 1.5 s and calls stop at 2.5
		// s.
		float stopTime = (reversing ? reversePostTime : postTime)
			+ animationClip.length;
		
		// Reversing applies the Out cry settings before the clip plays backwards.
		if (reversing)
			setup(exit : true);
		
		objectToAnimate.Stop(animationClip.name);
		
		objectToAnimate.Rewind(animationClip.name);
		// The single clip plays backwards at speed -1, starting from its last frame.
		objectToAnimate[animationClip.name].speed = reversing ? -1 : 1;
		objectToAnimate[animationClip.name].normalizedTime = reversing ? 1 : 0;
		objectToAnimate.Play(animationClip.name);
		
		resetRotation();
	
		Invoke("endAnimation", animationClip.length);
		Invoke("stop", stopTime);
		
		if (wait != null)
			Invoke("setupWait", stopTime);
		
		// Forward runs push themselves and lock the back stack until endAnimation unlocks it.
		if(permitBack && !goBack){
			backStack.addToStack(this);
			backStack.locked = true;
		}
	}
	
	protected void stop() {
		ended = true;
		foreach (MonoBehaviour m in reversing ? enableAtStart : enableAtEnd)
			m.enabled = !reversing;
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
			cameraRotation.resetRotation(animationClip.length);
	}
	
	/// <summary>
	/// Negative sources are ignored.
	/// </summary>
	protected void setElement(ref float dest, float source) {
		if (source >= 0)
			dest = source;
	}
	
	/// <summary>
	/// Applies In (entry) or Out (exit) settings to the baby's CharacterBase, cached after the
	/// first lookup; does nothing without a baby.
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
		
		// Each entry adds one and each exit removes one, so entry and exit must pair up.
		if (avoidCry)
			characterBase.stopCryNumber += exit ? -1 : 1;
		
		if (avoidSleep)
			characterBase.canSleep =  exit;
		
		// Cries at once when dressing starts with immediateCry, or on exit while dressing or
		// washing if the matching flag allows it.
		if (immediateCry && dressing && !exit || immediateCryOnReturn && dressing && exit || immediateCryOnReturnWashing && washing && exit)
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
		
		if (place != GUIState.Place.None) {
			guiInfo.place = GUIState.Place.None;
			guiInfo.change();
		}
		
		reversing = reverse;
	
		// Limits are saved on a forward run and restored from those saved values on reverse.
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
			
		endReceiver.SendMessage("startPlayAnimationUse", reversing, SendMessageOptions.DontRequireReceiver);
		
		// Cancels every pending Invoke on this component, replacing an earlier run's scheduled
		// steps.
		CancelInvoke();
		
		if (delay == 0)
			play();
		else
			Invoke("play", delay);
	}
	
	protected void setupWait() {
		wait.terminated = true;
	}
	
	/// <summary>
	/// Fires at the clip length: forward runs hide objectsDisabled and apply the In settings; both
	/// directions restore input, notify endReceiver and set the GUI place.
	/// </summary>
	protected void endAnimation() {
		if (!reversing) {
			foreach (GameObject go in objectsDisabled)
				go.SetActive(false);
			
			setup(exit : false);
		}
		inputStack.enableInputs();
		endReceiver.SendMessage("endPlayAnimationUse", reversing, SendMessageOptions.DontRequireReceiver);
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
			guiInfo.change();
		}
	
	}
}
