/*
 * Represents one loadable scene. In Awake it groups its SwapSceneAction components by level. If it
 * finds a MySceneManager on the object named SceneManager, it registers with it and disables
 * itself until the manager swaps it in; otherwise it fades itself in whenever enabled. Shared
 * services such as data, input, waiter and back stack are looked up lazily among the manager's
 * children, or else instantiated from Resources prefabs and parented there, so they persist across
 * swaps. fadeRoutine runs the actions level by level, lower levels first, and ends a fade-out by
 * calling completeDisabled on the manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwapScene : MonoBehaviour {
	public string internationalizationString = "internationalization";
	public string backStackString = "backStack";
	public string dataString = "data";
	public string inputString = "input";
	public string waiterString = "waiter";
	public string destroyerString = "destroyer";
	public string shopString = "shop";
	public string playGamesString = "playGames";
	public string sceneName;

	public string touchManager = "TouchManager";

	
	/// <summary>
	/// Actions grouped by level; the sorted keys make lower levels run first in both directions,
	/// and actions sharing a level run together.
	/// </summary>
	protected SortedDictionary<float, List<SwapSceneAction>> actions;
	
	public InputStack currentStack = null;
	
	/// <summary>
	/// Caches the first InputStack among the children, inactive ones included; if none exists it
	/// stays null and is searched for again on every read.
	/// </summary>
	public InputStack inputStack {
		get {
			if (currentStack == null) {
				InputStack[] stacks = GetComponentsInChildren<InputStack>(true);
				if (stacks.Length > 0) {
					currentStack = stacks[0];
				}
			}
			return currentStack;
		}
	}
	
	protected MySceneManager _manager = null;
	/// <summary>
	/// Found by the GameObject name SceneManager and then cached; null when the scene runs
	/// standalone.
	/// </summary>
	public MySceneManager manager {
		get {
			if (_manager == null) {
				GameObject obj = GameObject.Find("SceneManager");
				if (obj != null) {
					_manager = obj.GetComponent<MySceneManager>();
				}
			}
			return _manager;
		}
	}
	protected InternationalizationBase _internationalization = null;
	/// <summary>
	/// Checks the manager's direct children for a LanguageSelector, then for any
	/// InternationalizationBase. If none is found, or there is no manager, it instantiates the
	/// prefab named by internationalizationString and parents it to the manager, or to this scene
	/// when standalone. The service properties below use the same find-or-create pattern for their
	/// own type and prefab.
	/// </summary>
	public InternationalizationBase internationalization {
		get {
			if (_internationalization != null) {
				return _internationalization;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					InternationalizationBase language = child.GetComponent<LanguageSelector>();
					if (language == null) {
						language = child.GetComponent<InternationalizationBase>();
					}
					if (language != null) {
						_internationalization = language;
						return _internationalization;
					}
				}
			}
			GameObject inter = GameObject.Instantiate(Resources.Load(internationalizationString)) as GameObject;
			_internationalization = inter.GetComponent<LanguageSelector>();
			if (_internationalization == null) {
				_internationalization = inter.GetComponent<InternationalizationBase>();
			}
			_internationalization.transform.parent = target;
			return _internationalization;
		}
	}
	protected BackStack _backStack = null;
	public BackStack backStack {
		get {
			if (_backStack != null) {
				return _backStack;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					BackStack stack = child.GetComponent<BackStack>();
					if (stack != null) {
						_backStack = stack;
						return _backStack;
					}
				}
			}
			_backStack = (GameObject.Instantiate(Resources.Load(backStackString)) as GameObject).GetComponent<BackStack>();
			_backStack.transform.parent = target;
			return _backStack;
		}
	}
	protected Data _data = null;
	public Data data {
		get {
			if (_data != null) {
				return _data;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					Data c = child.GetComponent<Data>();
					if (c != null) {
						_data = c;
						return _data;
					}
				}
			}
			_data = (GameObject.Instantiate(Resources.Load(dataString)) as GameObject).GetComponent<Data>();
			_data.transform.parent = target;
			return _data;
		}
	}
	protected InputManager _input;
	public InputManager input {
		get {
			if (_input != null) {
				return _input;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					InputManager n = child.GetComponent<InputManager>();
					if (n != null) {
						_input = n;
						return _input;
					}
				}
			}
			_input = (GameObject.Instantiate(Resources.Load(inputString)) as GameObject).GetComponent<InputManager>();
			_input.transform.parent = target;
			return _input;
		}
	}
	protected Wait _waiter = null;
	public Wait waiter {
		get {
			if (_waiter != null) {
				return _waiter;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					Wait w = child.GetComponent<Wait>();
					if (w != null) {
						_waiter = w;
						return _waiter;
					}
				}
			}
			_waiter = (GameObject.Instantiate(Resources.Load(waiterString)) as GameObject).GetComponent<Wait>();
			_waiter.transform.parent = target;
			return _waiter;
		}
	}

	protected Destroyer _destroyer = null;
	public Destroyer destroyer {
		get {
			if (_destroyer != null) {
				return _destroyer;
			}
			// Calling Awake here means a destroyer request made before Unity's Awake still sets
			// the scene up first. The initialized flag makes it a no-op otherwise, including the
			// nested call from Awake's own destroyer.cleanMemory.
			Awake();
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					Destroyer w = child.GetComponent<Destroyer>();
					if (w != null) {
						_destroyer = w;
						return _destroyer;
					}
				}
			}
			_destroyer = (GameObject.Instantiate(Resources.Load(destroyerString)) as GameObject).GetComponent<Destroyer>();
			_destroyer.transform.parent = target;
			return _destroyer;
		}
	}

	protected Shop _shop = null;
	public Shop shop {
		get {
			if (_shop != null) {
				return _shop;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				foreach (Transform child in target) {
					Shop w = child.GetComponent<Shop>();
					if (w != null) {
						_shop = w;
						return _shop;
					}
				}
			}
			_shop = (GameObject.Instantiate(Resources.Load(shopString)) as GameObject).GetComponent<Shop>();
			_shop.transform.parent = target;
			return _shop;
		}
	}

	protected PlayGames _playGames = null;
	public PlayGames playGames {
		get {
			if (_playGames != null) {
				return _playGames;
			}
			Transform target = transform;
			if (manager != null) {
				target = manager.transform;
				// Unlike the other services, searches every descendant of the manager rather than
				// only its direct children.
				PlayGames w = target.GetComponentInChildren<PlayGames>();
				if (w != null) {
					_playGames = w;
					return _playGames;
				}
			}
			_playGames = (GameObject.Instantiate(Resources.Load(playGamesString)) as GameObject).GetComponent<PlayGames>();
			_playGames.transform.parent = target;
			return _playGames;
		}
	}

	
	protected bool initialized = false;
	protected void Awake() {
		if (initialized) {
			return;
		}
		initialized = true;
		// setupScene reads internationalization and backStack, so both services exist before the
		// actions are collected.
		setupScene();
		actions = new SortedDictionary<float, List<SwapSceneAction>>();
		GameObject managerHolder = GameObject.Find("SceneManager");
		MySceneManager managerFound = null;
		if (managerHolder != null) {
			managerFound = managerHolder.GetComponent<MySceneManager>();
		}
		if (managerFound == null) {
			Instantiate(Resources.Load(touchManager));
		}
		// Only actions on this GameObject itself are collected, each filed under its level.
		foreach (SwapSceneAction action in GetComponents<SwapSceneAction>()) {
			if (!actions.ContainsKey(action.level)) {
				actions[action.level] = new List<SwapSceneAction>();
			}
			actions[action.level].Add(action);
		}
		if (managerFound != null) {
			// Disabling here stops OnEnable from fading in by itself; MySceneManager later
			// re-enables the scene and calls swap. Registering sets the manager's current scene
			// and ends its wait for a loaded scene.
			enabled = false;
			_manager = managerFound;
			_manager.sceneLoaded(this);
		}
		destroyer.cleanMemory();
	}
	
	protected void Start() {
		Easer.Initialize();
	}
	
	public void setupScene() {
		BroadcastMessage("changeScene", this, SendMessageOptions.DontRequireReceiver);
		internationalization.BroadcastMessage("changeScene", this, SendMessageOptions.DontRequireReceiver);
		backStack.BroadcastMessage("changeScene", this, SendMessageOptions.DontRequireReceiver);
		TextBoxShower.resetAll();
	}
	
	public void swap() {
		// Restarting cancels any fade still running on this scene before fading in.
		StopAllCoroutines();
		StartCoroutine("fadeRoutine", true);
	}

	protected bool wasEnabled = false;
	protected void OnEnable() {
		wasEnabled = true;
		// Standalone scenes fade in whenever they are enabled; managed ones wait for the manager's
		// swap call.
		if (manager == null) {
			swap();
		}
	}
	
	protected void OnDisable() {
		// No fade-out unless OnEnable has run, for example after the disable in Awake.
		if (!wasEnabled) {
			return;
		}
		StopAllCoroutines();
		// Unity cannot start coroutines on an inactive GameObject, so the fade-out runs only while
		// the object is still active.
		if (gameObject.activeInHierarchy) {
			StartCoroutine("fadeRoutine", false);
		}
	}
	
	public void exitSwap() {
		StopAllCoroutines();
		StartCoroutine("fadeRoutine", false);
	}
	
	public ObjectiveManager objectiveManager;
	public TextBoxShower boxFallback;
	protected IEnumerator fadeRoutine(bool fadeIn) {
		if (fadeIn) {
			waiter.stopWait(true);
			InputStack input = inputStack;
			if (input != null) {
				inputStack.enableInputs();
			}
			setupScene();
		} else {
			InputStack input = inputStack;
			if (input != null) {
				input.disableInputs(withBackStack: true);
			}
		}
		// Within one level, an action that yields null is advanced again in the same frame; any
		// non-null yield, including a YieldInstruction, only parks it in waiting until the next
		// frame. The level ends once no action is active or waiting, so a level holding an instant
		// action and a FadeScene lasts as long as the fade.
		foreach (KeyValuePair<float, List<SwapSceneAction>> level in actions) {
			
			List<IEnumerator> actives = new List<IEnumerator>();
			foreach (SwapSceneAction action in level.Value) {
				actives.Add(action.fade(fadeIn));
			}
			List<IEnumerator> waiting = new List<IEnumerator>();
			while(true) {
				while (actives.Count > 0) {
					List<IEnumerator> newActives = new List<IEnumerator>();
					foreach (IEnumerator iterator in actives) {
						if (!iterator.MoveNext()) {
							continue;
						}
						object current = iterator.Current;
						if (current == null) {
							newActives.Add(iterator);
							continue;
						}
						waiting.Add(iterator);
					}
					actives = newActives;
				}
				if (waiting.Count == 0) {
					break;
				}
				// A frame passes only when some action yielded non-null. The waiting list then
				// becomes the active list, and the emptied active list is reused for waiting.
				yield return 1;
				List<IEnumerator> t = actives;
				actives = waiting;
				waiting = t;
			}
		}
		// After all levels, fade-in enables input again; fade-out disables it again and starts the
		// waiter.
		if (fadeIn) {
			InputStack input = inputStack;
			if (input != null) {
				input.enableInputs();
			}
		} else {
			InputStack input = inputStack;
			if (input != null) {
				inputStack.disableInputs(withBackStack: true);
			}
			waiter.startWait(true);
		}
		// MySceneManager.loadSceneCoroutine waits for this call before it unloads the scene; the
		// bool test on manager is Unity's null check.
		if (manager && !fadeIn) {
			manager.completeDisabled();
		}
	}
	
	/// <summary>
	/// Walks up from t to the nearest SwapScene. With a null t, including after passing the root,
	/// it falls back to the object tagged "primary scene", then "scene", and returns null if
	/// neither exists.
	/// </summary>
	public static SwapScene GetScene(Transform t = null) {
		if (t == null) {
			GameObject scene = GameObject.FindWithTag("primary scene");
			if (scene == null) {
				scene = GameObject.FindWithTag("scene");
			}
			if (scene == null) {
				return null;
			}
			return scene.GetComponent<SwapScene>();
		}
		SwapScene swap = t.GetComponent<SwapScene>();
		if (swap != null) {
			return swap;
		}
		return GetScene(t.parent);
	}
	
	public static Data GetData(Transform t = null) {
		return GetScene(t).data;
	}
	
	public static Destroyer GetDestroyer(Transform t = null) {
		return GetScene(null).destroyer;
	}

	protected void highLevelAnimationEndedUp(string reference) {
		BroadcastMessage("babyAnimationEnded", reference, SendMessageOptions.DontRequireReceiver);
	}
}
