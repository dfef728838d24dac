/*
 * Tests the place actions on the high chair. Dropping the eye icon on the chair plays the rig's
 * toHighChair clip forward. Once the place is reached, the toys are hidden and the baby's cry
 * threshold changes, and Escape plays the clip backwards to the room. BuildPlace builds the same
 * scene for PlayAnimation and PlayAnimationUse, which the theories pair with the Observe and Use
 * drag types. One test checks the box that replaces the trip once the objective's limit is passed.
 */
using UnityEngine;
using Xunit;

/// <summary>Going to a place of the room (the high chair) and back.</summary>
public class PlaceTests : RoomTest {
	CharacterBase baby;
	Animation rig;
	/// <summary>
	/// Typed dynamic so that one set of field assignments works on whichever place type BuildPlace
	/// adds.
	/// </summary>
	dynamic toChair;
	GameObject toys;
	ButtonInput eye;

	void BuildPlace(Transform root, System.Type place = null, InputHighlighterButton.DraggingType drag = InputHighlighterButton.DraggingType.Observe) {
		baby = Add<CharacterBase>(root, "Baby");
		cam.gameObject.AddComponent<CameraRotation>();
		rig = Add<Animation>(root, "Rig");
		var clip = new AnimationClip("toHighChair", 1);
		rig.AddClip(clip, clip.name);
		toys = new GameObject("Toys");
		toys.transform.parent = root;
		var areas = Add<DropAreaCollection>(root, "Areas");
		var chair = Box(areas.transform, "HighChair", new Vector3(0, 0, 10));
		chair.AddComponent<DropAreaCollider>();
		// The place component defaults to PlayAnimation when no type is given.
		toChair = chair.AddComponent(place ?? typeof(PlayAnimation));
		toChair.objectToAnimate = rig;
		toChair.animationClip = clip;
		toChair.guiInfo = info;
		toChair.place = GUIState.Place.HighChair;
		toChair.baby = baby.transform;
		toChair.cameraRotation = cam.GetComponent<CameraRotation>();
		toChair.objectsDisabled = new[] { toys };
		// These thresholds show up on the baby: 100 while at the high chair and 250 after
		// returning.
		toChair.currentMinCryIn = 100;
		toChair.currentMinCryOut = 250;
		bar = Bar(root, areas);
		eye = Icon(bar.transform, "4 Eye", drag, bar);
	}

	Vector2 EyePosition { get { return eye.GetComponent<MyButton>().position; } }

	[Theory]
	[InlineData(typeof(PlayAnimation), InputHighlighterButton.DraggingType.Observe)]
	[InlineData(typeof(PlayAnimationUse), InputHighlighterButton.DraggingType.Use)]
	public void TheIconDroppedOnTheHighChairGoesThereAndBackReturns(System.Type place, InputHighlighterButton.DraggingType drag) {
		Room(root => BuildPlace(root, place, drag));

		Drag(EyePosition, new Vector2(640, 360));
		// The clip starts at once at normal speed, but info.place becomes HighChair only after a
		// second of frames.
		Assert.True(rig.isPlaying && rig["toHighChair"].speed == 1);
		Assert.Equal(GUIState.Place.None, info.place);
		EngineLoop.RunFor(1, Frame);
		Assert.Equal(GUIState.Place.HighChair, info.place);
		Assert.False(toys.activeSelf);
		Assert.Equal(100, baby.currentMinCry);
		Assert.Equal(1, baby.stopCryNumber);

		Input.PressKey(KeyCode.Escape);
		Step();
		Assert.True(toys.activeSelf);
		// Escape restores the toys immediately and reverses the clip with speed -1. The place
		// turns back to Room only after 1.1 seconds.
		Assert.Equal(-1, rig["toHighChair"].speed);
		EngineLoop.RunFor(1.1f, Frame);
		Assert.Equal(GUIState.Place.Room, info.place);
		Assert.Equal(250, baby.currentMinCry);
		Assert.Equal(0, baby.stopCryNumber);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void PastTheHighChairLimitANonPremiumPlayerGetsTheBoxInstead() {
		TextBoxShower box = null;
		Room(root => {
			BuildPlace(root);
			var chair = (PlayAnimation)toChair;
			chair.objectiveHighChair = Add<ObjectiveHighChair>(root, "HighChairObjective");
			// Fed in the high chair once already today.
			chair.objectiveHighChair.currentRecurrences = 1;
			box = Add<TextBoxShower>(root, "Box");
			box.gui = box.gameObject.AddComponent<GUITexture>();
			box.text = box.gameObject.AddComponent<MeshRenderer>();
			box.input = box.gameObject.AddComponent<InputObject>();
			box.gameObject.AddComponent<TouchGesture>();
			chair.box = box;
		});

		// With one recurrence already recorded, the drop shows the box instead of playing the
		// clip, and the place stays Room. A tap at the centre then closes the box.
		Drag(EyePosition, new Vector2(640, 360));
		EngineLoop.RunFor(1.1f, Frame);
		Assert.True(box.gui.enabled);
		Assert.False(rig.isPlaying);
		Assert.Equal(GUIState.Place.Room, info.place);

		Tap(new Vector2(640, 360));
		Assert.False(box.gui.enabled);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(typeof(PlayAnimation), InputHighlighterButton.DraggingType.Observe)]
	[InlineData(typeof(PlayAnimationUse), InputHighlighterButton.DraggingType.Use)]
	public void APlaceWithNoCameraRotationStillPlaysItsAnimation(System.Type place, InputHighlighterButton.DraggingType drag) {
		Room(root => {
			BuildPlace(root, place, drag);
			// cameraRotation is cleared after the build to check that the place still animates and
			// arrives without one.
			toChair.cameraRotation = null;
		});
		Drag(EyePosition, new Vector2(640, 360));
		Assert.True(rig.isPlaying);
		EngineLoop.RunFor(1, Frame);
		Assert.Equal(GUIState.Place.HighChair, info.place);
		Assert.Empty(Debug.errors);
	}
}
