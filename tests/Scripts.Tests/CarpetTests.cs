/*
 * Builds a minimal carpet scene and checks one full carpet game from start to end. Build wires a
 * baby, two toys with their objectives, coins and slots, and a room animation whose end is sent to
 * the carpet action. Play must run Build before the test reads the fields it fills. The test plays
 * the room animation and drops each toy with the same two messages the viewer and slot send. It
 * then steps frames until the baby's state changes, checking where the baby is parented and how
 * many coins were won.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Carpet play, the baby crawling to the toys dropped on the mat.</summary>
public class CarpetTests : PlayTest {
	/// <summary>
	/// Filled by Build during Play and read by the test afterwards, so none of these fields is set
	/// before Play returns.
	/// </summary>
	CarpetAction carpet;
	PlayAnimationUse toMat;
	CharacterBase baby;
	CarpetObject[] toys;
	ObjectiveSimple[] objectives;

	/// <summary>
	/// Makes a TextMeshPro object with a TextMonitor added to it, of the given kind, with its start
	/// and end sizes fixed at 36.
	/// </summary>
	static TextMonitor Monitor(Transform root, string name, TextMonitor.MonitorType type) {
		var monitor = Add<TMPro.TextMeshProUGUI>(root, name).gameObject.AddComponent<TextMonitor>();
		monitor.monitorType = type;
		monitor.startSize = monitor.endSize = 36;
		return monitor;
	}

	/// <summary>
	/// Runs inside Play on the scene root. Each toy's objective, coin and slot share the index i,
	/// so objectives[i], toys[i], carpet.coins[i] and carpet.games[i] all belong to the same toy.
	/// </summary>
	void Build(Transform root) {
		var (gui, cam, fade) = Place(root);
		baby = Add<CharacterBase>(root, "Baby");
		var walk = baby.gameObject.AddComponent<SimpleWalkCycle>();
		walk.baseJoint = Add<Transform>(baby.transform, "Hips");
		walk.speed = 1;
		var manager = Add<ObjectiveManager>(root, "Objectives");
		manager.scene = root.GetComponent<SwapScene>();
		manager.baby = root;
		var coins = Monitor(root, "Coins", TextMonitor.MonitorType.Coins);
		var points = Monitor(root, "Points", TextMonitor.MonitorType.ParentPoints);

		carpet = Add<CarpetAction>(root, "Carpet");
		carpet.objectsDataString = "objects";
		// All four waits are 0.2 s. At the base's 1/30 s frame that is 6 frames, which keeps each
		// wait well inside the StepUntil bounds the test uses.
		carpet.fadeTime = carpet.waitAtEnd = carpet.waitForWalking = carpet.waitForDrags = 0.2f;
		carpet.child = baby.transform;
		carpet.target = Add<Transform>(root, "Mat");
		carpet.backTarget = root;
		carpet.fadeCamera = fade;
		carpet.centralTarget = carpet.target;
		carpet.coinMonitor = coins;
		carpet.exclusiveShower = Add<ReorderableListBoxCollider>(root, "ToysViewer").gameObject.AddComponent<ObjectViewer>();
		carpet.showerBar = Add<BarDragInfo>(root, "ToysBar");
		carpet.objectsReference = Add<Transform>(root, "Toys");
		objectives = new ObjectiveSimple[2];
		toys = new CarpetObject[2];
		var slots = new SlotPositioning[2];
		var coinObjects = new GameObject[2];
		for (int i = 0; i < 2; ++i) {
			var objective = objectives[i] = Add<ObjectiveSimple>(manager.transform, "toy" + i);
			objective.objectiveName = "toy" + i;
			objective.manager = manager;
			objective.baseObjective = objective.alwaysActive = objective.allDay = true;
			var item = Add<BoxCollider>(carpet.objectsReference, "Toy" + i);
			var toy = toys[i] = item.gameObject.AddComponent<CarpetObject>();
			toy.info = item.gameObject.AddComponent<ObjectViewerInfo>();
			toy.info.ownedObjects = 1;
			// Ids start at 1, not 0: after toy 0 is dropped, the test waits for currentGame == 1.
			toy.gameId = i + 1;
			toy.gameTarget = Add<Transform>(root, "Beside" + i);
			toy.parentBabyTarget = Add<Transform>(root, "Play" + i);
			// The two play spots sit half a unit to either side of the mat, at x = -0.5 and x =
			// 0.5.
			toy.parentBabyTarget.position = new Vector3(i == 0 ? -0.5f : 0.5f, 0, 0.5f);
			toy.defaultBabyTarget = toy.parentBabyTarget;
			toy.parentBabyTarget.gameObject.AddComponent<Animation>().clip = new AnimationClip("play", 1);
			var coin = Add<CollectCoin>(root, "Coin" + i);
			coin.defaultCoins = coins;
			coin.defaultPoints = points;
			// Ties the coin to this toy's objective. The test sees that objective become done and
			// winCoins rise by one for each toy.
			coin.setupObjective = objective;
			toy.referenceCoin = coin;
			coinObjects[i] = coin.gameObject;
			slots[i] = Add<SlotPositioning>(root, "Slot" + i);
		}
		carpet.games = slots;
		carpet.coins = coinObjects;
		carpet.showCoins = objectives;

		var room = Add<Animation>(root, "Room");
		var clip = new AnimationClip("toMat", 1);
		room.AddClip(clip, clip.name);
		toMat = Add<PlayAnimationUse>(root, "ToMat");
		toMat.objectToAnimate = room;
		toMat.animationClip = clip;
		// The end of the toMat clip is delivered to the carpet object, and that is what starts the
		// carpet game.
		toMat.endReceiver = carpet.gameObject;
		toMat.cameraRotation = cam.gameObject.AddComponent<CameraRotation>();
		toMat.place = GUIState.Place.Carpet;
		toMat.guiInfo = gui;
		carpet.playAnimation = toMat;
	}

	/// <summary>The toy dropped from the viewer on a carpet slot, as the viewer and the slot tell
	/// the carpet.</summary>
	void Drop(int i) {
		// The selection goes to the carpet itself first, then the added message is broadcast down
		// its hierarchy.
		carpet.SendMessage("objectSelectedExtra", toys[i].GetComponent<BoxCollider>());
		carpet.BroadcastMessage("objectAdded", toys[i].transform);
	}

	[Fact]
	public void TheBabyCrawlsToEachDroppedToyEarningItsCoinAndTheGameEndsWhenEveryToyIsDone() {
		Play(Build);
		var objects = Data<ObjectsData>("objects");
		objects.helpCarpetDone = true;
		Data<GameData>("game").withTutorial = false;
		// This is the baseline before play. Each finished toy should add exactly one, giving won +
		// 1 and then won + 2.
		int won = objects.winCoins;

		toMat.act();
		// The room clip lasts 1 s, which is 30 frames, so the 200-frame bound leaves room for the
		// fade and the walk.
		StepUntil(() => baby.state.carpet, 200);
		Assert.Equal(carpet.target, baby.transform.parent);
		Assert.All(carpet.coins, c => Assert.True(c.activeSelf));

		Drop(0);
		StepUntil(() => baby.state.currentGame == 1, 300);
		Assert.Equal(toys[0].defaultBabyTarget, baby.transform.parent);
		StepUntil(() => objectives[0].done, 300);
		Assert.Equal(toys[0].gameTarget, baby.transform.parent);
		Assert.Equal(won + 1, objects.winCoins);
		// Once a toy is done, its play spot is hidden.
		Assert.False(toys[0].parentBabyTarget.gameObject.activeSelf);
		// The other toy can still be played: the game goes on.
		Step(90);
		// With one toy left, the game is still running after 90 frames (3 s).
		Assert.True(baby.state.carpet);

		Drop(1);
		StepUntil(() => objectives[1].done, 600);
		// After the last objective is done, the game ends. The baby ends up parented to the
		// scene's transform instead of the mat.
		StepUntil(() => !baby.state.carpet, 300);
		Assert.Equal(won + 2, objects.winCoins);
		Assert.Equal(scene.transform, baby.transform.parent);
		Assert.Empty(Debug.errors);
	}
}
