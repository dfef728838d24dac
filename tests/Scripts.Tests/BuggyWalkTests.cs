/*
 * Builds a walk scene around a BuggyMover: a rails clip, three rail joints at x -1, 0 and 1, a
 * body with a 0.2 collision sphere and a baby, and point and coin monitors fed by the sphere's
 * DynamicCollider, whose only target is the track. Tests steer by device tilt and read the buggy's
 * position, the monitors' extraPoints and the baby's crying. The first test reaches the walk from
 * the room's ButtonBuggy through a registered scene and returns to count the run; the others play
 * the walk scene directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The buggy walk, from the room's button to the run counted back in the room.</summary>
public class BuggyWalkTests : PlayTest {
	const string Walk = "Walk";
	BuggyMover mover;
	CharacterBase baby;
	TextMonitor points, coins;

	/// <summary>
	/// A TextMeshPro counter of the given type with start and end size both 36.
	/// </summary>
	static TextMonitor Monitor(Transform root, string name, TextMonitor.MonitorType type) {
		var monitor = Add<TMPro.TextMeshProUGUI>(root, name).gameObject.AddComponent<TextMonitor>();
		monitor.monitorType = type;
		monitor.startSize = monitor.endSize = 36;
		return monitor;
	}

	/// <summary>The walk scene: three rails across the track (x -1..1), the buggy with its
	/// collision sphere on the centre, and what obstacles adds.</summary>
	void BuildWalk(Transform root, System.Action<Transform> obstacles) {
		var rails = Add<Animation>(root, "Rails");
		rails.clip = new AnimationClip("rails", 10);
		mover = Add<BuggyMover>(root, "Buggy");
		mover.rails = rails;
		// Joints at x -1, 0 and 1 span the track from side to side.
		mover.joints = new[] { -1f, 0f, 1f }.Select(x => {
			var joint = Add<Transform>(rails.transform, "Rail");
			joint.position = new Vector3(x, 0, 0);
			return joint;
		}).ToArray();
		mover.length = 3;
		mover.initialWaitTime = 0.1f;
		mover.hitBackWait = mover.hitBackTime = mover.hitWait = 0.1f;
		mover.cryingTime = 0.5f;
		mover.sceneName = Scenes.NewGame;
		var body = mover.buggy = Add<Transform>(mover.transform, "Body");
		mover.baseRadius = Add<SphereCollider>(body, "Sphere");
		mover.baseRadius.radius = 0.2f;
		mover.regularWheel = Add<Transform>(body, "Wheel");
		mover.inverseWheel = Add<Transform>(body, "InverseWheel");
		mover.rotoTranslations = new[] { Add<Transform>(body, "Axle") };
		mover.rotoTranslationRay = Add<Transform>(body, "Ground");
		mover.rotoTranslationRay.localPosition = new Vector3(0, -0.1f, 0);
		mover.buggyAnimation = body.gameObject.AddComponent<Animation>();
		mover.buggyAnimation.clip = new AnimationClip("shake", 0.5f);
		baby = Add<CharacterBase>(body, "Baby");
		mover.baby = baby.transform;
		mover.points = points = Monitor(root, "Points", TextMonitor.MonitorType.ParentPoints);
		mover.coins = coins = Monitor(root, "Coins", TextMonitor.MonitorType.Coins);
		mover.broadcastGroup = Add<Transform>(root, "People");
		var track = Add<Transform>(root, "Track");
		mover.baseColliders = new[] { track };
		var sensor = mover.baseRadius.gameObject.AddComponent<DynamicCollider>();
		sensor.points = points;
		sensor.coins = coins;
		// Boxes and coins the tests add go under the track, the one object the sensor targets.
		sensor.targets = new[] { track };
		obstacles(track);
	}

	static void Box(Transform track, string name, Vector3 at, Vector3 size) {
		var box = Add<BoxCollider>(track, name);
		box.transform.position = at;
		box.size = size;
	}

	[Fact]
	public void TheButtonTakesTheBuggyOutTiltSteersItOntoACoinAndTheRoomCountsTheRun() {
		ButtonBuggy button = null;
		ObjectiveBuggy objective = null;
		// Registered before Play, so loading Walk builds it with a coin at x 0.5 worth 300 points
		// and 2 coins.
		SceneManager.Register(Walk, () => BuildWalk(Scenes.SceneRoot(Walk).transform, track => {
			var coin = Add<BoxCollider>(track, "Coin");
			coin.transform.position = new Vector3(0.5f, 0, 0);
			coin.size = new Vector3(0.2f, 0.2f, 0.2f);
			var collect = coin.gameObject.AddComponent<CollectCoin>();
			collect.points = 300;
			collect.coins = 2;
			coin.gameObject.AddComponent<SkipCollider>();
		}));
		System.Action<Transform> room = root => {
			var manager = Add<ObjectiveManager>(root, "Objectives");
			manager.scene = root.GetComponent<SwapScene>();
			manager.baby = root;
			objective = Add<ObjectiveBuggy>(manager.transform, "buggy");
			objective.objectiveName = "buggy";
			objective.manager = manager;
			// Always active, all day, and one run to complete, so a single ride finishes the
			// objective.
			objective.baseObjective = objective.alwaysActive = objective.allDay = true;
			objective.numberOfRunsToCompleteObjective = objective.numberOfNormalRuns = 1;
			button = Add<GUITexture>(root, "BuggyButton").gameObject.AddComponent<ButtonBuggy>();
			button.objective = objective;
			button.buggyScene = Walk;
		};
		Play(room);
		// Help slides marked done, so the walk starts without them.
		Data<ObjectsData>("objects").helpSlidesDone = true;
		var status = Data<BabyStatusData>("babyStatus");
		var objects = Data<ObjectsData>("objects");
		int parent = status.parentPoints, won = objects.winCoins;

		button.SendMessage("clickAction");
		// Waits for the walk scene to be current and for BuildWalk to have set mover.
		StepUntil(() => mover != null && MySceneManager.getCurrent()?.sceneName == Walk, 300);
		// Tilt 0.5 steers toward +x onto the coin; its 300 points and 2 coins must reach the
		// monitors during the ride.
		Tilt(0.5f);
		StepUntil(() => coins.extraPoints == 2, 200);
		Assert.Equal(300, points.extraPoints);
		Tilt(0);
		StepUntil(() => MySceneManager.getCurrent()?.sceneName == Scenes.NewGame && objective != null && objective.done, 600);
		// The ride's points, then the objective's (100, and 200 for the day's objectives all done).
		Assert.Equal(parent + 300 + 100 + 200, status.parentPoints);
		Assert.Equal(won + 2, objects.winCoins);
		Assert.Equal(1, objective.timesInTheDay);
		Assert.Null(BuggyMover.end);

		button.SendMessage("clickAction"); // the day's runs are over without premium
		Step(60);
		Assert.Equal(Scenes.NewGame, MySceneManager.getCurrent().sceneName);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ABoxAlongsideOnlyStopsTheSteeringWhileABoxAheadCostsPointsAndCoinsAndMakesTheBabyCry() {
		Play(root => BuildWalk(root, track => {
			Data<ObjectsData>("objects").helpSlidesDone = true;
			// The wall covers x 0.6..0.8 and z -1..1 beside the buggy; the bin covers x -0.7..-0.5
			// and z 0.05..0.25, ahead on the left.
			Box(track, "Wall", new Vector3(0.7f, 0, 0), new Vector3(0.2f, 1, 2));
			Box(track, "Bin", new Vector3(-0.6f, 0, 0.15f), new Vector3(0.2f, 1, 0.2f));
		}));
		mover.length = 30;
		// Preloaded counts make the hit's cost visible: 3000 to 2000 points and 3 to 2 coins.
		points.extraPoints = 3000;
		coins.extraPoints = 3;

		Tilt(0.5f);
		Step(60);
		Assert.InRange(mover.currentPosition.x, 0.65f, 0.72f); // against the wall
		Assert.Equal(3000, points.extraPoints);
		Assert.False(baby.state.crying);

		// Steering left takes the buggy into the bin.
		Tilt(-0.5f);
		StepUntil(() => baby.state.crying, 150);
		Assert.Equal(2000, points.extraPoints);
		Assert.Equal(2, coins.extraPoints);
		Assert.True(baby.state.outdoorCrying);
		Assert.True(mover.buggyAnimation.isPlaying);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ClosingTheFirstRunsHelpBeforeTheMusicIsDueStillStartsTheMusic() {
		AudioSource music = null;
		Play(root => BuildWalk(root, track => {
			// CrawlTests' slide helper with the slides under slides/walk, tied to this mover, with
			// a help time of 0.2.
			mover.helpSlides = CrawlTests.Slides(root, "slides/walk");
			mover.helpSlides.buggy = mover;
			mover.helpSlides.time = 0.2f;
			music = mover.backgroundAudio = Add<AudioSource>(root, "Music");
			Data<GameData>("game").withMusic = true;
		}));
		// The mover pauses once the help shows.
		StepUntil(() => mover.pause, 10);
		Step(10);
		Tap(new Vector2(640, 360)); // past the only slide: the help closes
		Step(10);
		Assert.False(music.isPlaying); // not due yet
		Step(60);
		Assert.True(music.isPlaying);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AFastSidewaysMoveIntoABoxAlongsideStepsUpToTheBox() {
		Play(root => BuildWalk(root, track => {
			Data<ObjectsData>("objects").helpSlidesDone = true;
			Box(track, "Wall", new Vector3(0.7f, 0, 0), new Vector3(0.2f, 1, 2));
		}));
		mover.length = 300;
		mover.speed = 3;
		// 0.01 is also the width of the 0.69..0.7 range asserted below.
		mover.maximumStepInCollision = 0.01f;

		Tilt(0.5f);
		Step(120);
		// The sphere touches the wall from x 0.7; the steps back stop at most one step short of it.
		Assert.InRange(mover.currentPosition.x, 0.69f, 0.7f);
		Assert.Empty(Debug.errors);
	}
}
