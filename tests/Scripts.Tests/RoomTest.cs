using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Base of the room tests: the start runs to the new-game scene, built here as a room
/// with what a test adds (its input stack, GUI info, sequence, main camera and icon sizes).
/// </summary>
public abstract class RoomTest : GameTest {
	protected SwapScene scene;
	protected Camera cam;
	protected GUIInfo info;

	protected static T Add<T>(Transform parent, string name, Vector3 position = default(Vector3)) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>The start, on to the room built by build; returns once the room has faded in.</summary>
	protected SwapScene Room(Action<Transform> build) {
		Scenes.Register();
		SceneManager.Register(Scenes.NewGame, () => {
			scene = Scenes.SceneRoot(Scenes.NewGame);
			var root = scene.transform;
			root.gameObject.AddComponent<InputStack>();
			root.gameObject.AddComponent<InputOptions>();
			root.gameObject.AddComponent<SetupGUI>();
			info = root.gameObject.AddComponent<GUIInfo>();
			info.place = GUIState.Place.Room;
			// Lit, as GenerateChildren leaves it in the day.
			info.lighted = true;
			var sequence = Add<Sequence>(root, "Sequence");
			sequence.scene = scene;
			sequence.permitTutorial = false;
			cam = Add<Camera>(root, "Camera");
			cam.tag = "MainCamera";
			build(root);
		});
		EngineLoop.Build(Scenes.BuildLoader);
		StepUntil(() => MySceneManager.getCurrent() == scene && scene != null && scene.enabled);
		Step(3);
		return scene;
	}

	/// <summary>A box at a world point, on screen through the main camera.</summary>
	protected static GameObject Box(Transform parent, string name, Vector3 position) {
		var box = Add<BoxCollider>(parent, name, position);
		box.size = Vector3.one;
		return box.gameObject;
	}

	protected Vector2 OnScreen(Component c) {
		return cam.WorldToScreenPoint(c.transform.position);
	}

	/// <summary>A bar icon (MyButton) that takes taps and drags through the input stack.</summary>
	protected static ButtonInput Icon(Transform bar, string name, InputHighlighterButton.DraggingType type, BarDragInfo info) {
		var go = new GameObject(name);
		go.transform.parent = bar;
		go.AddComponent<MyButton>();
		var rect = go.AddComponent<DropAreaRect>();
		go.AddComponent<InputObject>().priority = 1;
		go.AddComponent<TouchGesture>().area = rect;
		go.AddComponent<DragGesture>().area = rect;
		var input = go.AddComponent<ButtonInput>();
		input.clickable = true;
		var highlighter = go.AddComponent<InputHighlighterButton>();
		highlighter.type = type;
		highlighter.bar = info;
		return input;
	}

	/// <summary>The main bar, icons laid out along it, dropping on the areas under areas.</summary>
	protected static BarDragInfo Bar(Transform parent, DropArea areas) {
		var bar = Add<BarDragInfo>(parent, "Bar", new Vector3(0.9f, 0.5f, 0));
		bar.mainBar = true;
		bar.dropArea = areas;
		bar.gameObject.AddComponent<DropAreaRect>();
		return bar;
	}

	protected static Material Highlightable(GameObject go) {
		var material = new Material("_HighlightColor", "_HighlightFactor", "_Color");
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		return go.GetComponent<Renderer>().material;
	}

	protected BarDragInfo bar;
	protected ObjectViewer viewer;
	protected ObjectViewerInfo[] items;

	/// <summary>The viewer on an icon of the main bar, over a catalogue of toys (one per category given).</summary>
	protected void BuildViewer(Transform root, params SwipeAction.Cathegory[] categories) {
		var catalogue = Add<Transform>(root, "Catalogue");
		items = categories.Select((c, i) => {
			var item = Box(catalogue, "Toy" + i, Vector3.zero);
			item.SetActive(false);
			var info = item.AddComponent<ObjectViewerInfo>();
			info.ownedObjects = 1;
			info.index = "toy" + i;
			info.swipeCathegory = c;
			item.AddComponent<ConnectedPrefab>().prefabName = "toys/" + i;
			return info;
		}).ToArray();
		var areas = Add<DropAreaCollection>(root, "Areas");
		bar = Bar(root, areas);
		var icon = Icon(bar.transform, "2 Toys", InputHighlighterButton.DraggingType.SlotRoom, bar);
		icon.gameObject.AddComponent<ReorderableListBoxCollider>().realList = items.Select(i => i.GetComponent<BoxCollider>()).ToList();
		viewer = icon.gameObject.AddComponent<ObjectViewer>();
		viewer.expansionCamera = cam;
		icon.GetComponent<ObjectViewerInput>().viewer = viewer;
		var swipe = icon.gameObject.AddComponent<SwipeGesture>();
		swipe.directions = new[] { EasyTouch.SwipeDirection.Left, EasyTouch.SwipeDirection.Right };
		swipe.enabled = false;
		viewer.enable = new MonoBehaviour[] { swipe };
	}

	protected Vector2 IconPosition { get { return viewer.GetComponent<MyButton>().position; } }

	/// <summary>Opens the viewer from its icon and picks the centre item with a second tap.</summary>
	protected void Pick() {
		Tap(IconPosition);
		Step(30);
		Tap(IconPosition);
		Step(30);
	}

	/// <summary>A data section as it is written to the save.</summary>
	protected string Saved(string section) {
		var node = new JSONObject(JSONObject.Type.OBJECT);
		scene.data[section].data.save(ref node);
		return node.ToString();
	}

	protected BabyStatusData Status { get { return scene.data["babyStatus"].data as BabyStatusData; } }

	/// <summary>The day's objectives: each named one current all day.</summary>
	protected ObjectiveManager Objectives(Transform root, params string[] names) {
		var manager = Add<ObjectiveManager>(root, "Objectives");
		manager.scene = scene;
		manager.baby = root;
		scene.objectiveManager = manager;
		foreach (var name in names) {
			var objective = Add<ObjectiveSimple>(manager.transform, name);
			objective.objectiveName = name;
			objective.baseObjective = objective.alwaysActive = objective.allDay = true;
			objective.manager = manager;
		}
		return manager;
	}

	/// <summary>A prefab under Resources, a model with a renderer.</summary>
	protected static GameObject Prefab(string path, System.Action<GameObject> setup = null) {
		var prefab = EngineLoop.Asset(() => {
			var go = new GameObject(path.Replace('/', '-'));
			go.AddComponent<MeshRenderer>();
			if (setup != null)
				setup(go);
			return go;
		});
		Resources.Register(path, prefab);
		return prefab;
	}

	/// <summary>A finger dragged from one point to another; checked before it lifts.</summary>
	protected static void DragAndCheck(Vector2 from, Vector2 to, System.Action beforeLift) {
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		Step();
		for (int i = 1; i <= 10; i++) {
			Input.SetTouches(new Touch { position = Vector2.Lerp(from, to, i / 10f), phase = TouchPhase.Moved });
			Step();
		}
		if (beforeLift != null)
			beforeLift();
		Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
		Step();
		Input.SetTouches();
		Step();
	}

	/// <summary>
	/// The room generator under areas, its clock fixed at hour, spawning a baby whose looks are set
	/// up already (the generator only binds it to the saved data); setup adds to the baby.
	/// </summary>
	protected GenerateChildren Nursery(DropAreaCollection areas, float hour, System.Action<GameObject> setup = null) {
		var root = areas.transform.parent;
		var baby = EngineLoop.Asset(() => {
			var go = new GameObject("Baby");
			go.AddComponent<Character>().enabled = false;
			go.AddComponent<CharacterGenerateChild>().initialized = true;
			go.AddComponent<CharacterBase>().enabled = false;
			go.AddComponent<CharacterManageDresses>();
			if (setup != null)
				setup(go);
			return go;
		});
		var room = Add<GenerateChildren>(areas.transform, "Room");
		room.scene = scene;
		room.child = baby.transform;
		room.fixedSeconds = hour * 3600;
		room.premiumObject = Add<ObjectViewerInfo>(root, "Premium");
		room.dressesObjects = room.homeObjects = room.gamesObjects = room.otherObjects = room.hairObjects = Add<ReorderableListBoxCollider>(root, "Catalogue");
		room.areas = areas.gameObject;
		room.baseDresses = Add<Transform>(root, "Dresses");
		var gifts = room.giftAction = Add<GiftAction>(root, "Gifts");
		gifts.scene = scene;
		gifts.generateChildren = room;
		gifts.guiInfo = info;
		gifts.button = gifts.gameObject.AddComponent<MyButton>();
		gifts.normalImages = gifts.pressedImages = new Texture[] { new Texture2D(1, 1) };
		return room;
	}
}
