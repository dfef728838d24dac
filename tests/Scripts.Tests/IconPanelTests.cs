/*
 * Drives the draggable icon panel's state machine, icon drags onto drop areas, the look icon's
 * orbit and zoom, and 3D touches with scripted touches fed frame by frame. Finger and Stroke build
 * the touch sequences. PanelIcon and DropIcon set up and replay the first test's panel and drop,
 * so the stroller and rocking chair tests can attach their own component to the icon. Each test
 * builds its scene through Play, injects touches and steps frames. It then checks automaton
 * states, positions, shown objects or animation times, and that no error was logged.
 */
using UnityEngine;
using Xunit;

/// <summary>The legacy icon panels and multitouch (SelsaNia banks, automata, 3D touches).</summary>
public class IconPanelTests : PlayTest {
	/// <summary>
	/// A single-tap touch for the given finger id, with a deltaTime of one Frame, so each Step
	/// matches one touch sample.
	/// </summary>
	static Touch Finger(Vector2 at, TouchPhase phase, int id = 0) {
		return new Touch { fingerId = id, position = at, deltaTime = Frame, tapCount = 1, phase = phase };
	}

	/// <summary>A finger put down, moved through the points one per frame, then lifted.</summary>
	static void Stroke(params Vector2[] points) {
		// Needs at least one point, since points[0] throws on an empty array. A single point gives
		// a began and an ended touch at the same place.
		Input.SetTouches(Finger(points[0], TouchPhase.Began));
		Step();
		for (int i = 1; i < points.Length; ++i) {
			Input.SetTouches(Finger(points[i], TouchPhase.Moved));
			Step();
		}
		Input.SetTouches(Finger(points[points.Length - 1], TouchPhase.Ended));
		Step();
		// Clearing the touches and stepping three more frames lets the handlers see no finger
		// before the next gesture starts.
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
			// The area is a rect in screen fractions; the opening swipe below starts inside it.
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
			// ShowOnly is expected to turn on bottle alone among the shown objects, leaving sphere
			// off.
			show.objectToShow = bottle;
		});
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Hidden>(sm.automata.currentState);
		Assert.False(icon.isShowed());

		// A 40 px upward swipe inside the area slides the panel in. Ten more frames let it finish,
		// after which the icon is expected at a fixed place.
		Stroke(new Vector2(1150, 300), new Vector2(1150, 260));
		Step(10);
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Draggable>(sm.automata.currentState);
		Assert.True(icon.isShowed());
		Vector2 at = new Vector2(icon.getX(), icon.getY());
		Assert.Equal(new Vector2(1152, 630), at);

		// Past its 4 px start the icon follows the finger less that start.
		Input.SetTouches(Finger(at, TouchPhase.Began));
		Step();
		Input.SetTouches(Finger(at + new Vector2(10, 0), TouchPhase.Moved));
		Step();
		Input.SetTouches(Finger(at + new Vector2(20, 0), TouchPhase.Moved));
		Step();
		// The touch moved 10 and then 20 px; less the 4 px start, the icon is 16 px along.
		Assert.Equal(at + new Vector2(16, 0), new Vector2(icon.getX(), icon.getY()));
		Input.SetTouches(Finger(at + new Vector2(20, 0), TouchPhase.Ended));
		Step();
		Input.SetTouches();
		Step(3);
		// Lifted away from any drop area, the icon goes back to where it was.
		Assert.Equal(at, new Vector2(icon.getX(), icon.getY()));

		// The path ends at (300, 300), inside the table rect that starts at (100, 100) and spans
		// 400 each way, so the drop lands.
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
	public void AHorizontalPanelSlidesInOnASwipeTheWayItsIconsComeAndOutOnTheSwipeBack() {
		DraggableInputStateMachine sm = null;
		Play(root => {
			var pannel = Add<IconPannel>(root, "Panel");
			pannel.IconSizeX = pannel.IconSizeY = 100;
			pannel.hiddenTime = -1;
			sm = pannel.GetComponent<DraggableInputStateMachine>();
			sm.draggable = sm.horizontal = true;
			sm.area = new Rect(0.5f, 0, 0.5f, 0.3f);
			sm.iconsPerColumn = 2;
			sm.leftSpace = 0.1f;
			sm.lenghtColumn = 0.5f;
			var go = new GameObject("1 Toy");
			go.transform.parent = pannel.transform;
			go.AddComponent<GUITexture>();
			var icon = go.AddComponent<DraggableIcon>();
			icon.normal = icon.touched = new Texture2D(100, 100);
			icon.dropArea = Add<DropAreaRect>(root, "Table");
		});
		// For a horizontal panel the opening swipe goes left at y 180, inside the area; the swipe
		// back to the right hides it.
		Stroke(new Vector2(1150, 180), new Vector2(1110, 180));
		Step(10);
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Draggable>(sm.automata.currentState);
		Stroke(new Vector2(1000, 180), new Vector2(1040, 180));
		Step(10);
		Assert.IsType<DraggableInputStateMachine.DraggableInputAutomata.Hidden>(sm.automata.currentState);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATouchOnA3DPartIsSentToItsColliderWhichHoldsTheBuggyUntilReleased() {
		OpenBuggy buggy = null;
		Play(root => {
			// The centre touch goes through inputCamera. The hood's box collider, 5 units along z,
			// is the part it is expected to hit, and its BuggyTouch holds the buggy until the
			// finger ends.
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

	/// <summary>The first test's panel with one icon that drops on a floor area; what the icon
	/// stands for is added by with before it wakes.</summary>
	static DraggableIcon PanelIcon(Transform root, System.Action<GameObject> with) {
		var pannel = Add<IconPannel>(root, "Panel");
		pannel.IconSizeX = pannel.IconSizeY = 100;
		pannel.hiddenTime = -1;
		var sm = pannel.GetComponent<DraggableInputStateMachine>();
		sm.draggable = true;
		sm.area = new Rect(0.8f, 0, 0.2f, 0.5f);
		sm.iconsPerColumn = 2;
		sm.leftSpace = 0.9f;
		sm.lenghtColumn = 0.5f;
		var go = new GameObject("1 Icon");
		// The icon object stays inactive while its components are added, since Unity runs Awake
		// only on activation, so with can set their fields first.
		go.SetActive(false);
		go.transform.parent = pannel.transform;
		go.AddComponent<GUITexture>();
		var icon = go.AddComponent<DraggableIcon>();
		icon.normal = icon.touched = new Texture2D(100, 100);
		var area = Add<DropAreaRect>(root, "Floor");
		area.rect = new Rect(100, 100, 400, 400);
		icon.dropArea = area;
		with(go);
		go.SetActive(true);
		return icon;
	}

	/// <summary>Slides the panel in and drags the icon onto the floor.</summary>
	static void DropIcon(DraggableIcon icon) {
		// The same swipe and drop path as the first test; it ends at (300, 300), inside the floor
		// rect.
		Stroke(new Vector2(1150, 300), new Vector2(1150, 260));
		Step(10);
		Vector2 at = new Vector2(icon.getX(), icon.getY());
		Stroke(at, at + new Vector2(-10, -10), at + new Vector2(-300, -150), new Vector2(300, 300));
	}

	/// <summary>
	/// A points list parented under the animated object, used as path or rest positions.
	/// </summary>
	static BonePositionInformations Points(Transform parent, params Vector3[] positions) {
		var b = Add<BonePositionInformations>(parent, "Points");
		b.positions = positions;
		return b;
	}

	[Fact]
	public void TheLookIconOrbitsWithOneFingerAndZoomsWithTwo() {
		Observe observe = null;
		Play(root => {
			var pannel = Add<IconPannel>(root, "Panel");
			pannel.IconSizeX = pannel.IconSizeY = 100;
			pannel.hiddenTime = -1;
			var go = new GameObject("1 Look");
			go.transform.parent = pannel.transform;
			go.AddComponent<GUITexture>();
			var icon = go.AddComponent<DraggableIcon>();
			icon.normal = icon.touched = new Texture2D(100, 100);
			pannel.selectedIcon = icon;
			observe = go.AddComponent<Observe>();
			observe.inputCamera = Add<Camera>(root, "Camera");
			observe.center = Add<Transform>(root, "Centre");
			observe.center.position = new Vector3(0, 0, 5);
			observe.radius = 2;
			observe.rotate = Add<Transform>(root, "Model");
			observe.rotate.position = new Vector3(0, 0, 5);
			observe.powerPinch = 1;
			observe.minPhi = 90;
			observe.maxPhi = 270;
			observe.minTheta = -90;
			observe.maxTheta = 90;
			observe.minFOV = 10;
			observe.maxFOV = 120;
			observe.powerZoom = 0.5f;
		});
		// One finger moved 60 px to the right over three frames orbits the model.
		Stroke(new Vector2(640, 360), new Vector2(650, 360), new Vector2(670, 360), new Vector2(700, 360));
		// A drag to the right turns the model to the right about the camera, at the same distance.
		Assert.InRange(observe.rotate.position.x, 0.2f, 0.3f);
		Assert.Equal(5f, observe.rotate.position.magnitude, 3);

		Vector2 c = new Vector2(640, 360), d = new Vector2(50, 0);
		// The two fingers start 50 px either side of the centre. At step i each sits at 50 * (1 +
		// i / 4), so i = 4 gives 100 px and the spread doubles from 100 to 200.
		Input.SetTouches(Finger(c - d, TouchPhase.Began), Finger(c + d, TouchPhase.Began, 1));
		Step();
		for (int i = 1; i <= 4; ++i) {
			Input.SetTouches(Finger(c - d * (1 + i / 4f), TouchPhase.Moved), Finger(c + d * (1 + i / 4f), TouchPhase.Moved, 1));
			Step();
		}
		Input.SetTouches();
		Step(3);
		// Spreading the fingers zooms in: powerZoom 0.5 about halves the view for a doubled spread.
		Assert.InRange(observe.inputCamera.fieldOfView, 30f, 40f);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheStrollerDroppedFromThePanelOpensByTheDragPastItsFourPixelStart() {
		DraggableIcon icon = null;
		Camera cam = null;
		Animation stroller = null;
		Play(root => {
			cam = Add<Camera>(root, "Camera");
			var shown = Add<ShowObjects>(root, "Objects");
			stroller = Add<Animation>(shown.transform, "Stroller");
			foreach (var name in new[] { "open1", "open2", "open3" })
				stroller.AddClip(new AnimationClip(name, 1), name);
			icon = PanelIcon(root, go => {
				var buggy = go.AddComponent<Buggy>();
				buggy.objects = shown;
				buggy.buggy = stroller.gameObject;
				buggy.inputCamera = cam;
				var handle = Add<DropAreaRect>(root, "Handle");
				handle.rect = new Rect(500, 300, 300, 120);
				buggy.dragCollider = handle;
				buggy.pos1 = Points(stroller.transform, new Vector3(-1, 0, 10));
				buggy.pos2 = Points(stroller.transform, new Vector3(1, 0, 10));
				buggy.pos3 = Points(stroller.transform, new Vector3(3, 0, 10), new Vector3(5, 0, 10));
			});
		});
		DropIcon(icon);
		Assert.True(stroller.gameObject.activeSelf);

		// from and to are the screen x of the first two path points, so to - from is the pixel
		// span of the stroller's first part.
		float from = cam.WorldToScreenPoint(new Vector3(-1, 0, 10)).x, to = cam.WorldToScreenPoint(new Vector3(1, 0, 10)).x;
		// At +3 and +6 px the finger crosses the 4 px start, and it ends 50 px along. So 46 px
		// drive the clip: with a 92 px span, open1 would be at 0.5.
		Stroke(new Vector2(from, 360), new Vector2(from + 3, 360), new Vector2(from + 6, 360), new Vector2(from + 50, 360));
		// The first 4 pixels only start the drag; the rest moves the stroller along its first part.
		Assert.Equal(46 / (to - from), stroller["open1"].normalizedTime, 3);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheRockingChairDroppedFromThePanelRestsWhereItsRestPointLiesOnItsArc() {
		DraggableIcon icon = null;
		Animation chair = null;
		Play(root => {
			var shown = Add<ShowObjects>(root, "Objects");
			chair = Add<Animation>(shown.transform, "Chair");
			chair.AddClip(new AnimationClip("move", 1), "move");
			chair.gameObject.SetActive(false);
			// An arc of radius 2 about (z 0, y 3): the ends at 70 and 130 degrees, the rest at 90.
			Vector3 On(float degrees) {
				return new Vector3(0, 3 - 2 * Mathf.Sin(degrees * Mathf.Deg2Rad), 2 * Mathf.Cos(degrees * Mathf.Deg2Rad));
			}
			icon = PanelIcon(root, go => {
				var rocking = go.AddComponent<RockingChairOld>();
				rocking.objects = shown;
				rocking.rockingChair = chair.gameObject;
				rocking.positions = Points(chair.transform, On(70), On(130));
				rocking.initialPosition = Points(chair.transform, On(90));
			});
		});
		DropIcon(icon);
		Assert.True(chair.gameObject.activeSelf);
		Step(10);
		// The rest point lies 20 of the arc's 60 degrees from its first end: (90 - 70) / (130 -
		// 70) = 1/3 of the move clip.
		Assert.Equal(1f / 3, chair["move"].normalizedTime, 3);
		Assert.Empty(Debug.errors);
	}
}
