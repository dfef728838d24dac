using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the shop, rewards, social and help tests: the start's loader goes on to a scene these
/// tests build, under the SceneManager and its services.
/// </summary>
public abstract class ShopAreaTest : GameTest {
	/// <summary>The loader swaps to a scene holding an InputStack and what build adds; returns it
	/// enabled. shopEntries, if given, replaces the loader's Shop by one holding those entries.</summary>
	protected static SwapScene Room(Action<Transform> build, params (string index, string androidId, bool consumable)[] shopEntries) {
		var manager = Loader();
		if (shopEntries.Length > 0) {
			UnityEngine.Object.DestroyImmediate(manager.transform.Find("Shop").gameObject);
			EngineLoop.Build(() => {
				var shop = Make<Shop>("Shop", manager.transform);
				shop.objectsDataString = "objects";
				foreach (var e in shopEntries) {
					var entry = Make<ShopEntry>(e.index, shop.transform);
					entry.androidId = e.androidId;
					entry.consumable = e.consumable;
				}
			});
		}
		SceneManager.Register(Scenes.NewGame, () => {
			var root = Scenes.SceneRoot(Scenes.NewGame);
			Make<InputStack>("Input", root.transform);
			build(root.transform);
		});
		StepUntil(() => MySceneManager.getCurrent() is SwapScene s && s.sceneName == Scenes.NewGame && s.enabled);
		return MySceneManager.getCurrent();
	}

	protected static T Make<T>(string name, Transform parent) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>No error logged and no exception thrown by a script.</summary>
	protected static void NoErrors() {
		Xunit.Assert.True(Debug.errors.Count == 0, string.Join("\n", Debug.errors));
	}

	protected static T Data<T>(string section) where T : BaseData {
		return MySceneManager.getCurrent().data[section].data as T;
	}

	/// <summary>The save file's section as written on disk.</summary>
	protected JSONObject Saved(string section) {
		string text = File.ReadAllText(Path.Combine(folder, "save0"));
		return new JSONObject(global::Data.getData(text))[section];
	}

	/// <summary>An ObjectiveManager of the scene, with no baby and no clock.</summary>
	protected static ObjectiveManager Objectives(Transform root) {
		var manager = Make<ObjectiveManager>("Objectives", root);
		manager.scene = root.GetComponent<SwapScene>();
		manager.baby = root;
		return manager;
	}

	/// <summary>A base objective of the day, current all day, saved as "0"/"1".</summary>
	protected static ObjectiveSimple Objective(ObjectiveManager manager, string name) {
		var objective = Make<ObjectiveSimple>(name, manager.transform);
		objective.objectiveName = name;
		objective.manager = manager;
		objective.baseObjective = objective.alwaysActive = objective.allDay = true;
		return objective;
	}

	static void Idle(Animation animation) {
		animation.clip = new AnimationClip("idle", 2);
		animation.AddClip(animation.clip, "idle");
	}

	/// <summary>The baby's prefab with what GenerateChildren sets up on it.</summary>
	static Transform BabyPrefab() {
		var hair = EngineLoop.Asset(() => { var h = new GameObject("Hair"); Idle(h.AddComponent<Animation>()); return h; });
		return EngineLoop.Asset(() => {
			var go = new GameObject("Baby");
			go.AddComponent<DropAreaCollection>(); // the drop areas on the baby
			var character = go.AddComponent<Character>();
			character.animationBaby = go.AddComponent<Animation>();
			Idle(character.animationBaby);
			character.deformator = go.AddComponent<CharacterDeformations>();
			var state = go.AddComponent<CharacterBase>();
			state.nurseryMovements = go.AddComponent<CharacterNurseryMovements>();
			var tree = Make<CharacterComplexAnimationList>("Animations", go.transform);
			tree.animationStrings = new[] { "idle" };
			state.baseAnimation = tree;
			go.AddComponent<CharacterManageDresses>().baseAnimation = go.transform;
			var hairAdd = go.AddComponent<CharacterAddInstance>();
			hairAdd.model = hair.transform;
			hairAdd.skipTransforms = true;
			hairAdd.enabled = false;
			var material = go.AddComponent<CharacterMaterialReferenceFromInstance>();
			material.instance = hairAdd;
			var child = go.AddComponent<CharacterGenerateChild>();
			child.hairModel = child.maleHairAdd = child.femaleHairAdd = child.capModel = hairAdd;
			child.hairMaleModel = child.hairFemaleModel = hair.transform;
			child.hairMaterial = child.hairMaterialReference = material;
			child.deformator = character.deformator;
			return go;
		}).transform;
	}

	/// <summary>The room's GenerateChildren (GUIInfo on the root) with the baby, its catalogue
	/// (home items, gifts at random) and the gift button's GiftAction; the clock is fixed at
	/// secondsOfDay.</summary>
	protected static GenerateChildren Nursery(Transform root, float secondsOfDay, params ObjectViewerInfo[] home) {
		root.gameObject.AddComponent<GUIInfo>();
		var baby = BabyPrefab();
		var generate = Make<GenerateChildren>("Nursery", root);
		generate.scene = root.GetComponent<SwapScene>();
		generate.child = baby;
		var quilt = Make<Animation>("Quilt", root);
		Idle(quilt);
		quilt.gameObject.AddComponent<InputObject>();
		generate.quiltState = quilt.gameObject.AddComponent<QuiltState>();
		generate.quiltState.scene = generate.scene;
		generate.quiltState.child = generate.transform;
		generate.fakeSeconds = true;
		generate.baseFakeSeconds = secondsOfDay;
		generate.areas = Make<DropAreaCollection>("Areas", root).gameObject;
		generate.baseDresses = Make<Transform>("Dresses", root);
		generate.premiumObject = Make<ObjectViewerInfo>("premium", root);
		generate.premiumObject.index = "premium";
		var lists = new ReorderableListBoxCollider[5];
		for (int i = 0; i < 5; ++i)
			lists[i] = Make<ReorderableListBoxCollider>("List" + i, root);
		foreach (var info in home)
			lists[1].list.Add(info.GetComponent<BoxCollider>() ?? info.gameObject.AddComponent<BoxCollider>());
		generate.dressesObjects = lists[0];
		generate.homeObjects = lists[1];
		generate.gamesObjects = lists[2];
		generate.otherObjects = lists[3];
		generate.hairObjects = lists[4];
		var gift = Make<GiftAction>("GiftButton", root);
		gift.button = gift.gameObject.AddComponent<MyButton>();
		gift.normalImages = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
		gift.pressedImages = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
		gift.guiInfo = root.GetComponent<GUIInfo>();
		gift.scene = generate.scene;
		gift.generateChildren = generate;
		generate.giftAction = gift;
		return generate;
	}

	/// <summary>A modal box (TextBoxShower) with its picture, text and input.</summary>
	protected static TextBoxShower Box(Transform parent) {
		var box = Make<TextBoxShower>("Box", parent);
		box.gui = box.gameObject.AddComponent<GUITexture>();
		box.text = box.gameObject.AddComponent<MeshRenderer>();
		box.input = box.gameObject.AddComponent<InputObject>();
		box.gui.enabled = box.text.enabled = false;
		return box;
	}
}
