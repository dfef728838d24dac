/*
 * Runs the carpet mini-game session. endPlayAnimationUse(false) starts start(), which fades, shows
 * the carpet scene and coins, parents the baby to target and then loops. objectSelectedExtra and
 * objectAdded queue the objects the player drops into waitingObjects. Once the queue has stayed
 * unchanged for waitForDrags seconds, each object is played in random order through babyMovement,
 * and each one awards a coin. When no object is left positionable, goBackLater navigates back, and
 * startPlayAnimationUse(true) runs stop() to restore the baby, viewer, coin monitor and games.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class CarpetAction : MonoBehaviour
{
	/// <summary>
	/// Seconds a fade takes to move fadeCamera.factor fully between 0 and 1.
	/// </summary>
	public float fadeTime = 1.0f;
	public float waitAtEnd = 1.0f;
	public float waitForWalking = 1.0f;
	/// <summary>
	/// Quiet period, in seconds, that the drop queue must stay unchanged, with no bar drag, before
	/// the queued objects are played.
	/// </summary>
	public float waitForDrags = 1.0f;

	public GameObject[] hideObjects;
	public GameObject[] showObjects;
	
	public Transform child;
	public Transform target;
	public Transform backTarget;

	public FullscreenFade fadeCamera;

	public Ciuccio[] ciucci;

	public BarDragInfo[] bars;
	public HelpAction helpAction;
	public HelpSlides slides;
	public string objectsDataString;

	public InputObject[] inputs;
	public InputSpecialization input;
	public PlayAnimationUse playAnimation;

	public ObjectViewer exclusiveShower;
	public BarDragInfo showerBar;

	public Transform centralTarget;

	public SlotPositioning[] games;
	public GameObject[] coins;
	public Objective[] showCoins;
	public TextMonitor coinMonitor;

	public Transform objectsReference;

	protected InputStack inputStack;
	protected bool ended = true;

	protected bool canGoBack = false;
	protected BackStack backStack;

	[HideInInspector]
	public bool terminateSlides;

	protected ObjectsData objectsData;
	protected bool gameStarted;
	protected CharacterBase characterBase;
	protected SimpleWalkCycle walkCycle;

	protected bool completedObjective;

	protected Character character;

	/// <summary>
	/// Objects dropped but not yet played. objectAdded fills it, peekObject drains it, and
	/// setup(true) replaces it with an empty list.
	/// </summary>
	protected List<CarpetObject> waitingObjects = new List<CarpetObject>();
	protected System.Random random = new System.Random();

	/// <summary>
	/// The start() or stop() coroutine in progress, kept so the opposite entry point can stop it
	/// before running its own.
	/// </summary>
	protected IEnumerator currentAnimation;

	//restore values
	protected GameObject[] oldExtraReceivers;
	/// <summary>
	/// Cached in Start, including inactive children; start() scans it to decide whether any object
	/// can still be placed.
	/// </summary>
	protected CarpetObject[] allObjects;
	protected bool oldFastRotation;

	//current values
	protected CarpetObject currentCarpetObject;
	protected CarpetObject currentObject;
	protected ObjectViewerInfo currentInfo;

	protected void Start()
	{
		backStack = BackStack.getBackStack();
		
		var scene = SwapScene.GetScene(transform);
		
		objectsData = scene.data[objectsDataString].data as ObjectsData;
		
		inputStack = scene.inputStack;

		characterBase = child.GetComponentInChildren<CharacterBase>();
		walkCycle = child.GetComponentInChildren<SimpleWalkCycle>();

		// Passing true includes inactive objects, so objects hidden at load time are still checked
		// later.
		allObjects = objectsReference.GetComponentsInChildren<CarpetObject>(true);

		removeObjects();
	}

	/// <summary>
	/// Switches the scene between carpet mode (show true) and normal mode: it toggles the two
	/// object lists, input, help and slides in opposite directions.
	/// </summary>
	protected void setup(bool show)
	{
		foreach (var o in hideObjects) {
			o.SetActive(!show);
		}
		foreach (var o in showObjects) {
			o.SetActive(show);
		}
		if (input != null) {
			input.enabled = show;
		}
		if (helpAction != null) {
			helpAction.actived = !show;
		}
		if (slides != null) {
			slides.actived = show;
			slides.stop();
		}

		// A fresh list drops any objects left over from an earlier session.
		if (show) {
			waitingObjects = new List<CarpetObject>();
		}
	}

	protected void addCoin(CarpetObject carpetObject)
	{
		// shift is saved before trigger and finalize and written back as one more than that. Each
		// awarded coin therefore advances it by exactly one, whatever those calls do to it.
		var shift = coinMonitor.shift;

		carpetObject.referenceCoin.trigger(null, null);
		coinMonitor.finalize();

		coinMonitor.shift = shift + 1;
	}

	/// <summary>
	/// Drives fadeCamera.factor from 0 to 1 (fadeIn) or from 1 to 0 over fadeTime, one step per
	/// frame. With fadeTime 1, after 0.5 s the factor is 0.5 either way. The back stack is locked
	/// when a fade-in begins and unlocked only when a fade-out completes.
	/// </summary>
	protected IEnumerator fade(bool fadeIn = true)
	{
		float time = Time.time;

		if (fadeIn) {
			backStack.locked = true;
		}

		while (true) {
			yield return null;
			var t = Mathf.Clamp((Time.time - time) / fadeTime, 0, 1);
			if (!fadeIn) {
				t = Mathf.Clamp(1 - t, 0, 1);
			}
			fadeCamera.factor = t;
			// The first frame already yields before setting the factor, so even fadeTime near zero
			// finishes after one frame.
			if (t >= 1 && fadeIn || t <= 0 && !fadeIn) {
				if (!fadeIn) {
					backStack.locked = false;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Plays one object. The baby turns and walks to it, the screen is faded over the cut, the baby
	/// is parented to babyTarget while the object's animations and sounds play for animationTime,
	/// then it is moved to gameTarget and a coin is awarded. It ends with the factor at 1, and
	/// start() fades back out after the batch.
	/// </summary>
	protected IEnumerator babyMovement(CarpetObject carpetObject)
	{
		walkCycle.instantRotation(carpetObject.gameTarget);

		// currentGame -1 puts the character in its no-game pose for the walk.
		var state = characterBase.state;
		state.currentGame = -1;
		characterBase.state = state;
		characterBase.setupAnimationNow(false);

		currentCarpetObject = carpetObject;
		// The object's coin is hidden here and shown again through addCoin's trigger at the end.
		carpetObject.referenceCoin.gameObject.SetActive(false);

		yield return StartCoroutine("fade", false);
		yield return new WaitForSeconds(waitForWalking);

		yield return StartCoroutine(walkCycle.goTo(carpetObject.babyTarget, carpetObject.gameTarget, carpetObject.distanceRatio, true, false));

		yield return StartCoroutine("fade", true);

		walkCycle.stopGoTo();
		state = characterBase.state;
		state.currentGame = carpetObject.gameId;
		characterBase.state = state;
		characterBase.setupAnimationNow(false);
		
		// Stop and Rewind before Play restart every clip from its beginning, even when it is
		// already playing.
		var anims = carpetObject.parentBabyTarget.GetComponentsInChildren<Animation>();
		foreach (var anim in anims) {
			anim.Stop();
			anim.Rewind();
			anim.Play();
		}

		var audios = carpetObject.parentBabyTarget.GetComponentsInChildren<AudioSource>();
		foreach (var a in audios) {
			a.Play();
		}
		
		walkCycle.resetBabyPosition();

		child.parent = carpetObject.babyTarget;
		child.localRotation = Quaternion.identity;
		child.localPosition = Vector3.zero;
		
		walkCycle.baseJoint.localPosition = Vector3.zero;
		walkCycle.baseJoint.localRotation = Quaternion.identity;
		
		yield return StartCoroutine("fade", false);

		yield return new WaitForSeconds(carpetObject.animationTime);

		yield return StartCoroutine("fade", true);
		walkCycle.instantRotation(centralTarget);
		
		state = characterBase.state;
		state.currentGame = -1;
		characterBase.state = state;
		characterBase.setupAnimationNow(false);
		
		child.parent = carpetObject.gameTarget;
		child.localRotation = Quaternion.identity;
		child.localPosition = Vector3.zero;
		
		// Deactivating parentBabyTarget makes isPositionable false, so a played object no longer
		// counts toward ending the session.
		carpetObject.parentBabyTarget.gameObject.SetActive(false);

		addCoin(carpetObject);

		foreach (var anim in anims) {
			anim.Stop();
			anim.Rewind();
		}
	}

	/// <summary>
	/// Remembers the CarpetObject and info under the chosen collider for objectAdded. A GUISync
	/// reporting no match leaves the previous selection in place.
	/// </summary>
	protected void objectSelectedExtra(BoxCollider o)
	{
		var sync = o.GetComponent<GUISync>();
		if (sync != null && !sync.match) {
			return;
		}
		
		currentObject = o.GetComponentInChildren<CarpetObject>();
		currentInfo = o.GetComponentInChildren<ObjectViewerInfo>();
	}

	/// <summary>
	/// Relies on objectSelectedExtra having set currentObject and currentInfo beforehand.
	/// </summary>
	protected void objectAdded(Transform t)
	{
		waitingObjects.Add(currentObject);
		currentInfo.insert(false);
	}

	/// <summary>
	/// Removes and returns a random queued object, or null when the queue is empty.
	/// </summary>
	protected CarpetObject peekObject()
	{
		if (waitingObjects.Count == 0) {
			return null;
		}
		int i = random.Next(waitingObjects.Count);
		var result = waitingObjects[i];
		waitingObjects.RemoveAt(i);
		return result;
	}

	/// <summary>
	/// reverse only re-enables input. Otherwise any running start() or stop() is stopped and a new
	/// start() begins, so the session restarts from scratch.
	/// </summary>
	protected void endPlayAnimationUse(bool reverse)
	{
		if (reverse) {
			inputStack.enableInputs();
			return;
		}
		inputStack.disableInputs(inputs, true);
		if (currentAnimation != null) {
			StopCoroutine(currentAnimation);
		}
		currentAnimation = start();
		StartCoroutine(currentAnimation);
	}

	/// <summary>
	/// With reverse, StopAllCoroutines also ends start()'s loop, a pending goBackLater and any
	/// babyMovement or fade in progress before stop() runs.
	/// </summary>
	protected void startPlayAnimationUse(bool reverse)
	{
		StopCoroutine("animate");

		if (!reverse) {
			return;
		}
		if (currentAnimation != null) {
			StopCoroutine(currentAnimation);
		}
		currentAnimation = stop();
		
		StopAllCoroutines();
		StartCoroutine(currentAnimation);

	}

	protected void removeObjects()
	{
		foreach (var game in games) {
			game.removeObject();
		}
	}

	protected IEnumerator start()
	{
		// Cancels a pending navigation from a previous session.
		StopCoroutine("goBackLater");

		yield return StartCoroutine("fade", true);

		setup(true);

		// shift counts the coins whose objective is not current. Such coins, and their games, are
		// hidden. showCoins and games must have at least coins.Length entries.
		coinMonitor.shift = 0;
		for (int i = 0; i < coins.Length; i++) {
			if (!showCoins[i].current && coinMonitor != null) {
				coinMonitor.shift++;
			}
			games[i].gameObject.SetActive(showCoins[i].current);
			coins[i].SetActive(showCoins[i].current);
			var col = coins[i].GetComponentInChildren<CollectCoin>();
			if (col) {
				col.enabled = false;
			}
		}

		if (coinMonitor != null) {
			coinMonitor.extraPoints = 0;
			coinMonitor.alternativeTotal = coins.Length;
			coinMonitor.alternativeMode = true;
			coinMonitor.refreshFast();
		}

		walkCycle.initializePosition();
		
		exclusiveShower.exclusiveMode = true;
		oldExtraReceivers = exclusiveShower.extraReceivers;
		// The viewer reports only to this object during the session; stop() restores the saved
		// receivers.
		exclusiveShower.extraReceivers = new GameObject[] { gameObject };
		
		child.parent = target;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

		foreach (var bar in bars) {
			bar.instantExpansion(false);
		}

		gameStarted = false;

		canGoBack = true;
		ended = false;

		oldFastRotation = walkCycle.rotateFast;
		walkCycle.rotateFast = true;

		removeObjects();

		foreach (var ciuccio in ciucci) {
			ciuccio.delete();
		}

		StopCoroutine("animate");
		StartCoroutine("animate");
		
		var state = characterBase.state;
		state.carpet = true;
		characterBase.state = state;
		characterBase.setupAnimationNow(false);
		
		yield return StartCoroutine("fade", false);
		
		int currentCount = 0;
		float lastTime = Time.time;

		bool endedGame = false;
		bool atLeastOneGame = false;

		// The help slides open automatically only the first time, and the flag is saved through
		// objectsData.change().
		if (!objectsData.helpCarpetDone) {
			objectsData.helpCarpetDone = true;
			objectsData.change();

			slides.ButtonClicked();
		}

		while (true) {
			if (waitingObjects.Count == 0) {
				currentCount = 0;

				yield return null;

				// Checked only after at least one object has played. It scans once per empty frame
				// until no object remains positionable, then starts goBackLater a single time.
				if (!endedGame && atLeastOneGame) {
					endedGame = true;
					foreach (var o in allObjects) {
						if (o.isPositionable) {
							endedGame = false;
							break;
						}
					}
					
					if (endedGame) {
						StartCoroutine("goBackLater");
					}
				}

				continue;
			}
			
			// Any change in queue size, or a drag on showerBar, restarts the quiet timer. Example:
			// with waitForDrags 1 and drops at 10.0 s and 10.4 s, the batch plays no earlier than
			// 11.4 s.
			if (waitingObjects.Count != currentCount || showerBar.currentDragging) {
				lastTime = Time.time;
				currentCount = waitingObjects.Count;
				yield return null;
				continue;
			}

			//it is the same as 2 frames before, we will wait these miliseconds
			if (Time.time - lastTime < waitForDrags) {
				yield return null;
				continue;
			}

			yield return StartCoroutine("fade", true);
			
			// Plays the whole batch under one fade, including objects queued while it runs.
			while (waitingObjects.Count > 0) {
				yield return StartCoroutine(babyMovement(peekObject()));
				atLeastOneGame = true;
			}

			yield return StartCoroutine("fade", false);

			currentCount = 0;
			lastTime = Time.time;
		}
	}

	/// <summary>
	/// canGoBack is cleared, then the back stack goes back to playAnimation after waitAtEnd
	/// seconds.
	/// </summary>
	protected IEnumerator goBackLater()
	{
		canGoBack = false;
		yield return new WaitForSeconds(waitAtEnd);
		backStack.goBack(playAnimation);
	}

	/// <summary>
	/// Undoes start(): it restores the viewer receivers, the baby state, parent and rotation
	/// setting, clears the slots and hides every coin, game and its objectsToHide, all under a
	/// fade.
	/// </summary>
	protected IEnumerator stop()
	{
		ended = true;

		gameStarted = false;
		// stop() can run before Start, so the back stack is fetched here if it is missing.
		if (backStack == null) {
			backStack = BackStack.getBackStack();
		}
		yield return StartCoroutine("fade", true);
		
		exclusiveShower.exclusiveMode = false;
		exclusiveShower.extraReceivers = oldExtraReceivers;

		// stop() may run before Start has cached the components.
		if (characterBase == null) {
			characterBase = child.GetComponentInChildren<CharacterBase>();
			walkCycle = child.GetComponentInChildren<SimpleWalkCycle>();
		}
		setup(false);
		
		var state = characterBase.state;
		state.carpet = false;
		state.currentGame = -1;
		characterBase.state = state;
		characterBase.setupAnimationNow(false);
		
		walkCycle.stopGoTo();
		walkCycle.rotateFast = oldFastRotation;

		walkCycle.resetBabyPosition();
		
		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

		walkCycle.baseJoint.localPosition = Vector3.zero;
		walkCycle.baseJoint.localRotation = Quaternion.identity;

		removeObjects();

		if (coinMonitor != null) {
			coinMonitor.alternativeMode = false;
			coinMonitor.finalize();
			coinMonitor.refreshFast();
		}

		foreach (var coin in coins) {
			coin.SetActive(false);
		}

		foreach (var game in games) {
			game.gameObject.SetActive(false);
			foreach (var g in game.objectsToHide) {
				g.gameObject.SetActive(false);
			}
		}

		yield return StartCoroutine("fade", false);
	}

	protected IEnumerator animate()
	{
		yield break;
	}
}
