using UnityEngine;
using Xunit;

/// <summary>J52: the legacy icon panels and multitouch (SelsaNia banks, automata, 3D touches).</summary>
public class IconPanelTests : PlayTest {
	static Touch Finger(Vector2 at, TouchPhase phase) {
		return new Touch { fingerId = 0, position = at, deltaTime = Frame, tapCount = 1, phase = phase };
	}

	/// <summary>A finger put down, moved through the points one per frame, then lifted.</summary>
	static void Stroke(params Vector2[] points) {
		Input.SetTouches(Finger(points[0], TouchPhase.Began));
		Step();
		for (int i = 1; i < points.Length; ++i) {
			Input.SetTouches(Finger(points[i], TouchPhase.Moved));
			Step();
		}
		Input.SetTouches(Finger(points[points.Length - 1], TouchPhase.Ended));
		Step();
		Input.SetTouches();
		Step(3);
	}

	[Fact]
	public void ASwipeSlidesThePanelInAndAnIconDroppedOnItsAreaShowsOnlyItsObject() {
		DraggableInputStateMachine sm = null;
		DraggableIcon icon = null;
		GameObject bottle = null, sphere = null;
		Play(root => {
			var pannel = Add<IconPannel>(root, "Panel");
			pannel.IconSizeX = pannel.IconSizeY = 100;
			pannel.hiddenTime = -1;
			sm = pannel.GetComponent<DraggableInputStateMachine>();
			sm.draggable = true;
			sm.area = new Rect(0.8f, 0, 0.2f, 0.5f);
			sm.iconsPerColumn = 2;
			sm.leftSpace = 0.9f;
			sm.lenghtColumn = 0.5f;
			var shown = Add<ShowObjects>(root, "Objects");
			bottle = Add<Transform>(shown.transform, "Bottle").gameObject;
			sphere = Add<Transform>(shown.transform, "Sphere").gameObject;
			var go = new GameObject("1 Bottle");
			go.transform.parent = pannel.transform;
			go.AddComponent<GUITexture>();
			icon = go.AddComponent<DraggableIcon>();
			icon.normal = icon.touched = new Texture2D(100, 100);
			var area = Add<DropAreaRect>(root, "Table");
			area.rect = new Rect(100, 100, 400, 400);
			icon.dropArea = area;
			var show = go.AddComponent<ShowOnly>();
			show.objects = shown;
			show.objectToShow = bottle;
		});
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Hidden>(sm.automata.currentState);
		Assert.False(icon.isShowed());

		Stroke(new Vector2(1150, 300), new Vector2(1150, 260));
		Step(10);
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Draggable>(sm.automata.currentState);
		Assert.True(icon.isShowed());
		Vector2 at = new Vector2(icon.getX(), icon.getY());
		Assert.Equal(new Vector2(1152, 630), at);

		Stroke(at, at + new Vector2(-10, -10), at + new Vector2(-300, -150), new Vector2(300, 300));
		Assert.True(bottle.activeSelf);
		Assert.False(sphere.activeSelf);
		Assert.True(icon.isSelected());
		// After a drop the panel slides away (hiddenTimeAfterAction).
		Step(10);
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Hidden>(sm.automata.currentState);
		Assert.False(icon.isShowed());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATouchOnA3DPartIsSentToItsColliderWhichHoldsTheBuggyUntilReleased() {
		OpenBuggy buggy = null;
		Play(root => {
			var cam = Add<Camera>(root, "Camera");
			buggy = Add<OpenBuggy>(root, "Buggy");
			buggy.inputCamera = cam;
			buggy.buggy = buggy.gameObject.AddComponent<Animation>();
			buggy.openClip = new AnimationClip("open", 1);
			buggy.buggy.AddClip(buggy.openClip, "open");
			var part = Add<BoxCollider>(buggy.transform, "Hood");
			part.transform.position = new Vector3(0, 0, 5);
			part.gameObject.AddComponent<BuggyTouch>().buggy = buggy;
		});
		Assert.IsType<OpenBuggy.OpenBuggyAutomata.Free>(buggy.automata.currentState);
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(640, 360), phase = TouchPhase.Began });
		Step();
		Assert.IsType<OpenBuggy.OpenBuggyAutomata.Held>(buggy.automata.currentState);
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(640, 360), phase = TouchPhase.Ended });
		Step();
		Assert.IsType<OpenBuggy.OpenBuggyAutomata.Free>(buggy.automata.currentState);

		Assert.Empty(Debug.errors);
	}
}
