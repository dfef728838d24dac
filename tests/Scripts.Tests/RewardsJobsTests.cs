/*
 * Tests the rewards of the shop-area room: a coin on the buggy's track and the daily objectives.
 * It covers their coins and their parent and happy points, and the data saved in the objects,
 * babyStatus and objectives sections. It also covers the popup that announces a done objective, a
 * localized count that is struck through together with its label, and a reload on the same day.
 * Each test builds its room in the Room callback, reads live data through Data and saved JSON
 * through Saved, and ends with NoErrors.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Coins and points, daily objectives.</summary>
public class RewardsJobsTests : ShopAreaTest {
	static TextMonitor Monitor(Transform root, TextMonitor.MonitorType type) {
		// Builds a TextMeshProUGUI counter of the given type, with start size 36, end size 48 and
		// an animation time of 0.2.
		var monitor = Make<TextMeshProUGUI>(type.ToString(), root).gameObject.AddComponent<TextMonitor>();
		monitor.monitorType = type;
		monitor.startSize = 36;
		monitor.endSize = 48;
		monitor.animationTime = 0.2f;
		return monitor;
	}

	[Fact]
	public void ACoinHitOnTheWalkShowsItsPointsAndIsSavedWhenFinalized() {
		TextMonitor coins = null, points = null;
		CollectCoin coin = null;
		DynamicCollider buggy = null;
		ObjectiveSimple objective = null;
		Room(root => {
			coins = Monitor(root, TextMonitor.MonitorType.Coins);
			points = Monitor(root, TextMonitor.MonitorType.ParentPoints);
			var track = Make<Transform>("Track", root);
			coin = Make<BoxCollider>("Coin", track).gameObject.AddComponent<CollectCoin>();
			coin.defaultCoins = coins;
			coin.defaultPoints = points;
			coin.points = 100;
			coin.coins = 1;
			var objectives = Objectives(root);
			// Hitting the coin also completes the collectCoin objective, which adds two coins of
			// its own.
			coin.setupObjective = objective = Objective(objectives, "collectCoin");
			objective.coins = 2;
			buggy = Make<BoxCollider>("Buggy", root).gameObject.AddComponent<DynamicCollider>();
			buggy.transform.position = new Vector3(0, 0, 5);
			buggy.targets = new[] { track };
		});
		var status = Data<BabyStatusData>("babyStatus");
		var objects = Data<ObjectsData>("objects");
		int parent = status.parentPoints, happy = status.happyPoints;

		buggy.transform.position = coin.transform.position; // the buggy reaches the coin
		Step(40);
		Assert.False(coin.gameObject.activeSelf);
		// The coin's 100 points wait in the monitor as extra points. The text already shows parent
		// + 400 (objective 100, day bonus 200, coin 100), while status.parentPoints holds only
		// parent + 300.
		Assert.Equal(100, points.extraPoints);
		Assert.Contains((parent + 300 + 100).ToString(), points.GetComponent<TMP_Text>().text);
		Assert.EndsWith(" 3", coins.GetComponent<TMP_Text>().text); // 1 picked up, 2 from the objective
		// The objective: its points, the happiness of a finished one, coins, and the extra points
		// of a day whose objectives are all done.
		Assert.True(objective.done);
		Assert.Equal(parent + 100 + 200, status.parentPoints);
		Assert.Equal(happy + 50 + 100, status.happyPoints);
		// Until finalize, the saved coins count only the objective's two, because the picked coin
		// is not saved yet.
		Assert.Equal(2, (int)Saved("objects")["winCoins"].n);

		// Finalizing both monitors commits the pending coin and points, so 3 coins and parent +
		// 400 end up saved.
		coins.finalize();
		points.finalize();
		Assert.Equal(0, points.extraPoints);
		Assert.Equal(3, objects.winCoins);
		Assert.Equal(3, (int)Saved("objects")["winCoins"].n);
		Assert.Equal(parent + 400, (int)Saved("babyStatus")["parentPoints"].n);
		NoErrors();
	}

	/// <summary>The shared popup: its animation's events end the show and the closing.</summary>
	static ObjectiveShowerProxy Popup(Transform root) {
		var proxy = Make<Animation>("Popup", root).gameObject.AddComponent<ObjectiveShowerProxy>();
		var animation = proxy.GetComponent<Animation>();
		// Each clip fires its end function at time 1, so both the show and the close finish after
		// one second of clip time.
		foreach (var (clip, end) in new[] { ("objectiveShow", "animationEnded"), ("objectiveEnd", "endAnimationEnded") }) {
			var c = new AnimationClip(clip, 1);
			c.AddEvent(new AnimationEvent { functionName = end, time = 1 });
			animation.AddClip(c, clip);
		}
		proxy.coinsPos = Make<Transform>("CoinsCounter", root);
		proxy.pointsPos = Make<Transform>("PointsCounter", root);
		proxy.icon = Make<MeshRenderer>("Icon", proxy.transform);
		proxy.coins = Make<MeshRenderer>("Coins", proxy.transform);
		proxy.points = Make<MeshRenderer>("Points", proxy.transform);
		proxy.coinsElement = proxy.coins.gameObject;
		// coinsElement is kept apart from objects, which holds only the icon and points renderers.
		proxy.objects = new[] { proxy.icon.gameObject, proxy.points.gameObject };
		return proxy;
	}

	[Fact]
	public void TheDayGetsItsObjectivesWhichAreSavedFailedDoneScoredAndAnnounced() {
		ObjectiveManager manager = null;
		ObjectiveSimple feed = null, bath = null;
		ObjectiveShower shower = null;
		ObjectiveShowerProxy popup = null;
		Room(root => {
			// The nursery clock is set to noon. Noon falls inside feed's 8 to 20 hour window and
			// after bath's 6 to 10 hour window has closed.
			var nursery = Nursery(root, 12 * 3600);
			manager = Objectives(root);
			manager.generateChildren = nursery;
			manager.baby = nursery.transform;
			feed = Objective(manager, "feed");
			bath = Objective(manager, "bath");
			// With both flags cleared, the time windows decide the outcome: at noon feed is
			// current and bath has failed.
			foreach (var o in new[] { feed, bath })
				o.alwaysActive = o.allDay = false;
			feed.startTime = 8 * 3600;
			feed.stopTime = 20 * 3600;
			bath.startTime = 6 * 3600;
			bath.stopTime = 10 * 3600;
			feed.coins = 5;
			// The three dynamic objectives are marked non-base, and two of them are picked for the
			// day.
			foreach (var name in new[] { "walk", "crawl", "duck" })
				Objective(manager, name).baseObjective = false;
			popup = Popup(root);
			shower = feed.gameObject.AddComponent<ObjectiveShower>();
			shower.proxy = popup;
			// The shower starts disabled; the test waits for it to turn on after feed is done.
			shower.enabled = false;
			feed.shower = shower;
		});
		var data = Data<ObjectiveManager.ObjectiveData>("objectives");
		var status = Data<BabyStatusData>("babyStatus");
		Step(2);

		// Two of the three dynamic objectives join the two base ones; the bath's time is over.
		var today = Saved("objectives")["currentObjectives"].list.Select(o => o.str).ToArray();
		Assert.Equal(4, today.Length);
		Assert.Equal(new[] { "feed", "bath" }, today.Take(2));
		Assert.Equal(2, manager.currentDynamicObjectives.Count);
		Assert.True(feed.current);
		Assert.True(bath.failed);
		Assert.Equal("bath", Saved("objectives")["failedbjectives"][0].str);

		int parent = status.parentPoints, happy = status.happyPoints;
		feed.done = true;
		// Marking feed done saves "1" for it and adds 100 parent points, 50 happy points and 5
		// coins. No 200 day bonus is added, because bath was not done.
		Assert.Equal("1", Saved("objectives")["objectives"]["feed"].str);
		Assert.Equal(parent + 100, status.parentPoints);
		Assert.Equal(happy + 50, status.happyPoints);
		Assert.Equal(5, (int)Saved("objects")["winCoins"].n);

		// The popup shows within 120 steps. After 40 more steps, ActionSelected closes it, and the
		// shower must terminate within 60 steps, leaving no objective queued to show.
		StepUntil(() => shower.enabled, 120);
		Assert.True(popup.points.gameObject.activeSelf);
		Step(40);
		popup.SendMessage("ActionSelected");
		StepUntil(() => shower.terminated, 60);
		Assert.False(popup.points.gameObject.activeSelf);
		Assert.Empty(data.showObjectives);

		// A new day: new objectives, nothing done or failed yet.
		data.changeDays(-1);
		Step(2);
		Assert.False(feed.done);
		Assert.Equal("0", Saved("objectives")["objectives"]["feed"].str);
		Assert.Empty(Saved("objectives")["failedbjectives"].list);
		NoErrors();
	}

	/// <summary>The count of two objectives done, beside the last one's label: inked once they have
	/// started, and struck through over label and count once both are done.</summary>
	[Fact]
	public void AnObjectivesCountIsInkedOnceTheyStartAndStruckThroughOverItsLabelWhenAllAreDone() {
		ObjectiveSimple feed = null, bath = null;
		var scene = Room(root => {
			var manager = Objectives(root);
			feed = Objective(manager, "feed");
			bath = Objective(manager, "bath");
			var label = Make<TextMeshPro>("Label", root);
			label.text = "Bath";
			bath.stroke = label.gameObject.AddComponent<FontStroke>();
			bath.stroke.line = Make<MeshRenderer>("Line", root);
			bath.renderers = new Renderer[] { label.GetComponent<Renderer>() };
			// The bath_count line sits under the scene's Texts object and fills {0} with how many
			// of feed and bath are done.
			var line = Make<InternationalizationValue>("bath_count", GameObject.Find("Texts").transform);
			line.propertyName = "bath_count";
			line.propertyValue = "{0}/2";
			var count = line.gameObject.AddComponent<InternationalizationStringParameterFromObjectiveNumeric>();
			count.manager = manager;
			count.objectiveNames = new[] { "feed", "bath" };
			line.parameters = new InternationalizationStringParameter[] { count };
		});
		Step(2);
		feed.done = bath.done = true;
		TextMeshPro shown = null;
		// The synced Count text is built after both objectives are done, ten units to the right.
		// It is given to the stroke as an extra draw so the strike line spans it too.
		EngineLoop.Build(() => {
			shown = Make<TextMeshPro>("Count", scene.transform);
			shown.transform.position = new Vector3(10, 0, 0);
			shown.gameObject.AddComponent<SyncronizeOverText>().baseString = "bath_count";
			bath.stroke.extraDraws = new Renderer[] { shown.GetComponent<Renderer>() };
		});
		Step();
		Assert.Equal("2/2", shown.text);
		// Once both objectives are done, the label is inked black and the stroke is switched on.
		Assert.Equal(Color.black, bath.renderers[0].material.color);
		Assert.True(bath.stroke.enabled);
		Assert.InRange(bath.stroke.line.transform.localScale.x, 17.9f, 18f); // 1.1 x (7.2 + 5.4 + the 3.7 between)
		NoErrors();
	}

	[Fact]
	public void ALoadOnTheSameDayKeepsTheDaysObjectivesAndItsExtraPoints() {
		ObjectiveSimple feed = null;
		// The second pass resets the engine and starts the room again, loading what the first pass
		// saved on the same day.
		for (int start = 0; start < 2; start++) {
			if (start > 0)
				EngineLoop.Reset();
			Room(root => {
				var manager = Objectives(root);
				feed = Objective(manager, "feed");
				// Never picked, so never one of the day's objectives.
				var walk = Objective(manager, "walk");
				walk.baseObjective = false;
				walk.unselectable = true;
			});
			Step(2);
		}
		var status = Data<BabyStatusData>("babyStatus");
		int parent = status.parentPoints;
		feed.done = true;
		// After the reload, feed earns its 100 points and also the 200 bonus of a day with all
		// objectives done. This shows the reload kept the day's list, which holds feed alone.
		Assert.Equal(parent + 100 + 200, status.parentPoints);
		NoErrors();
	}
}
