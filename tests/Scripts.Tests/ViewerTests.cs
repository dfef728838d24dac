/*
 * Drives the object viewer in a built room through screen input: a tap on the bar icon expands it,
 * swipes and category actions change the centred item, and Escape collapses it. It also checks
 * that dragging the icon before a choice leaves it in place and releases the locked input. It also
 * checks that buttons in sendEnabling are turned off while the viewer is open and come back when
 * it closes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A bar icon opens the object viewer; swipes and category buttons move it; back closes it.</summary>
public class ViewerTests : RoomTest {
	[Fact]
	public void TheIconOpensTheViewerASwipeAndACategoryMoveItAndBackClosesIt() {
		SwipeAction shoes = null;
		Room(root => {
			BuildViewer(root, SwipeAction.Cathegory.Floor, SwipeAction.Cathegory.Shoes, SwipeAction.Cathegory.Wall);
			shoes = Add<SwipeAction>(root, "Shoes");
			shoes.viewer = viewer;
			shoes.cathegory = SwipeAction.Cathegory.Shoes;
		});

		Tap(IconPosition);
		Step(30);
		Assert.True(viewer.expanded);
		Assert.True(items[0].gameObject.activeSelf);
		Assert.Equal(new Vector2(640, 360), (Vector2)cam.WorldToScreenPoint(items[0].transform.position));

		// A right-to-left swipe of 700 pixels moves the centre from item 0 to item 2, the Wall
		// category.
		Drag(new Vector2(1000, 360), new Vector2(300, 360), 8);
		Step(40);
		Assert.Equal(2, viewer.centralObject);
		Assert.Equal(SwipeAction.Cathegory.Wall, viewer.currentCathegory());

		shoes.SendMessage("ActionSelected");
		Step(20);
		Assert.Equal(1, viewer.centralObject);

		Input.PressKey(KeyCode.Escape);
		Step(30);
		Assert.False(viewer.expanded);
		Assert.False(items[1].gameObject.activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheIconIsNotDraggedBeforeAnItemIsChosenAndGivesBackTheInputItLocked() {
		InputObject other = null;
		Room(root => {
			BuildViewer(root, SwipeAction.Cathegory.Floor);
			other = Add<InputObject>(root, "Other");
			viewer.GetComponent<ButtonInput>().inputObjectToLock = other;
		});
		var from = IconPosition;
		// The icon must stay at its start position for the whole drag.
		DragAndCheck(from, new Vector2(640, 360), () => Assert.Equal(from, IconPosition));
		Assert.False(other.locked);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void OpeningTheViewerSwitchesOffItsButtonsEvenOneDraggedWhileItFades() {
		PushableGUI plain = null, faded = null;
		Room(root => {
			BuildViewer(root, SwipeAction.Cathegory.Floor);
			PushableGUI Button(string name, float x) {
				var look = Add<GUITexture>(root, name, new Vector3(x, 0.9f, 0));
				look.pixelInset = new Rect(-50, -50, 100, 100);
				// With zero scale, the pixel inset alone sets the size: a 100-pixel square around
				// the anchor.
				look.transform.localScale = Vector3.zero;
				var button = look.gameObject.AddComponent<PushableGUI>();
				button.GetComponent<DragGesture>().area = button.GetComponent<DropAreaRect>();
				return button;
			}
			plain = Button("Plain", 0.2f);
			faded = Button("Faded", 0.4f);
			faded.selfSufficient = true;
			viewer.sendEnabling = new[] { plain, faded };
		});
		Tap(IconPosition);
		Step(5);
		// The point 512,648 is Faded's anchor 0.4, 0.9 on the 1280 by 720 screen, so this drags
		// that button while it is still fading out.
		DragAndCheck(new Vector2(512, 648), new Vector2(600, 648), null);
		Step(30);
		Assert.False(plain.enabled);
		Assert.False(faded.enabled);
		Assert.Equal(0f, faded.alpha);
		Input.PressKey(KeyCode.Escape);
		Step(40);
		Assert.True(plain.enabled && faded.enabled);
		Assert.Equal(1f, faded.alpha);
		Assert.Empty(Debug.errors);
	}
}
