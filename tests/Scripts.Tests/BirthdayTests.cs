/*
 * Starts BabyLifeRoom with a baby whose creation time lies 180 days and an hour back, wires a
 * BirthdayAction party with every object it drives, and runs the SequenceBirthday announcement,
 * after which the party's button must be active. One test plays the whole party through messages,
 * taps and photos and checks rewards, save and teardown; the other presses Escape after the first
 * photo and checks that nothing is granted. Build stores shown, hidden, gifts, candle and the
 * others in fields the tests read back.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The birthday, announced at 180 days and run by BirthdayAction in the room.</summary>
public class BirthdayTests : GameTest {
	BabyLifeRoom room;
	SequenceBirthday announce;
	BirthdayAction party;
	GameObject shown, hidden, whistles, candle, otherButton;
	MyButton shotButton;
	BirthdayPackAction[] gifts;
	ObjectViewerInfo endGift;

	/// <summary>
	/// Creates the object, then sets its active state, so components on inactive ones are added
	/// while they stay inactive.
	/// </summary>
	static GameObject Child(Transform parent, string name, bool active = true) {
		var go = BabyLifeRoom.Child(parent, name);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(Transform parent, string name, bool active = true) where T : Component {
		return Child(parent, name, active).AddComponent<T>();
	}

	/// <summary>A counter of the GUI: a text mesh whose second material takes the text size.</summary>
	static TextMonitor Counter(Transform parent, string name) {
		var text = Add<TextMesh>(parent, name);
		// Uses the text's own renderer when there is one, else adds a MeshRenderer; the second
		// shared material is the one carrying _TextSize.
		var renderer = text.GetComponent<Renderer>() ?? text.gameObject.AddComponent<MeshRenderer>();
		renderer.sharedMaterials = new[] { new Material(), new Material("_TextSize") };
		return text.gameObject.AddComponent<TextMonitor>();
	}

	void Build(BabyLifeRoom r, GameObject flash) {
		// The spawned baby comes from the prefab, so its CharacterBase starts with automatic
		// crying changes off.
		r.prefab.GetComponent<CharacterBase>().canChangeCryAutomatically = false;
		// An hour past 180 days, so the age is already over the mark when the room starts.
		r.Data<BabyStatusData>("babyStatus").creationTime = DateTime.Now.AddDays(-180).AddHours(-1);
		var root = r.scene.transform;

		var drLive = Add<DrLiveChange>(root, "DrLive");
		drLive.sprites = new Sprite[1];
		announce = Add<SequenceBirthday>(root, "Announce");
		announce.baseString = "birthday{0}";
		announce.drLive = drLive;
		announce.useDefault = announce.emptyDrLive = announce.waitCompletingShowDrLive = false;

		// The birthday button, under the objectives, shown by the announcement.
		var button = Child(r.objectives.transform, "Birthday", false);
		announce.birthdayObject = button;
		party = button.AddComponent<BirthdayAction>();
		party.otherButton = Add<MyButton>(root, "OtherButton");
		otherButton = party.otherButton.gameObject;
		var fade = Add<FullscreenFade>(root, "Fade");
		fade.plane = Add<MeshRenderer>(fade.transform, "Plane");
		fade.plane.sharedMaterial = new Material("_Color");
		party.fadeCamera = fade;
		party.zoomCamera = Add<Animation>(root, "Zoom");
		party.zoomCamera.AddClip(new AnimationClip("zoom", 1) { wrapMode = WrapMode.ClampForever }, "zoom");
		party.zoomAnimation = "zoom";
		party.hideObjects = new[] { hidden = Child(root, "RoomThings") };
		party.showObjects = new[] { shown = Child(root, "PartyThings", false) };
		// Two gifts, each with its pack shown and its open form and icons hidden; the party test
		// opens both in order.
		gifts = new BirthdayPackAction[2];
		for (int i = 0; i < 2; i++) {
			var gift = gifts[i] = Add<BirthdayPackAction>(root, "Gift" + i);
			gift.reference = Add<SphereCollider>(gift.transform, "Reference");
			gift.icons = Child(gift.transform, "Icons", false);
			gift.giftObject = Add<ObjectViewerInfo>(gift.transform, "Content");
			gift.giftPack = Child(gift.transform, "Pack");
			gift.gift = Child(gift.transform, "Open", false);
		}
		party.gifts = gifts;
		party.baby = r.room.transform;
		party.startPosition = root;
		party.endPosition = Child(root, "PartyPlace").transform;
		party.generateChildren = r.room;
		party.coins = Counter(root, "Coins");
		party.parentPoints = Counter(root, "Points");
		party.parentPoints.monitorType = TextMonitor.MonitorType.ParentPoints;
		party.coins.startSize = party.parentPoints.startSize = 1;
		// The rewards the full party must add, checked at its end: 30 coins and 500 parent points.
		party.endCoins = 30;
		party.endParentPoints = 500;
		party.endGift = endGift = Add<ObjectViewerInfo>(root, "Cake");
		endGift.index = "cake";
		party.backgroundAudio = Add<BackgroundAudio>(root, "Music");
		party.backgroundAudio.tracks = new[] { Add<AudioSource>(root, "Track") };
		party.baseAudio = Add<AudioSource>(root, "PartyMusic");
		party.candleAudio = Add<AudioSource>(root, "CandleSound");

		shotButton = Add<MyButton>(root, "ShotButton");
		var shot = party.buttonShot = shotButton.gameObject.AddComponent<ButtonShot>();
		// Each photo leaves one ShotManager from this prefab in the scene, which is what Photos
		// counts.
		shot.shotPrefab = flash.GetComponent<ShotManager>();

		whistles = Child(root, "Whistles", false);
		party.wristleManager = whistles.AddComponent<TouchSpriteManager>();
		party.wristleInput = Add<InputObject>(root, "WhistleInput");
		party.wristleInput.enabled = false;
		party.wristle = Child(root, "Whistle");
		party.giftAction = r.room.giftAction;
		party.giftExpander = Add<ButtonInput>(root, "GiftExpander");
		party.viewerGifts = Add<ObjectViewer>(root, "GiftViewer", false);
		party.candle = candle = Child(root, "Candle", false);
		party.candleInput = Add<InputObject>(root, "CandleInput");
		party.candleInput.enabled = false;
		party.candleInput.gameObject.AddComponent<TouchGesture>();
		party.candleInput.gameObject.AddComponent<BirthdayCandle>().birthdayAction = party;
		party.cakeIcons = Child(root, "CakeIcons", false);
		party.inputs = new[] { party.candleInput, party.wristleInput };
		var proxy = Add<ObjectiveShowerProxy>(root, "Popup");
		proxy.gameObject.AddComponent<Animation>().AddClip(new AnimationClip("objectiveShow", 1), "objectiveShow");
		proxy.coinsPos = proxy.pointsPos = proxy.transform;
		proxy.icon = proxy.coins = proxy.points = Add<MeshRenderer>(proxy.transform, "Icon");
		proxy.coinsElement = Child(proxy.transform, "CoinsElement");
		// Disabled until the party ends; the full party test expects it enabled afterwards.
		party.shower = Add<ObjectiveShower>(root, "BirthdayDone");
		party.shower.proxy = proxy;
		party.shower.enabled = false;
	}

	/// <summary>The room of a baby 180 days old; the announcement step has run.</summary>
	BabyLifeRoom Room() {
		// The photo's flash prefab: a clip with its own camera.
		var flash = EngineLoop.Asset(() => {
			var go = new GameObject("Flash");
			var manager = go.AddComponent<ShotManager>();
			manager.shotCamera = BabyLifeRoom.Child(go.transform, "ShotCamera").AddComponent<Camera>();
			return go;
		});
		room = BabyLifeRoom.Start(r => Build(r, flash));
		// Runs the announcement on its own object and gives it two frames before any test step.
		announce.StartCoroutine(announce.act(room.scene));
		Step(2);
		return room;
	}

	void Shoot() {
		// Waits for the GUI's photo mode before clicking, then one frame for the shot.
		StepUntil(() => room.gui.withPhotos);
		shotButton.SendMessage("ButtonClicked");
		Step();
	}

	/// <summary>The flashes of the photos taken (one per shot, in the scene).</summary>
	int Photos { get { return room.scene.GetComponentsInChildren<ShotManager>().Length; } }

	[Fact]
	public void AtSixMonthsTheBirthdayIsAnnouncedAndItsPartyGivesTheRewards() {
		Room();
		Assert.True(party.gameObject.activeSelf);
		var status = room.Data<BabyStatusData>("babyStatus");
		var objects = room.Data<ObjectsData>("objects");
		int points = status.parentPoints, coins = objects.winCoins;

		// Starts the party: the room things hide, the party things show and the baby's birthday
		// flag selects the party leaf.
		party.SendMessage("ButtonClicked");
		Shoot();
		Assert.True(shown.activeSelf);
		Assert.False(hidden.activeSelf);
		Assert.True(room.baby.state.birthday);
		Assert.Equal(GUIState.Place.Birthday, room.gui.place);
		Assert.Equal("party", room.Shown());
		Assert.Equal(1, Photos);

		Assert.True(whistles.activeSelf);
		// draggedObject broadcast from the party; the test then expects the whistle state on the
		// baby.
		party.BroadcastMessage("draggedObject", party);
		Step();
		Assert.True(room.baby.state.birthdayWirstle);
		Shoot();
		Assert.Equal(2, Photos);

		foreach (var gift in gifts) {
			// For each gift in turn: wait for its icons, call the party's explicit
			// TriggerActionSprite.Act, then send objectRectractShow with the gift viewer; the gift
			// must open and its pack hide.
			StepUntil(() => gift.icons.activeSelf);
			((TriggerActionSprite.Act)party).act();
			Step(2);
			party.SendMessage("objectRectractShow", party.viewerGifts);
			StepUntil(() => gift.gift.activeSelf);
			Assert.True(room.baby.state.birthdayOpen);
			Assert.False(gift.giftPack.activeSelf);
		}

		StepUntil(() => candle.activeSelf);
		Shoot();
		Assert.Equal(3, Photos);
		// Three flashes by now, and at least one photo file written to the test folder.
		Assert.NotEmpty(Directory.GetFiles(folder, "photo*.png"));
		StepUntil(() => party.cakeIcons.activeSelf);
		// A tap at screen centre once the cake icons show; the baby must then be in the candle
		// state.
		Tap(new Vector2(640, 360));
		Assert.True(room.baby.state.birthdayCandle);

		// Up to 900 frames for the party to finish and deactivate its button.
		StepUntil(() => !party.gameObject.activeSelf, 900);
		Assert.True(status.hadBirthday);
		Assert.Equal(points + 500, status.parentPoints);
		Assert.Equal(coins + 30, objects.winCoins);
		Assert.True(endGift.owned);
		Assert.True(otherButton.activeSelf);
		Assert.True(party.shower.enabled);
		Assert.False(room.baby.state.birthday);
		Assert.Equal(GUIState.Place.Room, room.gui.place);
		// Every flash left in the scene must have lost its camera.
		Assert.All(room.scene.GetComponentsInChildren<ShotManager>(), flash => Assert.True(flash.shotCamera == null));
		// The save0 file in the test folder must hold hadBirthday as true in its JSON text.
		Assert.Contains("\"hadBirthday\":true", File.ReadAllText(Path.Combine(folder, "save0")));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void BackDuringThePartyTearsItDownWithNoRewards() {
		Room();
		var status = room.Data<BabyStatusData>("babyStatus");
		int points = status.parentPoints;
		party.SendMessage("ButtonClicked");
		Shoot();
		// Escape after the first photo; the room must come back, and sixty further frames must
		// still grant no rewards.
		Input.PressKey(KeyCode.Escape);
		StepUntil(() => hidden.activeSelf && room.gui.place == GUIState.Place.Room);
		Step(60);
		Assert.False(shown.activeSelf);
		Assert.False(room.baby.state.birthday);
		// The baby's GenerateChildren object must be back under the scene root.
		Assert.Same(room.scene.transform, room.room.transform.parent);
		Assert.True(party.gameObject.activeSelf);
		Assert.False(otherButton.activeSelf);
		Assert.False(status.hadBirthday);
		Assert.Equal(points, status.parentPoints);
		Assert.False(endGift.owned);
		Assert.Empty(Debug.errors);
	}
}
