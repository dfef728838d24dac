/*
 * Drives BabyLifeRoom with one-second frames (Seconds) and short runs of Step, then checks the
 * baby's state, the GUI flags and the clip Shown reads from the model, first by the fake clock and
 * then through a hug. HugRoom's configure lambda fills hugObjective, cryObjective and hugPlace, so
 * Hug, Rock and the hug tests can use them only after HugRoom returns. Hug activates the inactive
 * hug place and enables the prefab's disabled HugAction.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The baby's life by the clock and its animation tree; the hug that calms it.</summary>
public class BabyLifeTests : GameTest {
	/// <summary>Whole seconds as frames until the condition holds.</summary>
	static void Seconds(Func<bool> condition, int max) {
		// The condition is tested before every step, so at most max steps run, and none run if it
		// already holds; the assertion fails the test once the bound runs out.
		for (int i = 0; i < max && !condition(); ++i)
			EngineLoop.Step(1f);
		Assert.True(condition(), "not reached in " + max + " s");
	}

	[Fact]
	public void TheBabySleepsAtNightWakesByTheClockAndCriesWhileTheTreePlaysTheClipOfTheState() {
		var room = BabyLifeRoom.Start(r => {
			// 23 * 3600 = 82800 seconds on the fake clock, an hour at which the test expects the
			// baby asleep.
			r.Clock(23);
			var life = r.prefab.GetComponent<CharacterBase>();
			// Set on the prefab before it spawns, so the spawned baby starts with both cry waits
			// at 120; the crying check below allows up to 250 one-second steps.
			life.currentMaxWaitCry = life.defaultMaxWaitCry = 120;
		});
		Step(10);
		Assert.True(room.baby.state.sleeping);
		Assert.True(room.gui.sleeping);
		Assert.Equal("sleep", room.Shown());
		// The hair model plays in lockstep with the body.
		Assert.Equal("sleep", room.Shown(room.baby.GetComponent<CharacterAddInstance>().instance));

		// 8 * 3600 = 28800 seconds; the baby must wake within 305 steps, and the awake leaf's
		// growth node then plays its base idle clip.
		room.Clock(8);
		Seconds(() => !room.baby.state.sleeping, 305);
		Step(10);
		Assert.False(room.gui.sleeping);
		Assert.Equal("idle", room.Shown());

		// The cry leaf needs crying with hugging, sleeping and birthday false, and the idle leaf
		// needs all four false, so crying alone moves the clip from idle to cry.
		Seconds(() => room.baby.state.crying, 250);
		Step(10);
		Assert.Equal("cry", room.Shown());

		room.Clock(23);
		Seconds(() => room.baby.state.sleeping, 305);
		Assert.False(room.baby.state.crying);
		Assert.Empty(Debug.errors);
	}

	ObjectiveHug hugObjective;
	ObjectiveCry cryObjective;
	GameObject hugPlace;

	/// <summary>The room at 10:30 with the baby crying, the day's hug and cry objectives and the
	/// hug place (HugBaby, its rocking input), inactive until the hug.</summary>
	BabyLifeRoom HugRoom() {
		return BabyLifeRoom.Start(r => {
			// 10.5 * 3600 = 37800 seconds, inside the hug objective's 36000..39600 window and past
			// the cry objective's one-second start window at 36000, whose 3600-second duration
			// still covers 10:30.
			r.Clock(10.5f);
			var action = r.prefab.GetComponent<HugAction>();
			action.animationName = "hug";
			action.stopCryingAnimationName = "calm";
			hugObjective = r.Objective<ObjectiveHug>("hug");
			hugObjective.startTime = 10 * 3600;
			hugObjective.stopTime = 11 * 3600;
			cryObjective = r.Objective<ObjectiveCry>("cry");
			cryObjective.startInitTime = 10 * 3600;
			cryObjective.stopInitTime = 10 * 3600 + 1;
			cryObjective.duration = 3600;
			hugPlace = BabyLifeRoom.Child(r.scene.transform, "Hug");
			hugPlace.SetActive(false);
			var hug = hugPlace.AddComponent<HugBaby>();
			hug.child = r.room.transform;
			hug.objective = hugObjective;
			hug.cryObjective = cryObjective;
			hug.minimumStopCrying = hug.maximumStopCrying = 30;
			hugPlace.AddComponent<AccelerationInput>();
			// The tutorial's steps turn the rocking on.
			hugPlace.AddComponent<InputHugBaby>().canStopCrying = false;
		});
	}

	void Hug(BabyLifeRoom room) {
		hugPlace.SetActive(true);
		room.baby.GetComponent<HugAction>().enabled = true;
	}

	/// <summary>
	/// Starts the step's act coroutine on the step itself and runs one frame before returning.
	/// </summary>
	static void Act(SequenceAction step, SwapScene scene) {
		step.StartCoroutine(step.act(scene));
		Step();
	}

	/// <summary>
	/// x alternates +0.5 on even frames and -0.5 on odd ones, with y at -1; six frames give three
	/// swings each way. Acceleration goes back to zero afterwards, so later frames read no motion.
	/// </summary>
	void Rock(int frames) {
		for (int i = 0; i < frames; ++i) {
			Input.acceleration = new Vector3(i % 2 == 0 ? 0.5f : -0.5f, -1, 0);
			Step();
		}
		Input.acceleration = Vector3.zero;
	}

	[Fact]
	public void RockingTheHuggedCryingBabyCalmsItAndTheHugTimeGoesToTheObjective() {
		var room = HugRoom();
		Step(5);
		Assert.True(room.baby.state.crying);
		Assert.Equal("cry", room.Shown());
		Assert.True(cryObjective.current);

		Hug(room);
		Step(5);
		Assert.True(room.baby.state.hugging);
		Assert.True(room.gui.inHugAction);
		Assert.Equal("hug", room.Shown());
		Assert.True(room.baby.state.crying);

		var steps = BabyLifeRoom.Child(room.scene.transform, "Step").AddComponent<SequenceHugBabyInputChanges>();
		steps.input = hugPlace.GetComponent<InputHugBaby>();
		// canStopCrying starts false in HugRoom; with enableStopCrying set, this step comes before
		// the rocking that must calm the baby.
		steps.enableStopCrying = true;
		Act(steps, room.scene);
		Rock(6);
		Step(2);
		Assert.False(room.baby.state.crying);
		Assert.True(cryObjective.done);
		Assert.Equal("hug", room.Shown());

		// Sixty one-second frames of hug time; the objective's parameter string must be positive
		// and match the saved entry under "hug".
		EngineLoop.Run(60, 1f);
		Assert.True(int.Parse(hugObjective.parameter) > 0);
		Assert.Equal(hugObjective.parameter, room.Data<ObjectiveManager.ObjectiveData>("objectives").objectives["hug"]);

		hugPlace.SetActive(false);
		Step();
		Assert.False(room.baby.state.hugging);
		Assert.False(room.gui.inHugAction);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void UnrockedTheHugCalmsTheBabyWhenItsStopComesDueAndAfterTheSetupStepItSleeps() {
		var room = HugRoom();
		var setup = BabyLifeRoom.Child(room.scene.transform, "Setup").AddComponent<SequenceSetupHug>();
		setup.hugBaby = hugPlace.GetComponent<HugBaby>();
		// Equal bounds put the unrocked calm two seconds out; the asserts right after Rock show
		// the rocking alone has not calmed the baby.
		setup.minimumStopCrying = setup.maximumStopCrying = 2;
		Act(setup, room.scene);
		Hug(room);
		Rock(6);
		Assert.True(room.baby.state.crying);
		Assert.False(cryObjective.done);

		Seconds(() => !room.baby.state.crying, 3);
		Step();
		Assert.True(cryObjective.done);
		Assert.True(room.baby.state.sleeping);
		Assert.True(room.baby.sleepNowActived);
		// HugAction loops the hug clip while the baby is in arms.
		Step(40);
		Assert.Equal("hug", room.Shown());
		Assert.Empty(Debug.errors);
	}
}
