using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The room scene as the loader reaches it for a new game, holding what the baby's life needs: the
/// GenerateChildren that spawns the baby prefab (its Character, CharacterBase with an animation
/// tree choosing a clip per state, hair and dresses), the quilt, the objectives and the input
/// stack. The clock is GenerateChildren's own fake clock.
/// </summary>
public class BabyLifeRoom {
	public SwapScene scene;
	public GUIInfo gui;
	public GenerateChildren room;
	public QuiltState quilt;
	public ObjectiveManager objectives;
	public Transform prefab;

	public CharacterBase baby { get { return room.GetComponentInChildren<CharacterBase>(); } }
	public Character character { get { return baby.GetComponent<Character>(); } }
	public T Data<T>(string name) where T : BaseData { return scene.data[name].data as T; }

	/// <summary>The clip a model of the baby shows (its body by default): the heaviest playing state.</summary>
	public string Shown(Animation model = null) {
		var playing = (model ?? character.animationBaby).Cast<AnimationState>().Where(s => s.enabled && s.layer == 0).OrderByDescending(s => s.weight).FirstOrDefault();
		return playing == null ? null : playing.clip.name;
	}

	public static readonly string[] Clips = { "idle", "sit", "cry", "sleep", "hug", "calm", "party" };

	public static GameObject Child(Transform parent, string name) {
		var go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	static AnimationBoolean Flags(GameObject on, Action<AnimationBoolean> set) {
		var b = on.AddComponent<AnimationBoolean>();
		set(b);
		return b;
	}

	/// <summary>A tree leaf playing clip while when holds (its list is skipped otherwise).</summary>
	static CharacterComplexAnimationList Leaf(Transform parent, string clip, Action<AnimationBoolean> when) {
		var go = Child(parent, clip);
		var leaf = go.AddComponent<CharacterComplexAnimationList>();
		leaf.animationStrings = new[] { clip };
		leaf.loop = true;
		var inverse = Flags(go, b => b.defaulting = AnimationBoolean.BooleanValue.True);
		inverse.nextElements = new[] { Flags(go, when) };
		leaf.skipList = inverse;
		return leaf;
	}

	const AnimationBoolean.BooleanValue T = AnimationBoolean.BooleanValue.True, F = AnimationBoolean.BooleanValue.False;

	/// <summary>The baby prefab: one model whose clips the tree chooses by the state flags.</summary>
	static Transform BabyPrefab() {
		return EngineLoop.Asset(() => {
			var go = new GameObject("Baby");
			var model = go.AddComponent<Animation>();
			model.clip = new AnimationClip("pose", 1f);
			foreach (var clip in Clips)
				model.AddClip(new AnimationClip(clip, 1f), clip);
			model.AddClip(new AnimationClip("belly", 1f), "belly");
			var character = go.AddComponent<Character>();
			character.animationBaby = model;
			character.deformator = go.AddComponent<CharacterDeformations>();
			character.deformator.deformations = new[] { "belly" };
			// What the growth events reach in the baby: a body deformation and the first teeth.
			var deform = Child(go.transform, "Deform").AddComponent<GrowthDeform>();
			deform.eventName = "belly";
			deform.deformator = character.deformator;
			var teeth = Child(go.transform, "Teeth").AddComponent<MeshRenderer>();
			teeth.enabled = false;
			teeth.gameObject.AddComponent<GrowthTooth>().target = teeth;

			var tree = Child(go.transform, "Tree").AddComponent<CharacterComplexAnimationList>();
			tree.loop = true;
			tree.changeFactor = 1;
			tree.animationList = new[] {
				Leaf(tree.transform, "party", b => b.birthday = T),
				Leaf(tree.transform, "sleep", b => { b.sleeping = T; b.birthday = F; }),
				Leaf(tree.transform, "hug", b => { b.hugging = T; b.sleeping = F; b.birthday = F; }),
				Leaf(tree.transform, "cry", b => { b.crying = T; b.hugging = F; b.sleeping = F; b.birthday = F; }),
				Leaf(tree.transform, "idle", b => { b.crying = F; b.hugging = F; b.sleeping = F; b.birthday = F; }),
			};
			// The awake set changes with growth: "sit" replaces "idle" on the growth event "sit".
			var idle = (CharacterComplexAnimationList)tree.animationList[4];
			var grown = Child(idle.transform, "Grown").AddComponent<CharacterComplexAnimationGrowthEvent>();
			grown.loop = true;
			grown.baseAnimation = Leaf(grown.transform, "idle", b => { });
			grown.eventList = new[] { "sit" };
			grown.animationList = new[] { Leaf(grown.transform, "sit", b => { }) };
			idle.animationStrings = new string[0];
			idle.animationList = new CharacterComplexAnimation[] { grown };
			var life = go.AddComponent<CharacterBase>();
			life.baseAnimation = tree;
			life.nurseryMovements = go.AddComponent<CharacterNurseryMovements>();

			var hair = go.AddComponent<CharacterAddInstance>();
			hair.model = EngineLoop.Asset(() => {
				var h = new GameObject("Hair");
				var hairModel = h.AddComponent<Animation>();
				hairModel.clip = new AnimationClip("pose", 1f);
				foreach (var clip in Clips)
					hairModel.AddClip(new AnimationClip(clip, 1f), clip);
				return h;
			}).transform;
			hair.skipTransforms = true;
			var hairMaterial = go.AddComponent<CharacterMaterialReferenceFromInstance>();
			hairMaterial.instance = hair;
			var generate = go.AddComponent<CharacterGenerateChild>();
			generate.hairModel = generate.maleHairAdd = generate.femaleHairAdd = hair;
			generate.hairMaleModel = generate.hairFemaleModel = hair.model;
			generate.hairMaterial = generate.hairMaterialReference = hairMaterial;
			generate.deformator = character.deformator;
			generate.maleHairs = generate.femaleHairs = "hair{0}";
			generate.eyes = "eyes{0}";
			go.AddComponent<CharacterManageDresses>().baseAnimation = go.transform;
			go.AddComponent<HugAction>().enabled = false;
			return go;
		}).transform;
	}

	/// <summary>
	/// The loader's start for a new game, reaching this room; configure runs on the room's objects
	/// before they wake, as the editor's values would.
	/// </summary>
	public static BabyLifeRoom Start(Action<BabyLifeRoom> configure = null) {
		var made = new BabyLifeRoom();
		made.prefab = BabyPrefab();
		Scenes.Register();
		SceneManager.Register(Scenes.NewGame, () => made.Build(configure));
		EngineLoop.Build(Scenes.BuildFirst);
		Func<bool> reached = () => made.scene != null && MySceneManager.getCurrent() == made.scene && made.scene.enabled;
		for (int i = 0; i < 3000 && !reached(); ++i)
			EngineLoop.Step(1f / 30f);
		if (!reached())
			throw new Exception("the room was not reached");
		return made;
	}

	void Build(Action<BabyLifeRoom> configure) {
		scene = Scenes.SceneRoot(Scenes.NewGame);
		// The loader's values that cost every frame (a collection, a progressive save with no
		// slot name), set as a shipped game would set them, for the long runs of frames here.
		scene.data.progressiveSaves = "progressive{0}";
		scene.destroyer.collectEveryFrame = false;
		gui = scene.gameObject.AddComponent<GUIInfo>();
		var root = scene.transform;
		scene.gameObject.AddComponent<InputStack>();

		var spawn = Child(root, "Children");
		room = spawn.AddComponent<GenerateChildren>();
		room.scene = scene;
		room.child = prefab;
		room.fakeSeconds = true;
		room.baseFakeSeconds = 12 * 3600;
		scene.gameObject.AddComponent<DropAreaCollection>();
		room.areas = scene.gameObject;
		room.baseDresses = Child(root, "Dresses").transform;
		room.premiumObject = Child(root, "Premium").AddComponent<ObjectViewerInfo>();
		var lists = Child(root, "Catalogue");
		room.dressesObjects = lists.AddComponent<ReorderableListBoxCollider>();
		room.homeObjects = lists.AddComponent<ReorderableListBoxCollider>();
		room.gamesObjects = lists.AddComponent<ReorderableListBoxCollider>();
		room.otherObjects = lists.AddComponent<ReorderableListBoxCollider>();
		room.hairObjects = lists.AddComponent<ReorderableListBoxCollider>();
		var gifts = Child(root, "Gifts").AddComponent<GiftAction>();
		gifts.scene = scene;
		gifts.generateChildren = room;
		gifts.guiInfo = gui;
		gifts.button = Child(root, "GiftButton").AddComponent<MyButton>();
		gifts.normalImages = gifts.pressedImages = new Texture[] { null };
		room.giftAction = gifts;

		var quiltObject = Child(root, "Quilt");
		quiltObject.AddComponent<Animation>().clip = new AnimationClip("unfold", 1f);
		quiltObject.AddComponent<InputObject>();
		quiltObject.AddComponent<DragGesture>();
		quilt = quiltObject.AddComponent<QuiltState>();
		quilt.scene = scene;
		quilt.child = spawn.transform;
		quilt.guiInfo = gui;
		room.quiltState = quilt;

		objectives = Child(root, "Objectives").AddComponent<ObjectiveManager>();
		objectives.scene = scene;
		objectives.baby = spawn.transform;
		objectives.generateChildren = room;
		scene.objectiveManager = objectives;

		if (configure != null)
			configure(this);
	}

	/// <summary>An objective of the day (a fixed one, always chosen), in the manager.</summary>
	public T Objective<T>(string name) where T : Objective {
		var o = Child(objectives.transform, name).AddComponent<T>();
		o.objectiveName = name;
		o.manager = objectives;
		o.baseObjective = true;
		return o;
	}

	/// <summary>Sets the room's clock to that hour of the day.</summary>
	public void Clock(float hours) {
		room.baseFakeSeconds = hours * 3600;
	}
}
