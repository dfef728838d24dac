/*
 * Tests the quilt with a sleeping baby. A drag up over the crib expands the quilt, saves it and
 * clears the GUI's quiltUp flag, and from then on the nap objective gains nothing.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The quilt over the crib and the baby's naps.</summary>
public class QuiltSleepTests : GameTest {
	[Fact]
	public void CoveringTheBabySavesTheQuiltAndStopsTheNapTimeOfTheObjective() {
		ObjectiveHug nap = null;
		var room = BabyLifeRoom.Start(r => {
			r.Clock(10.5f);
			r.prefab.GetComponent<CharacterBase>().canChangeCryAutomatically = false;
			r.Data<RoomData>("room").quiltExpanded = false;
			nap = r.Objective<ObjectiveHug>("sleep");
			// The nap window runs from 10:00 to 11:00, counted in seconds of the day, and the
			// clock starts inside it at 10.5 hours.
			nap.startTime = 10 * 3600;
			nap.stopTime = 11 * 3600;
			nap.totalTime = 3;
			r.quilt.objectiveDay = nap;
		});
		Step(5);
		Assert.False(room.baby.state.sleeping);
		Assert.True(room.baby.state.quiltUp);

		room.baby.sleepNow();
		Assert.True(room.baby.state.sleeping);
		Step(2);
		// Two steps of sleep already add to the objective's numeric parameter.
		Assert.True(int.Parse(nap.parameter) > 0);

		Drag(new Vector2(640, 100), new Vector2(640, 600));
		Step(30);
		var points = nap.parameter;
		Assert.True(room.quilt.GetComponent<DragAnimation>().expanded);
		Assert.True(room.Data<RoomData>("room").quiltExpanded);
		Assert.Contains("\"quilt\":true", File.ReadAllText(Path.Combine(folder, "save0")));
		Assert.False(room.gui.quiltUp);
		// The nap ends (by the clock, or at the baby's next state change under the quilt).
		EngineLoop.Run(300, 1f);
		Assert.False(room.baby.sleepNowActived);
		Assert.False(room.baby.state.sleeping);
		Assert.False(room.baby.state.quiltUp);
		// After 300 one-second runs the parameter still holds its value from when the quilt was
		// expanded, so no nap time was added.
		Assert.Equal(points, nap.parameter);
		Assert.Empty(Debug.errors);
	}
}
