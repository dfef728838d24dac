/*
 * Builds a nursery whose character has a tappable body collider, plus a quilt tied to the room. It
 * then taps the screen centre and checks the baby's touch reactions with and without a forced nap.
 */
using UnityEngine;
using Xunit;

/// <summary>A tap on the baby makes it react, except during a forced nap.</summary>
public class TouchBabyTests : RoomTest {
	CharacterBase baby;

	void BuildBaby(Transform root) {
		var areas = Add<DropAreaCollection>(root, "Drop", new Vector3(0, 0, 10));
		var room = Nursery(areas, 12, go => {
			var body = new GameObject("Body");
			body.transform.parent = go.transform;
			body.AddComponent<BoxCollider>();
			body.AddComponent<DropAreaCollider>();
			body.AddComponent<TouchGesture>().autoScanArea = true;
			body.AddComponent<BabyTouched>();
		});
		var quilt = Add<Animation>(root, "Quilt");
		quilt.clip = new AnimationClip("quilt", 1);
		quilt.gameObject.AddComponent<InputObject>();
		var state = quilt.gameObject.AddComponent<QuiltState>();
		state.scene = scene;
		state.child = room.transform;
		room.quiltState = state;
	}

	/// <summary>
	/// A normal tap leaves touched at 2. After sleepNow it stays at 0, and the nap flag is still
	/// set after the tap.
	/// </summary>
	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 0)]
	public void TappingTheBabyMakesItReactButNotDuringAForcedNap(bool nap, int touched) {
		Room(BuildBaby);
		baby = scene.GetComponentInChildren<CharacterBase>();
		if (nap)
			baby.sleepNow();
		Step();

		Tap(new Vector2(640, 360));
		Assert.Equal(touched, baby.state.touched);
		Assert.Equal(nap, baby.sleepNowActived);
		Assert.Empty(Debug.errors);
	}
}
