/*
 * Swaps scenes by additive loading. loadScene fades the current SwapScene out, waits for its
 * completeDisabled call, then unloads and destroys it. It then loads the next scene and waits for
 * that scene's SwapScene to call sceneLoaded before fading it in. The current scene is a static
 * field shared by every instance and by the static helpers. The manager also applies a saved
 * shadow choice as a quality level and schedules repeating local notifications through
 * UTNotifications.
 */
using UnityEngine;
using System.Collections;

public class MySceneManager : MonoBehaviour {
	public string playGamesDataString = "playGames";
	public string gameDataString = "game";
	public SwapScene firstScene;
	/// <summary>
	/// Awake seeds this with firstScene, and sceneLoaded replaces it as each new scene wakes.
	/// </summary>
	protected static SwapScene current = null;
	public string clientId;
	public string touchManager = "TouchManager";
	public DataSync dataSync;
	
	public static MySceneManager getManager() {
		return FindObjectOfType(typeof(MySceneManager)) as MySceneManager;
	}
	
	public static SwapScene getCurrent() {
		if (current != null) {
			return current;
		}
		return FindObjectOfType<SwapScene>();
	}

	public int shadowQualitySetting = 2;
	public int notShadowQualitySetting = 7;

	/// <summary>
	/// Null for the first scene, which Start swaps in without loading it here, so there is nothing
	/// to unload.
	/// </summary>
	protected string sceneLoadedString = null;
	protected SwapScene realSceneLoaded = null;
	protected bool unloaded = false;
	public void preLoadScene(string scene) {
	}

	public void loadScene(string next) {
		// Stopping first lets a new request abandon a load in progress and restart from the
		// cleanup step.
		StopCoroutine("loadSceneCoroutine");
		StartCoroutine("loadSceneCoroutine", next);
	}

	public void startDataSync(bool force = false) {
		if (dataSync != null) {
			dataSync.startDataSync(force);
		}
	}
	
	protected IEnumerator loadSceneCoroutine(string next) {
		// clean current scene
		unloaded = false;
		if (current != null) {
			current.exitSwap();
		}
		// SwapScene.fadeRoutine calls completeDisabled at the end of a fade-out, and that call
		// sets unloaded.
		while(!unloaded) {
			yield return null;
		}
		if (sceneLoadedString != null) {
			UnityEngine.SceneManagement.SceneManager.UnloadScene(sceneLoadedString);
		}
		sceneLoadedString = null;
		// The scene root was reparented under this manager, so unloading its scene does not remove
		// it and it must be destroyed directly.
		if (current != null) {
			Destroy(current.gameObject);
		}
		current = null;
		
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// load new scene
		if (forceUpdate) {
			// Set by reloadAndForceUpdate and cleared here, so only that one load forces a data
			// update.
			dataSync.forceUpdate();
			forceUpdate = false;
		}
		yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(next, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		sceneLoadedString = next;
		// spin until the scene is loaded
		while (current == null) {
			yield return null;
		}
		// The new SwapScene disabled itself in Awake when it found the manager; here it is moved
		// under the manager, re-enabled and faded in.
		current.transform.parent = this.transform;
		current.gameObject.SetActive(true);
		current.enabled = true;
		current.swap();
	}
	
	public void reload() {
		loadScene(current.sceneName);
	}

	protected bool forceUpdate = false;
	public void reloadAndForceUpdate() {
		forceUpdate = true;
		reload();
	}

	public void completeDisabled() {
		unloaded = true;
	}

	public void sceneLoaded(SwapScene scene) {
		// Called from each new SwapScene's Awake, which ends the wait in loadSceneCoroutine.
		current = scene;
	}

	public bool isSceneLoaded(string scene) {
		return scene == current.sceneName;
	}

	public void removeScenes() {
	}

	protected static bool notificationsInitialized = false;
	protected void Awake() {
		current = firstScene;
	}
	
	/// <summary>
	/// Initializes UTNotifications once per run and cancels every scheduled notification, so each
	/// run reschedules from an empty list.
	/// </summary>
	public static void initializeNotifications() {
		if (notificationsInitialized) {
			return;
		}
		UTNotifications.Manager.Instance.Initialize(false, 0, false);
		if (notificationsInitialized) {
			return;
		}
		notificationsInitialized = true;
		UTNotifications.Manager.Instance.CancelAllNotifications();
	}

	public static void addInternationalizedWeeklyNotification(int secondsInTheDay, int shiftDays, int id, string title, string text) {
		InternationalizationBase internationalization = getCurrent().internationalization;
		title = internationalization.getValue(title);
		text = internationalization.getValue(text);
		addWeeklyNotification(secondsInTheDay, shiftDays, id, title, text);
	}

	public static void addWeeklyNotification(int secondsInTheDay, int shiftDays, int id, string title, string text) {
		initializeNotifications();
		// For example, 72000 seconds (20:00) requested at 21:00 moves to the next day at 20:00,
		// and shiftDays 2 pushes it to three days from today; it then repeats every 604800
		// seconds.
		System.DateTime date = System.DateTime.Today.AddSeconds(secondsInTheDay);
		if (date < System.DateTime.Now) {
			date = date.AddDays(1); // next day
		}
		date = date.AddDays(shiftDays);
		UTNotifications.Manager.Instance.ScheduleNotificationRepeating(
			      fireDate: date,
			      repeatInterval: 7 * 24 * 60 * 60,
			      contentTitle: title,
			      contentText: text,
			      notifyId: id);
	}
	
	public static void addInternationalizedDailyNotification(int secondsInTheDay, int id, string title, string text) {
		InternationalizationBase internationalization = getCurrent().internationalization;
		title = internationalization.getValue(title);
		text = internationalization.getValue(text);
		addDailyNotification(secondsInTheDay, id, title, text);
	}
	
	public static void addDailyNotification(int secondsInTheDay, int id, string title, string text) {
		initializeNotifications();
		System.DateTime date = System.DateTime.Today.AddSeconds(secondsInTheDay);
		if (date < System.DateTime.Now) {
			date = date.AddDays(1); // next day
		}
		UTNotifications.Manager.Instance.ScheduleNotificationRepeating(
			      fireDate: date,
			      repeatInterval: 24 * 60 * 60,
			      contentTitle: title,
			      contentText: text,
			      notifyId: id);
	}
	
	protected void Start(){
		// SwapScene.Awake creates a touch manager only when it finds no manager, so when a manager
		// exists the touch manager is created here.
		Instantiate(Resources.Load(touchManager));
		initializeNotifications();
		PlayGames.PlayGamesData playGamesData = getCurrent().data[playGamesDataString].data as PlayGames.PlayGamesData;
		// A new install, with no save yet, connects by default; a saved choice is kept.
		if (getCurrent().data.isEmpty)
			playGamesData.connected = true;
		playGamesData.change();
		if (clientId != "") {
			PlayGames.firstSetup(clientId);
		}
		// The first scene is faded in directly rather than through loadScene.
		current.swap();
		setupShadows();
	}

	/// <summary>
	/// With no argument, applies the saved choice; with a value, stores it and calls change first.
	/// Either way, it applies shadowQualitySetting or notShadowQualitySetting, with expensive
	/// changes enabled.
	/// </summary>
	public void setupShadows(bool? shadows = null) {
		GameData gameData = getCurrent().data[gameDataString].data as GameData;
		bool withShadows = false;
		if (shadows == null) {
			withShadows = gameData.withShadows;
		} else {
			withShadows = shadows.Value;
			gameData.withShadows = withShadows;
			gameData.change();
		}
		QualitySettings.SetQualityLevel(withShadows ? shadowQualitySetting : notShadowQualitySetting, true);
	}
}
