/*
 * Tests the look-around icon. A drag turns the camera only after a tap on the icon has let
 * ButtonRotation switch CameraRotation on, and the Escape key turns the camera back to where it
 * started.
 */
using UnityEngine;
using Xunit;

/// <summary>The rotation icon lets a drag turn the camera; the tutorial waits for the turn; back resets it.</summary>
public class LookAroundTests : RoomTest {
	CameraRotation look;
	ButtonRotation rotation;
	SequenceWaitCameraMovements waitRight;

	void BuildLook(Transform root) {
		cam.gameObject.AddComponent<DragGesture>();
		look = cam.gameObject.AddComponent<CameraRotation>();
		// CameraRotation starts disabled so that only the icon can enable it; the first drag below
		// depends on this.
		look.enabled = false;
		bar = Bar(root, Add<DropAreaCollection>(root, "Areas"));
		var icon = Icon(bar.transform, "5 Look", InputHighlighterButton.DraggingType.Observe, bar);
		icon.deselectable = true;
		rotation = icon.gameObject.AddComponent<ButtonRotation>();
		rotation.cameraRotation = look;
		rotation.input = icon;
		waitRight = Add<SequenceWaitCameraMovements>(root.Find("Sequence"), "01 Look right");
		waitRight.movements = look;
		waitRight.direction = SequenceWaitCameraMovements.Direction.Right;
	}

	[Fact]
	public void TheRotationIconLetsADragTurnTheCameraUntilBack() {
		Room(BuildLook);
		EngineLoop.RunFor(2.5f, Frame);
		// Before the icon is tapped, a 400-pixel leftward drag must leave the camera unturned.
		Drag(new Vector2(700, 400), new Vector2(300, 400));
		Assert.Equal(Quaternion.identity, cam.transform.localRotation);

		Tap(rotation.GetComponent<MyButton>().position);
		Assert.True(look.enabled && look.actived);
		Assert.True(rotation.inAction);
		Drag(new Vector2(700, 400), new Vector2(300, 400));
		// The same drag, now with rotation active, yaws the camera by between 24 and 30 degrees.
		Assert.InRange(cam.transform.localRotation.eulerAngles.y, 24, 30);
		// One step after the drag CameraRotation is disabled again, yet Escape is still needed to
		// reset the camera.
		Step();
		Assert.False(look.enabled);

		// Escape ends the rotation; after 1.2 seconds the camera is back at identity and both
		// flags are cleared.
		Input.PressKey(KeyCode.Escape);
		EngineLoop.RunFor(1.2f, Frame);
		Assert.Equal(Quaternion.identity, cam.transform.localRotation);
		Assert.False(look.actived);
		Assert.False(rotation.inAction);
		Assert.Empty(Debug.errors);
	}
}
