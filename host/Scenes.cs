using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the game's scenes and prefabs would hold for the start to run, built in code: the first
/// scene, the "Loader" scene with the SceneManager and its services, the scenes the loader can go
/// on to, and the "TouchManager" prefab.
/// </summary>
public static class Scenes {
	public const string Loader = "Loader";
	public const string NewGame = "Nursery";
	public const string Continue = "Room";
	/// <summary>The Play Games client id, an inspector value; the stand-in accepts any.</summary>
	public const string ClientId = "host";

	/// <summary>The data sections the code reads, by field name and type.</summary>
	public static readonly (string name, DataField.Type type)[] Sections = {
		("game", DataField.Type.GameData),
		("baby", DataField.Type.BabyData),
		("babyStatus", DataField.Type.BabyStatusData),
		("objects", DataField.Type.ObjectsData),
		("objectives", DataField.Type.ObjectiveData),
		("room", DataField.Type.RoomData),
		("language", DataField.Type.LanguageData),
		("playGames", DataField.Type.PlayGamesData),
		("social", DataField.Type.SocialData),
		("sync", DataField.Type.DataSync),
		("dressing", DataField.Type.DressingData),
	};

	public static void Register() {
		Resources.Register("TouchManager", EngineLoop.Asset(() => {
			var touch = new GameObject("TouchManager");
			touch.AddComponent<EasyTouch>();
			return touch;
		}));
		SceneManager.Register(Loader, BuildLoader);
		SceneManager.Register(NewGame, () => SceneRoot(NewGame));
		SceneManager.Register(Continue, () => SceneRoot(Continue));
	}

	/// <summary>Scene 0: waits its frames, then loads the loader.</summary>
	public static void BuildFirst() {
		new GameObject("LoadLoader").AddComponent<LoadLoader>();
	}

	public static SwapScene SceneRoot(string name) {
		var root = new GameObject(name);
		root.tag = "scene";
		var scene = root.AddComponent<SwapScene>();
		scene.sceneName = name;
		return scene;
	}

	static T Child<T>(Transform parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	public static Data BuildData(Transform parent, string name, string saveString) {
		var data = Child<Data>(parent, name);
		data.saveString = saveString;
		data.fields = Array.ConvertAll(Sections, s => {
			var field = data.gameObject.AddComponent<DataField>();
			field.fieldName = s.name;
			field.type = s.type;
			return field;
		});
		data.gameData = Array.Find(data.fields, f => f.fieldName == "game");
		data.dataSync = Array.Find(data.fields, f => f.fieldName == "sync");
		return data;
	}

	public static void BuildLoader() {
		// Made first so that its Start, which finds the data, comes before the loader's fade-in
		// asks it to sync.
		var sync = new GameObject("DataSync").AddComponent<DataSync>();
		var managerObject = new GameObject("SceneManager");
		var manager = managerObject.AddComponent<MySceneManager>();
		var services = managerObject.transform;

		var data = BuildData(services, "Data", "save");
		data.instantiateBackups = true;
		var remote = BuildData(services, "SyncData", "sync");
		remote.skipSaving = true;

		var languages = Child<LanguageSelector>(services, "Internationalization");
		var english = Child<Language>(languages.transform, "English");
		english.lang = SystemLanguage.English.ToString();
		var entry = languages.GetComponent<LanguageEntry>();
		entry.language = english;
		entry.defaultLanguage = true;
		entry.branch = Child<InternationalizationNode>(languages.transform, "Texts");

		Child<BackStack>(services, "BackStack");
		Child<Shop>(services, "Shop").objectsDataString = "objects";
		Child<PlayGames>(services, "PlayGames").clientId = ClientId;
		Child<Social>(services, "Social");
		Child<Destroyer>(services, "Destroyer");
		Child<Wait>(services, "Wait");
		Child<InputManager>(services, "InputManager");

		// Under the manager, as the scenes it loads are, so the fade steps' messages reach it.
		var loader = SceneRoot(Loader);
		loader.transform.parent = services;
		loader.gameObject.AddComponent<StartStopAutoSyncInFade>();
		var next = loader.gameObject.AddComponent<SwapSceneAfterTime>();
		next.sceneName = NewGame;
		next.continueSceneName = Continue;
		next.level = 1;

		sync.transform.parent = services;
		sync.syncData = remote;
		sync.startScene = loader;
		manager.dataSync = sync;
		manager.firstScene = loader;
		manager.clientId = ClientId;
	}
}
