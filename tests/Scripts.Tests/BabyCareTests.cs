/*
 * Tests for the baby-care jobs. Each test builds the game's start up to the new-game scene with
 * CareRoom.Build and may wire extra parts into that scene through the more callback. It then
 * drives frames with Step and StepUntil, feeds in fake touches and keys, and checks components and
 * saved data. HighChairPlace.In and BathPlace.In make their prefab first and return an
 * Action<CareRoom> that Build runs inside the scene's construction, after the fixed parts exist.
 * Tests that restart call EngineLoop.Reset and build again, then check what the first run saved.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// The room the care tests run in: the new-game scene the start's loader goes on
/// to, built as its scene file would hold it (GUIInfo, Sequence and InputStack on the root, a camera,
/// the GenerateChildren that spawns the baby from its prefab, the quilt, the catalogue lists and the
/// objective manager). The places' prefabs are made before the start, as a prefab made inside a
/// scene's build would wake with the scene.
/// </summary>
public class CareRoom {
	/// <summary>
	/// The scene root and the fixed parts of the room, filled in by the scene callback in Build, so
	/// they stay null until the loader reaches the new-game scene.
	/// </summary>
	public SwapScene scene;
	public GUIInfo gui;
	public InputStack input;
	public Camera camera;
	public GenerateChildren generate;
	public ObjectiveManager objectives;
	public Transform dresses;
	public ObjectViewerInfo[] hairs;

	/// <summary>
	/// Read again on every access, so it is the spawned baby only once GenerateChildren has a first
	/// child; before the scene is built there is none.
	/// </summary>
	public Transform baby { get { return generate.transform.GetChild(0); } }
	public CharacterBase character { get { return baby.GetComponent<CharacterBase>(); } }
	/// <summary>
	/// Looks the entry up by name in the scene's data, and the as cast gives null when the stored
	/// data is of another type than T.
	/// </summary>
	public T Data<T>(string name) where T : BaseData { return scene.data[name].data as T; }

	public static T Add<T>(Transform parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		// Every GameObject already carries a Transform, so asking for Transform returns that one
		// rather than adding a second.
		return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
	}

	/// <summary>A screen rectangle where drags and taps land, on its own object or on owner.</summary>
	public static DropAreaRect Area(Transform owner, Rect rect, string name = null) {
		// With no name the area goes on owner's own object, as for the spoon
		// (Area(spoon.transform, SpoonRect)); with a name it goes on a new child, as "Face" under
		// the high chair.
		var area = name == null ? owner.gameObject.AddComponent<DropAreaRect>() : Add<DropAreaRect>(owner, name);
		area.rect = rect;
		return area;
	}

	public static ObjectViewerInfo Item(Transform parent, string index) {
		// The object's name and its index are the same string, so a dress found by name ("suit")
		// has that index.
		var info = Add<ObjectViewerInfo>(parent, index);
		info.index = index;
		// The BoxCollider is what List collects, so every item passed to List needs one.
		info.gameObject.AddComponent<BoxCollider>();
		return info;
	}

	static ReorderableListBoxCollider List(Transform parent, string name, params ObjectViewerInfo[] items) {
		var list = Add<ReorderableListBoxCollider>(parent, name);
		// Each item's collider is appended in the given order; with no items, as for HomeList, the
		// list stays empty.
		foreach (var i in items)
			list.list.Add(i.GetComponent<BoxCollider>());
		return list;
	}

	/// <summary>An animated model prefab (hair, cap, dress).</summary>
	public static GameObject Model(string name) {
		// The mesh child is named after the model, so Model("Hair") has a child "HairMesh", the
		// name the baby's hairTargetMale and hairTargetFemale point at.
		return EngineLoop.Asset(() => {
			var go = new GameObject(name);
			go.AddComponent<Animation>().clip = new AnimationClip("idle", 2);
			Add<MeshRenderer>(go.transform, name + "Mesh");
			return go;
		});
	}

	/// <summary>The baby's prefab: its character, state, looks, clothes and diaper.</summary>
	static Transform BabyPrefab() {
		// Hair and cap are made as prefabs of their own before the baby, and the baby's
		// CharacterAddInstance parts only refer to them.
		var hair = Model("Hair");
		var cap = Model("Cap");
		return EngineLoop.Asset(() => {
			var go = new GameObject("Baby");
			var anim = go.AddComponent<Animation>();
			anim.clip = new AnimationClip("base", 1);
			anim.AddClip(new AnimationClip("idle", 2), "idle");
			var character = go.AddComponent<Character>();
			character.animationBaby = anim;
			var deform = go.AddComponent<CharacterDeformations>();
			character.deformator = deform;
			var cb = go.AddComponent<CharacterBase>();
			cb.nurseryMovements = go.AddComponent<CharacterNurseryMovements>();
			var tree = Add<CharacterComplexAnimationList>(go.transform, "Animations");
			tree.animationStrings = new[] { "idle" };
			cb.baseAnimation = tree;
			var dresses = go.AddComponent<CharacterManageDresses>();
			dresses.baseAnimation = go.transform;
			var hairAdd = go.AddComponent<CharacterAddInstance>();
			hairAdd.model = hair.transform;
			hairAdd.baseAnimation = go.transform;
			hairAdd.skipTransforms = true;
			// Both adds start disabled. hairAdd is also the instance the material reference reads,
			// and the hair slots below all point at it.
			hairAdd.enabled = false;
			var capAdd = go.AddComponent<CharacterAddInstance>();
			capAdd.model = cap.transform;
			capAdd.skipTransforms = true;
			capAdd.enabled = false;
			var material = go.AddComponent<CharacterMaterialReferenceFromInstance>();
			material.instance = hairAdd;
			var child = go.AddComponent<CharacterGenerateChild>();
			// The hair test registers "hair/male1", which is this pattern with 1 in place of {0}.
			child.maleHairs = "hair/male{0}";
			child.femaleHairs = "hair/female{0}";
			child.hairModel = child.maleHairAdd = child.femaleHairAdd = hairAdd;
			child.hairMaleModel = child.hairFemaleModel = hair.transform;
			child.hairMaterial = child.hairMaterialReference = material;
			child.hairTargetMale = child.hairTargetFemale = "HairMesh";
			child.capModel = capAdd;
			child.deformator = deform;
			var hairTexture = Add<CharacterSetTexture>(go.transform, "HairTexture");
			hairTexture.materialReference = material;
			child.hairSetTextures = new[] { hairTexture };
			go.AddComponent<ChangeShadows>();
			// One Diaper renderer is shared by DiaperHide and DiaperCheck: the bath test reads its
			// enabled flag through DiaperHide, the diaper test its texture through DiaperCheck.
			var diaper = Add<MeshRenderer>(go.transform, "Diaper");
			go.AddComponent<DiaperHide>().renderers = new Renderer[] { diaper };
			var check = go.AddComponent<DiaperCheck>();
			check.renderers = new Renderer[] { diaper };
			check.cleanTexture = new Texture2D(1, 1);
			check.dirtyTexture = new Texture2D(1, 1);
			return go;
		}).transform;
	}

	/// <summary>The start run until the room, the new-game scene, is shown; the device clock of the room (GenerateChildren fake seconds) starts at secondsOfDay.</summary>
	public static CareRoom Build(int secondsOfDay = 12 * 3600, Action<CareRoom> more = null) {
		// The baby prefab and the suit resource are made before the scene is registered, so they
		// exist as assets when the scene's build runs.
		var room = new CareRoom();
		var babyPrefab = BabyPrefab();
		// The catalogue's suit item names this resource in its ConnectedPrefab, so the name must
		// match "dresses/suit".
		Resources.Register("dresses/suit", Model("Suit"));
		Scenes.Register();
		// The new-game scene the loader goes on to, as the scene file would hold it.
		SceneManager.Register(Scenes.NewGame, () => {
			// This callback runs when the loader reaches the new-game scene, not when it is
			// registered, so room's fields are set only during the stepping loop below.
			room.scene = Scenes.SceneRoot(Scenes.NewGame);
			var root = room.scene.transform;
			room.gui = root.gameObject.AddComponent<GUIInfo>();
			// The care jobs are played after the tutorial.
			room.Data<GameData>("game").withTutorial = false;
			root.gameObject.AddComponent<Sequence>().scene = room.scene;
			var cam = Add<Camera>(root, "Camera");
			cam.tag = "MainCamera";
			room.camera = cam;

			var catalogue = Add<Transform>(root, "Catalogue");
			room.dresses = Add<Transform>(catalogue, "Dresses");
			// The suit goes under Dresses, which becomes baseDresses; premium sits directly under
			// the catalogue.
			var suit = Item(room.dresses, "suit");
			suit.gameObject.AddComponent<ConnectedPrefab>().prefabName = "dresses/suit";
			var premium = Item(catalogue, "premium");

			var areas = Add<DropAreaCollection>(root, "Areas");
			var generate = Add<GenerateChildren>(areas.transform, "Nursery");
			room.generate = generate;
			var quilt = Add<Animation>(root, "Quilt");
			quilt.clip = new AnimationClip("quilt", 1);
			quilt.gameObject.AddComponent<InputObject>();
			var quiltState = quilt.gameObject.AddComponent<QuiltState>();
			quiltState.scene = room.scene;
			quiltState.child = generate.transform;
			// Quilt and nursery refer to each other: the quilt's child is the nursery transform,
			// and the nursery holds the quilt's state.
			generate.quiltState = quiltState;
			generate.scene = room.scene;
			generate.child = babyPrefab;
			generate.premiumObject = premium;
			generate.baseDresses = room.dresses;
			generate.areas = areas.gameObject;
			generate.dressesObjects = List(catalogue, "DressList", suit);
			generate.homeObjects = List(catalogue, "HomeList");
			generate.gamesObjects = List(catalogue, "GamesList");
			generate.otherObjects = List(catalogue, "OtherList");
			var hairs = Add<Transform>(catalogue, "Hairs");
			// Two hair items with hair lists 0 and 1; only the second has ownedObjects set, which
			// the hair test relies on when it expects icon 1 to be activable.
			room.hairs = new[] { Item(hairs, "hair0"), Item(hairs, "hair1") };
			room.hairs[0].hairList = new[] { 0 };
			room.hairs[1].hairList = new[] { 1 };
			room.hairs[1].ownedObjects = 1;
			generate.hairObjects = List(catalogue, "HairList", room.hairs);
			// The device clock is a fake one starting at secondsOfDay; tests move it by setting
			// baseFakeSeconds, as the diaper test does with 10 and 13 hours.
			generate.fakeSeconds = true;
			generate.baseFakeSeconds = secondsOfDay;
			generate.speedFakeSeconds = 1;
			var gift = Add<GiftAction>(root, "Gift");
			gift.gameObject.AddComponent<MyButton>();
			gift.button = gift.GetComponent<MyButton>();
			gift.normalImages = new Texture[] { new Texture2D(1, 1) };
			gift.pressedImages = new Texture[] { new Texture2D(1, 1) };
			gift.guiInfo = room.gui;
			gift.scene = room.scene;
			gift.generateChildren = generate;
			generate.giftAction = gift;

			room.objectives = Add<ObjectiveManager>(root, "Objectives");
			room.objectives.scene = room.scene;
			room.objectives.baby = generate.transform;
			room.objectives.generateChildren = generate;
			room.objectives.dynamicNumber = 0;

			// Places run here, after the camera, gui, nursery and objective manager exist, since
			// they wire themselves to those; InputStack is added after every part they add.
			if (more != null)
				more(room);
			room.input = root.gameObject.AddComponent<InputStack>();
		});
		// The engine builds the first scene and is stepped at 30 frames per second until the
		// current scene is the new-game one and enabled.
		EngineLoop.Build(Scenes.BuildFirst);
		// The cap of 3000 steps is 100 simulated seconds; after it the loop ends and the room is
		// returned even if the scene never showed.
		for (int i = 0; i < 3000 && !(MySceneManager.getCurrent() != null && MySceneManager.getCurrent().sceneName == Scenes.NewGame && MySceneManager.getCurrent().enabled); ++i)
			EngineLoop.Step(1f / 30f);
		return room;
	}

	/// <summary>An objective of the manager, always among the day's (a base objective).</summary>
	public T Objective<T>(string name) where T : Objective {
		// The name is both the object name and objectiveName, and the saved objectives data is
		// keyed by it, as in objectives["highChair"].
		var o = Add<T>(objectives.transform, name);
		o.objectiveName = name;
		o.manager = objectives;
		o.baseObjective = true;
		// allDay with a window from 0 to 24 hours keeps the objective among the day's at any clock
		// time; the diaper test clears allDay and sets its own times.
		o.allDay = true;
		o.startTime = 0;
		o.stopTime = 24 * 3600;
		return o;
	}
}

/// <summary>The high-chair place of the room: its PlayAnimation, HighChairAction, spoon, plate and cup.</summary>
public class HighChairPlace {
	/// <summary>
	/// Screen rectangles the tests aim at by their centres: spoon (150,150), plate (500,150), face
	/// (700,500), cup (1050,150).
	/// </summary>
	public static readonly Rect SpoonRect = new Rect(100, 100, 100, 100), PlateRect = new Rect(400, 100, 200, 100);
	public static readonly Rect FaceRect = new Rect(600, 400, 200, 200), CupRect = new Rect(1000, 100, 100, 100);
	public PlayAnimation place;
	public HighChairAction chair;
	public ChildAnimationOnDragSpoon spoon;
	public ChildAnimationOnDragWater cup;
	public ObjectiveHighChair objective;
	public Transform seat, waterLevel;

	/// <summary>The place, built into the room; prefabs are made before the room.</summary>
	public static Action<CareRoom> In(Action<HighChairPlace> built) {
		// The drop prefab is made when In is called, before Build, and the returned action
		// captures it for every room it builds into.
		var drop = EngineLoop.Asset(() => new GameObject("Drop").AddComponent<DropSpoon>().gameObject).GetComponent<DropSpoon>();
		return room => built(Build(room, drop));
	}

	static HighChairPlace Build(CareRoom room, DropSpoon drop) {
		var p = new HighChairPlace();
		var root = room.scene.transform;
		room.Data<ObjectsData>("objects").helpHighChairDone = true;
		// One 100 by 20 texture stands in for every bar, overlay and spoon-number image of the
		// chair.
		var tex = new Texture2D(100, 20);
		var go = CareRoom.Add<Transform>(root, "HighChair").gameObject;

		// The objective is made first so the PlayAnimation and the chair below can both refer to
		// it.
		p.objective = room.Objective<ObjectiveHighChair>("highChair");
		p.objective.inactiveForDays = 0;
		p.objective.numberOfRecurrences = 1;

		var fade = CareRoom.Add<FullscreenFade>(root, "Fade");
		fade.plane = CareRoom.Add<MeshRenderer>(fade.transform, "Plane");
		fade.plane.sharedMaterial = new Material();

		p.place = go.AddComponent<PlayAnimation>();
		p.place.objectToAnimate = go.AddComponent<Animation>();
		p.place.animationClip = new AnimationClip("toHighChair", 1);
		p.place.objectToAnimate.AddClip(p.place.animationClip, "toHighChair");
		p.place.place = GUIState.Place.HighChair;
		p.place.guiInfo = room.gui;
		p.place.baby = room.generate.transform;
		// This place adds a CameraRotation to the camera; BathPlace.Place reuses one when it is
		// already there.
		p.place.cameraRotation = room.camera.gameObject.AddComponent<CameraRotation>();
		p.place.objectiveHighChair = p.objective;

		p.chair = go.AddComponent<HighChairAction>();
		p.seat = CareRoom.Add<Transform>(go.transform, "Seat");
		p.chair.child = room.generate.transform;
		p.chair.target = p.seat;
		p.chair.backTarget = room.generate.transform.parent;
		p.chair.fadeCamera = fade;
		p.chair.objectsDataString = "objects";
		p.chair.bar = p.chair.overlay = p.chair.spoonLife = p.chair.indicator = tex;
		p.chair.spoonsNumbers = new Texture[] { tex, tex, tex };
		p.chair.relativeXsForMiniSpoons = new[] { 0.1f, 0.2f, 0.3f, 0.4f };
		// With these values the first test reads hungry as exactly 100 on entering; the other
		// tests change initialHungryCenter to 50.
		p.chair.initialHungryCenter = 100;
		p.chair.initialHungryHalfSize = 0;
		p.chair.eatCenter = 0;
		p.chair.eatHalfSize = 0;
		p.chair.playAnimation = p.place;
		p.chair.objective = p.objective;
		p.chair.plate = CareRoom.Add<Animation>(go.transform, "Plate");
		p.chair.plate.clip = new AnimationClip("plate", 1);
		p.chair.helpAction = CareRoom.Add<HelpAction>(root, "Help");
		p.chair.slides = CareRoom.Add<HelpSlides>(root, "Slides");
		var bookBar = CareRoom.Add<BarDragInfo>(root, "BookBar");
		p.chair.bookBar = bookBar.gameObject;
		p.chair.bookButton = CareRoom.Add<MyButton>(bookBar.transform, "Book");
		p.chair.goBackDelay = 2;

		var spoon = CareRoom.Add<DragGesture>(go.transform, "Spoon");
		spoon.area = CareRoom.Area(spoon.transform, SpoonRect);
		// The depth of 5 matches targetDepth, where the spoon is held while dragged.
		spoon.transform.position = new Vector3(0, 0, 5);
		p.spoon = spoon.gameObject.AddComponent<ChildAnimationOnDragSpoon>();
		p.spoon.gameObject.AddComponent<AudioSource>();
		p.spoon.faceArea = CareRoom.Area(go.transform, FaceRect, "Face");
		p.spoon.plateArea = CareRoom.Area(go.transform, PlateRect, "PlateArea");
		p.spoon.child = room.generate.transform;
		p.spoon.dragCamera = room.camera;
		p.spoon.targetDepth = 5;
		p.spoon.foodMesh = CareRoom.Add<MeshRenderer>(spoon.transform, "Food");
		p.spoon.highChair = p.chair;
		p.spoon.drop = drop;

		var cup = CareRoom.Add<DragGesture>(go.transform, "Cup");
		cup.area = CareRoom.Area(cup.transform, CupRect);
		p.cup = cup.gameObject.AddComponent<ChildAnimationOnDragWater>();
		// The cup aims at the spoon's face area, so both the spoon and the cup are dragged to
		// FaceRect's centre.
		p.cup.babyArea = p.spoon.faceArea;
		p.cup.child = room.generate.transform;
		p.cup.dragCamera = room.camera;
		p.cup.targetDepth = 5;
		// No InputObject is added here, so this reads the one already on the cup's object; the cup
		// test reads it too to see when the cup takes drags.
		p.cup.water = cup.GetComponent<InputObject>();
		p.cup.waterReference = p.waterLevel = CareRoom.Add<Transform>(cup.transform, "Water");
		p.cup.waterMinimum = CareRoom.Add<Transform>(cup.transform, "Min");
		p.cup.waterMaximum = CareRoom.Add<Transform>(cup.transform, "Max");
		// Min stays at the origin and Max is at y 1; the cup test expects the Water transform at y
		// 1, 0.5 and 0, matching waterLevels after each sip.
		p.cup.waterMaximum.position = new Vector3(0, 1, 0);
		p.cup.waterLevels = new[] { 1f, 0.5f, 0f };
		p.cup.info = CareRoom.Item(cup.transform, "water");
		p.cup.highChair = p.chair;
		p.cup.dispatcher = cup.gameObject.AddComponent<AreaSelector>();
		p.cup.babyTransform = room.generate.transform;
		p.cup.hiddenAnimations = new[] { "sip" };
		p.chair.water = p.cup;
		// Spoon and cup start inactive; EnterHighChair waits until the spoon is active and
		// enabled, which happens when the chair is entered.
		p.chair.objectsToPlay = new[] { spoon.gameObject, cup.gameObject };
		spoon.gameObject.SetActive(false);
		cup.gameObject.SetActive(false);
		return p;
	}
}

/// <summary>The bath place of the room: its PlayAnimation, the washtub with WashBaby, sponge and soap, and the
/// dress place the bath returns to.</summary>
public class BathPlace {
	/// <summary>
	/// Screen rectangles aimed at by their centres: tub (640,100), sponge (150,150), body
	/// (650,400), soap (1050,150).
	/// </summary>
	public static readonly Rect TubRect = new Rect(540, 50, 200, 100), SpongeRect = new Rect(100, 100, 100, 100);
	public static readonly Rect BodyRect = new Rect(500, 300, 300, 200), SoapRect = new Rect(1000, 100, 100, 100);
	public PlayAnimation place, dressPlace;
	public WashBaby wash;
	public LavatoioAnimation tub;
	public ChildAnimationOnDrag sponge;
	public InputObject spongeInput, soapInput;
	public ObjectiveSimple objective;
	public Transform bath;

	public static Action<CareRoom> In(Action<BathPlace> built) {
		// The foam drop prefab is made when In is called, before the room's build, and captured by
		// the returned action.
		var drop = EngineLoop.Asset(() => new GameObject("Foam").AddComponent<Drop>().gameObject).GetComponent<Drop>();
		return room => built(Build(room, drop));
	}

	/// <summary>
	/// Makes a PlayAnimation with a clip called "to" plus name, as in "toBath" and "toDress", added
	/// to its Animation under that name.
	/// </summary>
	static PlayAnimation Place(CareRoom room, string name, GUIState.Place where) {
		var place = CareRoom.Add<PlayAnimation>(room.scene.transform, name);
		place.objectToAnimate = place.gameObject.AddComponent<Animation>();
		place.animationClip = new AnimationClip("to" + name, 1);
		place.objectToAnimate.AddClip(place.animationClip, place.animationClip.name);
		place.place = where;
		place.guiInfo = room.gui;
		place.baby = room.generate.transform;
		// The camera's CameraRotation is reused when present, so the bath and dress places share
		// one and add it only for the first.
		place.cameraRotation = room.camera.GetComponent<CameraRotation>() ?? room.camera.gameObject.AddComponent<CameraRotation>();
		return place;
	}

	static BathPlace Build(CareRoom room, Drop drop) {
		var p = new BathPlace();
		var root = room.scene.transform;
		p.objective = room.Objective<ObjectiveSimple>("wash");
		// The wash holds this illness objective; its fields are set here only so that it is
		// complete.
		var illness = room.Objective<IllnessObjective>("illness");
		illness.minDaysForSureIllness = 100;
		illness.minDays = 3;
		illness.maxDays = 5;
		illness.patologiesBaseNames = new[] { "cold" };

		var fade = CareRoom.Add<FullscreenFade>(root, "BathFade");
		fade.plane = CareRoom.Add<MeshRenderer>(fade.transform, "Plane");
		fade.plane.sharedMaterial = new Material();

		p.place = Place(room, "Bath", GUIState.Place.Wash);
		p.dressPlace = Place(room, "Dress", GUIState.Place.Dress);

		var tubAnimation = CareRoom.Add<Animation>(root, "Tub");
		// The dressing place sits on the washtub, where WashBaby finds it.
		var dressBaby = tubAnimation.gameObject.AddComponent<DressBaby>();
		dressBaby.child = room.generate.transform;
		dressBaby.enabled = false;
		p.dressPlace.dressBaby = dressBaby;
		p.dressPlace.enableAtStart = new MonoBehaviour[] { dressBaby };
		tubAnimation.clip = new AnimationClip("tubRest", 1);
		tubAnimation.AddClip(new AnimationClip("tubOpen", 1), "tubOpen");
		var tubInput = tubAnimation.gameObject.AddComponent<DragGesture>();
		tubInput.area = CareRoom.Area(tubAnimation.transform, TubRect);
		p.tub = tubAnimation.gameObject.AddComponent<LavatoioAnimation>();
		// The one step is the "tubOpen" clip added above; the tests open the tub by dragging from
		// TubRect's centre 400 pixels down.
		p.tub.steps = new[] { "tubOpen" };
		p.wash = tubAnimation.gameObject.AddComponent<WashBaby>();
		// The end of the bath place's animation is delivered to the washtub object that carries
		// WashBaby.
		p.place.endReceiver = p.wash.gameObject;
		p.place.washBaby = p.wash;
		p.bath = CareRoom.Add<Transform>(tubAnimation.transform, "Water");
		p.wash.child = room.generate.transform;
		p.wash.target = p.bath;
		p.wash.backTarget = room.generate.transform.parent;
		p.wash.fadeCamera = fade;
		p.wash.washObjective = p.objective;
		p.wash.followObjective = true;
		p.wash.illnessObjective = illness;
		p.wash.guiInfo = room.gui;
		p.wash.playAnimation = p.place;
		p.wash.playAnimationDress = p.dressPlace;

		var sponge = CareRoom.Add<DragGesture>(tubAnimation.transform, "Sponge");
		sponge.area = CareRoom.Area(sponge.transform, SpongeRect);
		sponge.transform.position = new Vector3(0, 0, 5);
		p.spongeInput = sponge.GetComponent<InputObject>();
		p.sponge = sponge.gameObject.AddComponent<ChildAnimationOnDrag>();
		p.sponge.mainArea = CareRoom.Area(tubAnimation.transform, BodyRect, "Body");
		p.sponge.faceArea = CareRoom.Area(tubAnimation.transform, new Rect(0, 600, 50, 50), "BathFace");
		p.sponge.child = room.generate.transform;
		p.sponge.dragCamera = room.camera;
		p.sponge.targetDepth = 5;
		p.sponge.input = p.spongeInput;
		p.sponge.drop = drop;
		// With these values the bath test needs two sponge drags, soaped in between, before the
		// wash objective is done.
		p.sponge.washPoints = 2;
		p.sponge.maxDragPoints = 1;
		p.sponge.objectives = new Objective[] { p.objective };
		p.sponge.backObject = p.place;
		p.sponge.washBaby = p.wash;
		p.wash.sponge = p.spongeInput;

		var soap = CareRoom.Add<TouchGesture>(tubAnimation.transform, "Soap");
		soap.area = CareRoom.Area(soap.transform, SoapRect);
		p.soapInput = soap.GetComponent<InputObject>();
		var foam = soap.gameObject.AddComponent<AnimationOnTouch>();
		foam.animationToPlay = soap.gameObject.AddComponent<Animation>();
		// The foam clip is 0.2 long; after two plays the soap's InputObject is disabled, which is
		// why the test taps the soap twice.
		foam.animationToPlay.clip = new AnimationClip("foam", 0.2f);
		foam.numberOfAnimations = 2;
		foam.componentsDisabledAfterNumberAnimations = new MonoBehaviour[] { p.soapInput };
		p.sponge.soap = p.soapInput;
		// The sponge takes drags only in the bath, the soap only once a drag has ended.
		p.wash.enable = new MonoBehaviour[] { p.spongeInput };
		// Both inputs start disabled, so the sponge cannot be dragged before the wash has started.
		p.spongeInput.enabled = false;
		p.soapInput.enabled = false;
		return p;
	}
}

/// <summary>
/// Care tests; the frame stepping, Drag and Tap helpers come from GameTest.
/// </summary>
public class BabyCareTests : GameTest {
	readonly ITestOutputHelper output;
	public BabyCareTests(ITestOutputHelper output) { this.output = output; }

	/// <summary>
	/// Always finger 0 with one tap, so every fake touch continues the same gesture.
	/// </summary>
	static Touch Finger(Vector2 position, Vector2 delta, TouchPhase phase) {
		return new Touch { fingerId = 0, position = position, deltaPosition = delta, deltaTime = Frame, tapCount = 1, phase = phase };
	}

	/// <summary>A finger dragged through the points in turn, held still there for hold frames, then
	/// lifted.</summary>
	protected static void DragThrough(int hold, params Vector2[] points) {
		// Each leg between two points is crossed in 8 Moved frames, so two points take 1 + 8 +
		// hold + 2 frames, e.g. 51 frames for hold 40.
		Input.SetTouches(Finger(points[0], Vector2.zero, TouchPhase.Began));
		Step();
		Vector2 last = points[0];
		for (int k = 1; k < points.Length; ++k)
			for (int i = 1; i <= 8; ++i) {
				// At i = 8 the lerp reaches points[k] exactly, so each leg ends on its point and
				// delta is the step from the previous position.
				Vector2 p = Vector2.Lerp(points[k - 1], points[k], i / 8f);
				Input.SetTouches(Finger(p, p - last, TouchPhase.Moved));
				last = p;
				Step();
			}
		for (int i = 0; i < hold; ++i) {
			Input.SetTouches(Finger(last, Vector2.zero, TouchPhase.Stationary));
			Step();
		}
		Input.SetTouches(Finger(last, Vector2.zero, TouchPhase.Ended));
		Step();
		// A frame with no touches after Ended lets the next gesture begin fresh.
		Input.SetTouches();
		Step();
	}

	void Errors() {
		// Every logged error is written to the test output first, so a failing assert shows them.
		foreach (var e in Debug.errors) output.WriteLine(e);
		Assert.Empty(Debug.errors);
	}

	/// <summary>The high chair of the room, entered from its place and ready for the spoon and cup.</summary>
	static HighChairPlace EnterHighChair(out CareRoom room, Action<HighChairPlace> setup = null) {
		// setup runs inside the scene's build, before the chair is entered, so it can change
		// fields such as initialHungryCenter.
		HighChairPlace chair = null;
		room = CareRoom.Build(more: HighChairPlace.In(c => { chair = c; if (setup != null) setup(c); }));
		var character = room.character;
		Step(5);
		chair.place.act();
		// Waits until the spoon is active, the baby's state says high chair and the fade has
		// cleared; the first test then checks the baby sits on the chair's seat.
		StepUntil(() => chair.spoon.isActiveAndEnabled && character.state.highChair && chair.chair.fadeCamera.factor == 0);
		return chair;
	}

	/// <summary>
	/// Each spoon drag goes spoon, plate, face; two of them give spoons 2, complete the objective,
	/// raise parent points, and the chair then returns the baby to backTarget with no further
	/// input.
	/// </summary>
	[Fact]
	public void TwoSpoonsEatenInTheHighChairCompleteItsObjective() {
		CareRoom room;
		var chair = EnterHighChair(out room);
		var status = room.Data<BabyStatusData>("babyStatus");
		// Points are taken before feeding so the rise can be checked after.
		int points = status.parentPoints;
		Assert.Equal(chair.seat, room.generate.transform.parent);
		Assert.Equal(100f, chair.chair.hungry);

		for (int i = 0; i < 2; ++i)
			DragThrough(0, HighChairPlace.SpoonRect.center, HighChairPlace.PlateRect.center, HighChairPlace.FaceRect.center);

		Assert.Equal(2, chair.chair.spoons);
		Assert.True(chair.objective.done);
		Assert.True(status.parentPoints > points);
		Assert.StartsWith("1 ", room.Data<ObjectiveManager.ObjectiveData>("objectives").objectives["highChair"]);
		StepUntil(() => !room.character.state.highChair && room.generate.transform.parent == chair.chair.backTarget && chair.chair.fadeCamera.factor == 0);
		Errors();
	}

	/// <summary>
	/// Starting from hunger 50, one sip over the face drops the water from 1 to 0.5 and raises
	/// hunger into 57 to 63. The cup is disabled until the sip animation ends, stays off once
	/// empty, and is full again on the next entry.
	/// </summary>
	[Fact]
	public void ASipOverTheBabyLowersTheCupWhichTheNextSessionRefills() {
		CareRoom room;
		var chair = EnterHighChair(out room, c => c.chair.initialHungryCenter = 50);
		// The end of the baby's sip animation, as its node in the animation tree reports it
		// (CharacterComplexAnimation.animationEnded).
		var node = room.baby.GetComponentInChildren<CharacterComplexAnimation>();
		// Sends the animation-end message upwards from the animation-tree node, as the node would
		// at the end of the sip.
		Action sipEnded = () => node.SendMessageUpwards("highLevelAnimationEndedUp", "sip");
		var cupInput = chair.cup.GetComponent<InputObject>();
		Assert.Equal(1f, chair.waterLevel.position.y, 3);

		Drag(HighChairPlace.CupRect.center, HighChairPlace.FaceRect.center);
		Assert.Equal(0.5f, chair.waterLevel.position.y, 3);
		Assert.InRange(chair.chair.hungry, 57f, 63f);
		Assert.False(cupInput.enabled);
		// The end of the sip animation gives the cup back for the next sip.
		sipEnded();
		Assert.True(cupInput.enabled);
		Drag(HighChairPlace.CupRect.center, HighChairPlace.FaceRect.center);
		Assert.Equal(0f, chair.waterLevel.position.y, 3);
		sipEnded();
		// After the second sip the level is 0, and the end of the animation no longer gives the
		// cup back.
		Assert.False(cupInput.enabled);

		// Going back leaves the chair; entering again must refill the water to y 1 and enable the
		// cup.
		BackStack.getBackStack().goBack();
		StepUntil(() => !room.character.state.highChair && chair.chair.fadeCamera.factor == 0);
		chair.place.act();
		StepUntil(() => chair.spoon.isActiveAndEnabled && room.character.state.highChair && chair.chair.fadeCamera.factor == 0);
		Assert.Equal(1f, chair.waterLevel.position.y, 3);
		Assert.True(cupInput.enabled);
		Errors();
	}

	/// <summary>
	/// A feed with two recurrences and a total time of 1: the first feed gives 10 points and is not
	/// yet done, and the button is then not full. Once that time has passed the next feed is due
	/// and completes the objective.
	/// </summary>
	[Fact]
	public void BottleFeedsAreSpacedByTheirTimeAndTheButtonFillsUntilTheNextIsDue() {
		ObjectiveFeed feed = null;
		FeedUpdater updater = null;
		var full = new Texture2D(1, 10);
		var room = CareRoom.Build(more: r => {
			var bottle = CareRoom.Add<Animation>(r.scene.transform, "Bottle");
			bottle.clip = new AnimationClip("bottle", 1);
			feed = r.Objective<ObjectiveFeed>("feed");
			feed.biberon = bottle.gameObject.AddComponent<DragAnimation>();
			feed.withPreciseTime = false;
			feed.totalTime = 1;
			feed.numberOfRecurrences = 2;
			feed.partialRecurrencePoints = 0.1f;
			var progressive = CareRoom.Add<ProgressiveTexture>(r.scene.transform, "FeedButton");
			progressive.top = new Texture2D(1, 10);
			progressive.bottom = new Texture2D(1, 10);
			updater = progressive.gameObject.AddComponent<FeedUpdater>();
			updater.objective = feed;
			updater.lastTexture = full;
		});
		var status = room.Data<BabyStatusData>("babyStatus");
		// No MyButton is added here; the test reads the one already on the updater's object.
		var button = updater.GetComponent<MyButton>();
		Step(5);
		// No feed yet today: one is due and the button shows full.
		Assert.True(feed.current);
		Assert.Same(full, button.pressedImage);
		int points = status.parentPoints;

		feed.tryDone();
		Step();
		Assert.False(feed.done);
		Assert.False(feed.current);
		Assert.Equal(points + 10, status.parentPoints);
		Assert.NotSame(full, button.pressedImage);
		// After one of the two feeds the objective's text for argument 1 is "1".
		Assert.Equal("1", feed.ToString(1));

		// Real time passes beyond the feed's total time; the fake clock is not changed.
		System.Threading.Thread.Sleep(1100);
		Step();
		Assert.True(feed.current);
		Assert.Same(full, button.pressedImage);
		feed.tryDone();
		Assert.True(feed.done);
		Assert.StartsWith("1 ", room.Data<ObjectiveManager.ObjectiveData>("objectives").objectives["feed"]);
		Errors();
	}

	/// <summary>
	/// Starts dressed in the saved suit. Opening the tub hides the diaper and the suit and moves
	/// the baby into the water. Two sponge drags with soap between finish the wash, and the bath
	/// ends at the dress place with the baby undressed and the saved dresses empty.
	/// </summary>
	[Fact]
	public void TheSpongeWashesTheBabyInTheBathAndTheBathReturnsToTheDressPlace() {
		BathPlace bath = null;
		var place = BathPlace.In(b => bath = b);
		// The saved dressing list is set during the build, so the baby wears the suit when the
		// room starts.
		var room = CareRoom.Build(more: r => { place(r); r.Data<CharacterManageDresses.DressingData>("dressing").dresses = new[] { "suit" }; });
		var character = room.character;
		var dresses = room.baby.GetComponent<CharacterManageDresses>();
		var diaper = room.baby.GetComponent<DiaperHide>().renderers[0];
		Step(5);
		bath.place.act();
		StepUntil(() => room.gui.place == GUIState.Place.Wash);

		// The washtub dragged open starts the wash.
		Drag(BathPlace.TubRect.center, BathPlace.TubRect.center + new Vector2(0, 400));
		StepUntil(() => character.state.washing && bath.wash.fadeCamera.factor == 0);
		Assert.Equal(bath.bath, room.generate.transform.parent);
		Assert.False(diaper.enabled);
		// Single also checks that exactly one dress is worn.
		var suit = dresses.dresses.Single().instance.GetComponentInChildren<Renderer>();
		Assert.False(suit.enabled);

		// The drag is held 40 frames on the body before being lifted; after the first one the
		// sponge is off and the wash is not done yet.
		DragThrough(40, BathPlace.SpongeRect.center, BathPlace.BodyRect.center);
		Assert.False(bath.spongeInput.enabled);
		Assert.False(bath.objective.done);
		// The soap, tapped twice, gives the sponge back.
		Tap(BathPlace.SoapRect.center);
		Step(10);
		Tap(BathPlace.SoapRect.center);
		Assert.True(bath.spongeInput.enabled);
		DragThrough(40, BathPlace.SpongeRect.center, BathPlace.BodyRect.center);

		Assert.True(bath.objective.done);
		// The room is seen again at the dress place.
		StepUntil(() => room.gui.place == GUIState.Place.Dress && bath.wash.fadeCamera.factor == 0);
		Assert.False(character.state.washing);
		Assert.Equal(bath.wash.backTarget, room.generate.transform.parent);
		Assert.True(diaper.enabled);
		Assert.Equal("1", room.Data<ObjectiveManager.ObjectiveData>("objectives").objectives["wash"]);
		// The washed baby is undressed, for the dress place.
		Assert.Empty(dresses.dresses);
		// Compared with == rather than Assert.Null, since a destroyed Unity object equals null
		// only through Unity's == operator.
		Assert.True(suit == null);
		Assert.Empty(room.Data<CharacterManageDresses.DressingData>("dressing").dresses);
		Errors();
	}

	/// <summary>
	/// A first run saves the suit and is reset; the second run must wear it at the start, selected
	/// and parented to the baby. In the high chair its feed bonus raises hunger from 50 into 57 to
	/// 63, and the dresses are locked there until the chair is left.
	/// </summary>
	[Fact]
	public void SavedDressesArePutOnAtTheStartAndTheHighChairLocksThem() {
		var first = CareRoom.Build();
		Step(2);
		var saved = first.Data<CharacterManageDresses.DressingData>("dressing");
		saved.dresses = new[] { "suit" };
		// change is called after setting the list, before EngineLoop.Reset ends the first run.
		saved.change();
		EngineLoop.Reset();

		HighChairPlace chair = null;
		GUISync locked = null;
		var place = HighChairPlace.In(c => chair = c);
		var room = CareRoom.Build(more: r => {
			place(r);
			r.dresses.Find("suit").GetComponent<ObjectViewerInfo>().feedBonus = true;
			var state = CareRoom.Add<GUIState>(r.scene.transform, "WhileLocked");
			// A GUIState whose GUISync matches only while dresses are locked; before the chair it
			// must not match.
			state.dressesLockedRequired = state.dressesLocked = true;
			state.childForManageDresses = r.generate.transform;
			locked = state.GetComponent<GUISync>();
		});
		var dresses = room.baby.GetComponent<CharacterManageDresses>();
		Step(5);
		var suit = dresses.dresses.Single();
		Assert.Equal("suit", suit.info.index);
		Assert.True(suit.info.selected);
		Assert.Equal(room.baby, suit.instance.transform.parent);
		Assert.True(suit.instance.GetComponentInChildren<Renderer>().enabled);
		Assert.False(locked.match);

		// A dress with a feed bonus raises the hunger in the high chair and is locked there.
		chair.chair.initialHungryCenter = 50;
		chair.place.act();
		StepUntil(() => room.character.state.highChair && chair.chair.fadeCamera.factor == 0);
		Assert.InRange(chair.chair.hungry, 57f, 63f);
		Assert.True(dresses.locked);
		// The GUI is told of the change so the sync is checked again before match is read.
		room.gui.change();
		Assert.True(locked.match);
		BackStack.getBackStack().goBack();
		StepUntil(() => !room.character.state.highChair && chair.chair.fadeCamera.factor == 0);
		Assert.False(dresses.locked);
		Errors();
	}

	/// <summary>
	/// Opening the hair bar marks icon 0 active and icon 1 selectable. A tap on icon 1 sets hair
	/// number 1 and uses the extra Curls model and the "hair/male1" texture. It saves the number,
	/// and a tap beside the icons closes the bar.
	/// </summary>
	[Fact]
	public void AHairIconChangesTheHairAndSavesIt() {
		HairBar bar = null;
		HairIcon[] icons = null;
		var texture = new Texture2D(4, 4);
		Resources.Register("hair/male1", texture);
		var room = CareRoom.Build(more: r => {
			bar = CareRoom.Add<HairBar>(r.scene.transform, "HairBar");
			bar.gameObject.AddComponent<Canvas>();
			var setup = bar.gameObject.AddComponent<CharacterHairSetup>();
			setup.male = true;
			setup.hairColors = new[] { 0, 1 };
			bar.setups = new[] { setup };
			bar.baby = r.generate.transform;
			bar.startFade = bar.stopFade = bar.gameObject.AddComponent<RectTransform>();
			bar.gameObject.AddComponent<TouchGesture>();
			icons = r.hairs.Select((info, i) => {
				var icon = CareRoom.Add<HairIcon>(bar.transform, "Icon" + i);
				icon.infos = new[] { info };
				icon.checkedObject = CareRoom.Add<Transform>(icon.transform, "Checked").gameObject;
				icon.gameObject.AddComponent<MoveIcon>();
				// Icon i covers x from 100 + 200i to 200 + 200i at y 100 to 200, so icon 0 is at
				// 100 to 200 and icon 1 at 300 to 400.
				icon.gameObject.AddComponent<TouchGesture>().area = CareRoom.Area(icon.transform, new Rect(100 + 200 * i, 100, 100, 100));
				return icon;
			}).ToArray();
			bar.inputs = icons.Select(x => x.GetComponent<InputObject>()).Concat(new[] { bar.GetComponent<InputObject>() }).ToArray();
			// The bar starts inactive and is opened by the test after the room has settled.
			bar.gameObject.SetActive(false);
			// Hair 1 has a model of its own, on an add that is off until that hair is picked.
			var child = r.generate.child.GetComponent<CharacterGenerateChild>();
			child.hairModel = child.gameObject.AddComponent<CharacterAddInstance>();
			child.hairModel.skipTransforms = true;
			child.hairModel.enabled = false;
			child.extraModelsMale = new[] { CareRoom.Model("Curls").transform };
			// The extra male model is tied to hair 1, so picking icon 1 instances Curls.
			child.extraModelsMaleHairs = new[] { 1 };
		});
		var baby = room.Data<BabyData>("baby");
		Step(5);
		Assert.Equal(0, baby.hairNumber);

		bar.gameObject.SetActive(true);
		Step(40);
		Assert.True(icons[0].activated);
		Assert.True(icons[1].activable && !icons[1].activated);
		// (350,150) lies inside icon 1's rectangle.
		Tap(new Vector2(350, 150));
		Assert.Equal(1, baby.hairNumber);
		Assert.True(icons[1].activated && !icons[0].activated);
		Assert.Equal("Curls(Clone)", room.baby.GetComponent<CharacterGenerateChild>().hairModel.instance.name);
		var hair = room.baby.GetComponent<CharacterAddInstance>().instance.GetComponentInChildren<Renderer>();
		Assert.Same(texture, hair.material.mainTexture);
		// A separate data set built from the save reads hair number 1, so the choice was written
		// out.
		Assert.Equal(1, (Scenes.BuildData(new GameObject("Other").transform, "Data", "save")["baby"].data as BabyData).hairNumber);

		// A tap beside the icons closes the bar.
		Tap(new Vector2(640, 600));
		Step(40);
		Assert.False(bar.gameObject.activeSelf);
		Errors();
	}

	/// <summary>
	/// With the clock at 8 hours the morning diaper is current. At 10 hours the baby is dirty, and
	/// at 13 hours, past the morning's stop at 12, the morning one fails and the afternoon one
	/// takes over. Marking it done cleans the baby.
	/// </summary>
	[Fact]
	public void TheCurrentDiaperOfTheDayMakesTheBabyDirtyAndFailsWhenTheNextOnesTimePasses() {
		ObjectiveDiaper morning = null, afternoon = null;
		ObjectViewerInfo diaper = null;
		var room = CareRoom.Build(8 * 3600, r => {
			morning = r.Objective<ObjectiveDiaper>("diaper1");
			afternoon = r.Objective<ObjectiveDiaper>("diaper2");
			foreach (var d in new[] { morning, afternoon }) {
				d.allDay = false;
				d.baby = r.generate.transform;
				d.duration = 3600;
			}
			morning.startTime = 8 * 3600;
			morning.startInitTime = 9 * 3600;
			// The morning stop, the afternoon start and the afternoon stopInitTime are all 12
			// hours, so the two windows meet.
			morning.stopTime = afternoon.startTime = afternoon.stopInitTime = 12 * 3600;
			morning.stopInitTime = 10 * 3600;
			afternoon.stopTime = 16 * 3600;
			morning.nextDiaper = afternoon;
			var configurator = CareRoom.Add<DiaperConfigurator>(r.scene.transform, "Diapers");
			configurator.baby = r.generate.transform;
			diaper = CareRoom.Item(configurator.transform, "diaper");
			configurator.diapers = new[] { diaper };
			morning.diaperConfigurator = afternoon.diaperConfigurator = configurator;
			// A rescan time of 1 lets the 45 steps after the jump to 13 hours reach a rescan of
			// failed objectives.
			r.objectives.rescanFailedObjectivesTime = 1;
		});
		var check = room.baby.GetComponent<DiaperCheck>();
		var renderer = check.renderers[0];
		Step(5);
		Assert.True(morning.current && !afternoon.current);
		Assert.False(check.dirty);

		// At the morning diaper's time (between 9 and 10) the baby gets dirty.
		room.generate.baseFakeSeconds = 10 * 3600;
		Step(2);
		Assert.True(check.dirty);
		Assert.Same(check.dirtyTexture, renderer.material.mainTexture);
		Assert.Same(morning, diaper.objective);

		// Left until the afternoon diaper's time, the morning one fails and hands over.
		room.generate.baseFakeSeconds = 13 * 3600;
		Step(45);
		Assert.True(morning.failed && !morning.current && afternoon.current);
		Assert.Contains("diaper1", room.Data<ObjectiveManager.ObjectiveData>("objectives").failedObjectives);
		Assert.True(check.dirty);
		Assert.Same(afternoon, check.objective);
		Assert.Same(afternoon, diaper.objective);

		// A clean diaper put on the baby (SlotPositioning.addObject) completes the current one.
		diaper.objective.done = true;
		Step();
		Assert.False(check.dirty);
		Assert.Same(check.cleanTexture, renderer.material.mainTexture);
		Assert.StartsWith("1 ", room.Data<ObjectiveManager.ObjectiveData>("objectives").objectives["diaper2"]);
		Errors();
	}

	/// <summary>
	/// Builds a room with an illness objective and two GUI states, one matching while an illness is
	/// active and one while a cure is running. It settles for 5 frames and updates the GUI, so the
	/// syncs are current when returned; the illness test calls it again after a restart.
	/// </summary>
	static CareRoom IllRoom(out IllnessObjective illness, out GUISync ill, out GUISync curing) {
		IllnessObjective o = null;
		GUISync illSync = null, cureSync = null;
		var room = CareRoom.Build(more: r => {
			o = r.Objective<IllnessObjective>("illness");
			o.patologiesBaseNames = new[] { "cold", "fever" };
			o.minDays = 3;
			o.maxDays = 5;
			o.secondsForCure = 2;
			var illState = CareRoom.Add<GUIState>(r.scene.transform, "IllnessButton");
			illState.requireIllnessActive = true;
			illSync = illState.GetComponent<GUISync>();
			var cureState = CareRoom.Add<GUIState>(r.scene.transform, "CureButton");
			cureState.requireCureActive = cureState.cureActive = true;
			cureSync = cureState.GetComponent<GUISync>();
		});
		Step(5);
		room.gui.change();
		illness = o;
		ill = illSync;
		curing = cureSync;
		return room;
	}

	/// <summary>
	/// With daysToIllness 0 the illness is current and only the illness sync matches. Starting the
	/// cure shows a countdown of 1 or 2 seconds from secondsForCure 2. After more than 2 real
	/// seconds and a restart, the illness is done, points rise and neither sync matches.
	/// </summary>
	[Fact]
	public void TheIllnessOfTheDayIsCuredWhenItsCountdownHasEnded() {
		IllnessObjective illness;
		GUISync ill, curing;
		var room = IllRoom(out illness, out ill, out curing);
		int points = room.Data<BabyStatusData>("babyStatus").parentPoints;
		Assert.Equal(0, illness.daysToIllness);
		Assert.True(illness.current);
		Assert.True(ill.match && !curing.match);

		// The medicine given starts the cure.
		illness.startDone();
		room.gui.change();
		Assert.True(curing.match);
		Assert.Matches("^0:00:0[12]$", illness.ToString(0));
		Assert.False(illness.done);

		System.Threading.Thread.Sleep(2100);
		// The room is rebuilt after the wait, so the cure's end is checked on loading the saved
		// state.
		EngineLoop.Reset();
		room = IllRoom(out illness, out ill, out curing);
		Assert.True(illness.done);
		Assert.True(room.Data<BabyStatusData>("babyStatus").parentPoints > points);
		Assert.Equal(-1, illness.healtyAtTicks);
		Assert.False(ill.match || curing.match);
		Errors();
	}

	/// <summary>
	/// The first round opens the tub and presses Escape, checking the baby is back at backTarget.
	/// The second enters the bath and presses Escape without opening the tub; over 90 frames the
	/// fade's largest factor must stay 0, and the place must no longer be Wash.
	/// </summary>
	[Fact]
	public void ABathLeftAgainBeforeTheTubIsOpenedIsLeftWithoutAFade() {
		BathPlace bath = null;
		var room = CareRoom.Build(more: BathPlace.In(b => bath = b));
		var fade = bath.wash.fadeCamera;
		Step(5);
		bath.place.act();
		StepUntil(() => room.gui.place == GUIState.Place.Wash);
		Drag(BathPlace.TubRect.center, BathPlace.TubRect.center + new Vector2(0, 400));
		StepUntil(() => room.character.state.washing && fade.factor == 0);
		Input.PressKey(KeyCode.Escape);
		StepUntil(() => !room.character.state.washing && room.gui.place != GUIState.Place.None && fade.factor == 0);
		Assert.Equal(bath.wash.backTarget, room.generate.transform.parent);

		// Back in the bath and out again with the tub closed: the baby is where it was, no fade.
		bath.place.act();
		StepUntil(() => room.gui.place == GUIState.Place.Wash);
		Input.PressKey(KeyCode.Escape);
		// The largest fade factor seen is kept, so even one darkened frame fails the check.
		float darkest = 0;
		for (int i = 0; i < 90; ++i) {
			Step();
			darkest = Mathf.Max(darkest, fade.factor);
		}
		Assert.Equal(0, darkest);
		Assert.NotEqual(GUIState.Place.Wash, room.gui.place);
		Errors();
	}
}
