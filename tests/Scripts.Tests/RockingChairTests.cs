/*
 * Builds a room holding the rocking-chair game and plays it through once. The chair prefab is
 * registered under the same resource path that the RockingChair item names, so slot.act() can
 * start the game from the games viewer. While a coin is shown, the test tilts toward it until the
 * objective is done. It then checks that the caught coins count on the coin monitor first and
 * reach the saved winCoins only once the game has left by itself.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rocking-chair mini-game.</summary>
public class RockingChairTests : PlayTest {
	/// <summary>
	/// Set by Build and read by the test and by Shown, so Build must run (through Play) before any
	/// of them is used.
	/// </summary>
	RockingChairAction action;
	SlotPositioningGames slot;
	ObjectiveSimple objective;
	TextMonitor coins;
	ButtonInput back;
	Transform baby;

	/// <summary>
	/// The chair's rocker 2 is what the seated baby's state.rocker must equal later, and Seat is
	/// where the baby is parented once the game starts.
	/// </summary>
	static GameObject ChairPrefab() {
		return EngineLoop.Asset(() => {
			var chair = new GameObject("Chair");
			var game = chair.AddComponent<RockingChairInGame>();
			game.rocker = 2;
			game.babyPosition = Add<Transform>(chair.transform, "Seat");
			game.rockingAnimation = chair.AddComponent<Animation>();
			game.rockingAnimation.clip = new AnimationClip("rock", 1);
			// There are two coins, one front and one back. Both start inactive, and the test reads
			// coin.front to pick the tilt direction.
			game.coins = new[] { true, false }.Select(front => {
				var coin = Add<RockingChairCoin>(chair.transform, front ? "Front" : "Back");
				coin.front = front;
				coin.gameObject.SetActive(false);
				return coin;
			}).ToArray();
			return chair;
		});
	}

	void Build(Transform root) {
		var (gui, cam, fade) = Place(root);
		baby = Add<CharacterBase>(root, "Baby").transform;
		var manager = Add<ObjectiveManager>(root, "Objectives");
		manager.scene = root.GetComponent<SwapScene>();
		manager.baby = root;
		objective = Add<ObjectiveSimple>(manager.transform, "rocking");
		objective.objectiveName = "rocking";
		objective.manager = manager;
		// The chained assignment sets all three flags to true, so the objective is current all
		// day.
		objective.baseObjective = objective.alwaysActive = objective.allDay = true;
		coins = Add<TMPro.TextMeshProUGUI>(root, "Coins").gameObject.AddComponent<TextMonitor>();
		coins.startSize = coins.endSize = 36;

		back = Button(root, "Back", new Vector2(100, 100), 5);
		back.gameObject.AddComponent<BackButton>();
		action = Add<RockingChairAction>(root, "Rocking");
		action.fadeCamera = fade;
		action.targetPosition = Add<Transform>(root, "ChairPlace");
		action.child = baby;
		action.inputs = new[] { back.GetComponent<InputObject>() };
		action.objective = objective;
		action.coinMonitor = coins;
		action.coinSound = action.gameObject.AddComponent<AudioSource>();
		// Each minimum equals its maximum, so coin timing has no random spread: the first coin
		// comes after 1 s, then 1 s waits and 20 s durations.
		action.coinsStartTime = 1;
		action.coinsWaitTimeMin = action.coinsWaitTimeMax = 1;
		action.coinsDurationTimeMin = action.coinsDurationTimeMax = 20;
		action.accelerationLimit = action.globalSpeedLimit = 1;

		var room = Add<Animation>(root, "Room");
		var clip = new AnimationClip("toChair", 1);
		room.AddClip(clip, clip.name);
		var play = Add<PlayAnimation>(root, "ToChair");
		play.objectToAnimate = room;
		play.animationClip = clip;
		play.endReceiver = action.gameObject;
		play.cameraRotation = cam.gameObject.AddComponent<CameraRotation>();
		play.place = GUIState.Place.RockingChair;
		play.guiInfo = gui;
		action.playAnimation = play;

		// Its RockingChair names the resource path that the test registers, and the viewer's list
		// holds this collider so the slot can act on it.
		var item = Add<BoxCollider>(root, "RockingChairItem");
		var chair = item.gameObject.AddComponent<RockingChair>();
		chair.playAnimation = play;
		chair.rockingChairAction = action;
		chair.rockingChair = "games/rockingChair";
		var viewer = Add<ReorderableListBoxCollider>(root, "GamesViewer");
		viewer.realList.Add(item);
		slot = Add<SlotPositioningGames>(root, "Slot");
		slot.viewer = viewer.gameObject.AddComponent<ObjectViewer>();
	}

	/// <summary>
	/// The baby is parented under Seat, and Seat under the chair root, so the search starts at the
	/// chair. Coins that are still inactive are skipped, so this returns null while no coin is
	/// shown.
	/// </summary>
	RockingChairCoin Shown() {
		return baby.parent.parent.GetComponentsInChildren<RockingChairCoin>().FirstOrDefault();
	}

	[Fact]
	public void TiltingRocksTheSeatedBabyToCatchEveryCoinThenTheGameLeavesByItselfAndCommitsThem() {
		Resources.Register("games/rockingChair", ChairPrefab());
		Play(Build);
		Data<GameData>("game").withTutorial = false;
		var objects = Data<ObjectsData>("objects");
		int won = objects.winCoins;

		slot.act();
		// Waits up to 200 steps for the game to reparent the baby onto the chair's seat.
		StepUntil(() => baby.parent != null && baby.parent.name == "Seat", 200);
		Assert.True(baby.GetComponent<CharacterBase>().state.rocking);
		Assert.Equal(2, baby.GetComponent<CharacterBase>().state.rocker);
		StepUntil(() => {
			var coin = Shown();
			// Example: a front coin tilts by -1, a back coin by +1, and no coin holds level at 0.
			Tilt(coin == null ? 0 : coin.front ? -1 : 1);
			return objective.done;
		}, 900);
		// Both coins are caught, but winCoins stays unchanged while the game runs.
		Assert.Equal(2, coins.extraPoints);
		Assert.Equal(won, objects.winCoins);

		// The game ends by itself and the baby goes back under the room root.
		StepUntil(() => baby.parent.name == "Root" || baby.parent == scene.transform, 300);
		// Leaving commits the two coins to the saved total.
		Assert.Equal(won + 2, objects.winCoins);
		Assert.False(baby.GetComponent<CharacterBase>().state.rocking);
		Assert.Empty(Debug.errors);
	}
}
