using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J26: a bar icon opens the object viewer; swipes and category buttons move it; back closes it.</summary>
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
}
