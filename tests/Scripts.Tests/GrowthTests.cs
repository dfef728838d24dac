/*
 * Tests the baby's growth. BabyLifeRoom.Start builds the room with a setup callback, and the Event
 * helper adds growth events active between given start and stop times, in seconds since creation.
 * The first test creates the baby ten days back and checks the weight, teeth, belly progress,
 * shown animation and saved fields. It then moves the creation time one more day back to make time
 * pass. The second test checks how the weight power factor scales each day's gain. It also checks
 * that a saved tooth side picks tooth3 over tooth2.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GrowthTests : GameTest {
	/// <summary>
	/// Adds a child named after the event, holding the given GrowthEvent type, with its window.
	/// Start and stop default to -1.
	/// </summary>
	static T Event<T>(GrowthManager growth, string name, int start = -1, int stop = -1) where T : GrowthEvent {
		var e = BabyLifeRoom.Child(growth.transform, name).AddComponent<T>();
		e.eventName = name;
		e.start = start;
		e.stop = stop;
		return e;
	}

	/// <summary>
	/// One day in seconds, the unit of the event windows below.
	/// </summary>
	const int Day = 86400;

	[Fact]
	public void TheBabyGrowsFromItsCreationTimeWhenTheRoomStartsAndAsTimeGoesOn() {
		var created = DateTime.Now.AddDays(-10);
		var room = BabyLifeRoom.Start(r => {
			r.prefab.GetComponent<CharacterBase>().canChangeCryAutomatically = false;
			var status = r.Data<BabyStatusData>("babyStatus");
			// Both times are ten days back, so growth is worked out over those ten days when the
			// room starts.
			status.creationTime = status.lastGrowthCalculated = created;
			var growth = BabyLifeRoom.Child(r.scene.transform, "Growth").AddComponent<GrowthManager>();
			growth.gameObject.AddComponent<GrowthWeight>().eventName = "weight";
			// Repeats daily and targets the growth object, whose GrowthWeight answers to the same
			// event name, "weight".
			var weight = Event<GrowthEventRepeated>(growth, "weight");
			weight.executeEvery = Day;
			weight.targets = new[] { growth.gameObject };
			// The windows, at ten days old: tooth2 (days 5–6) is past, belly (days 0–20) is half
			// done, and sit (days 10.5–12) has not begun.
			Event<GrowthEventSimple>(growth, "tooth2", 5 * Day, 6 * Day).broadcastTargets = new[] { r.room.gameObject };
			Event<GrowthEventSimple>(growth, "belly", 0, 20 * Day).broadcastTargets = new[] { r.room.gameObject };
			Event<GrowthEventSimple>(growth, "sit", 10 * Day + Day / 2, 12 * Day).broadcastTargets = new[] { r.room.gameObject };
			r.room.growthManager = growth;
		});
		Step(2);
		var baby = room.Data<BabyData>("baby");
		var babyStatus = room.Data<BabyStatusData>("babyStatus");
		// Ten days of gains at 0.01 to 0.04 each, added to 3.3.
		Assert.Equal(11, baby.daysForWeight);
		Assert.InRange(baby.weight, 3.3f + 10 * 0.01f, 3.3f + 10 * 0.04f);
		Assert.Single(baby.teethNextCouples);
		Assert.InRange(baby.teethNextCouples[0], 0, 1);
		// The side picked at random for the couple: 0 grows its tooth on tooth2, 1 on tooth3.
		Assert.Equal(baby.teethNextCouples[0] == 0, room.baby.transform.Find("Teeth").GetComponent<Renderer>().enabled);
		var belly = room.character.animationBaby["belly"];
		Assert.True(belly.enabled);
		// Ten of belly's twenty days have passed, giving 0.5.
		Assert.Equal(0.5f, belly.normalizedTime, 2);
		Step(90);
		Assert.Equal("idle", room.Shown());
		// After the update, the last calculation time is brought up to now, within 5 s.
		Assert.InRange((DateTime.Now - babyStatus.lastGrowthCalculated).TotalSeconds, 0, 5);
		// The save lands in the per-test folder that the base set as the persistent data path.
		var saved = File.ReadAllText(Path.Combine(folder, "save0"));
		Assert.Contains("\"daysForWeight\":\"11\"", saved);
		Assert.Contains("\"teeth\":[" + baby.teethNextCouples[0] + "]", saved);
		Assert.Contains("\"lastGrowthCalculated\":\"" + babyStatus.lastGrowthCalculated.ToString("u"), saved);

		// A day later (the clock of the growth is the time since creation).
		var weight = baby.weight;
		// Moving creation one day further back stands for a day passing.
		babyStatus.creationTime = created.AddDays(-1);
		Step(5);
		Assert.Equal(12, baby.daysForWeight);
		Assert.InRange(baby.weight, weight + 0.01f, weight + 0.04f);
		// Eleven of twenty days gives 0.55.
		Assert.Equal(0.55f, belly.normalizedTime, 2);
		Step(90);
		// Day 11 lies inside sit's window of days 10.5 to 12.
		Assert.Equal("sit", room.Shown());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ThePowerFactorScalesTheWeightAndTheSavedToothSideChoosesTheToothEvent() {
		var room = BabyLifeRoom.Start(r => {
			var status = r.Data<BabyStatusData>("babyStatus");
			status.creationTime = status.lastGrowthCalculated = DateTime.Now.AddDays(-2);
			// A saved side of 1 uses tooth3. The tooth2 window, already past at day 2, leaves the
			// teeth hidden.
			r.Data<BabyData>("baby").teethNextCouples = new[] { 1 };
			var growth = BabyLifeRoom.Child(r.scene.transform, "Growth").AddComponent<GrowthManager>();
			var grows = growth.gameObject.AddComponent<GrowthWeight>();
			grows.eventName = "weight";
			grows.powerFactor = 2;
			// The minimum and maximum are equal, so each day's gain is exactly 0.1 scaled by the
			// power factor.
			grows.minimumIncrement = grows.maximumIncrement = 0.1f;
			var weight = Event<GrowthEventRepeated>(growth, "weight");
			weight.executeEvery = Day;
			weight.targets = new[] { growth.gameObject };
			Event<GrowthEventSimple>(growth, "tooth2", 0, Day).broadcastTargets = new[] { r.room.gameObject };
			Event<GrowthEventSimple>(growth, "tooth3", 3 * Day, 4 * Day).broadcastTargets = new[] { r.room.gameObject };
			r.room.growthManager = growth;
		});
		Step(2);
		// Days 1 and 2 add 0.1 * (1 - 1) and 0.1 * (4 - 1).
		Assert.Equal(3.3f + 0.3f, room.Data<BabyData>("baby").weight, 3);
		var teeth = room.baby.transform.Find("Teeth").GetComponent<Renderer>();
		Assert.False(teeth.enabled);
		// Three days old puts the baby at the start of tooth3's window, days 3 to 4, so the teeth
		// show.
		room.Data<BabyStatusData>("babyStatus").creationTime = DateTime.Now.AddDays(-3);
		Step(5);
		Assert.True(teeth.enabled);
		Assert.Empty(Debug.errors);
	}
}
