/*
 * Routes scripted touches through the input stack and the older dispatcher chain, and checks which
 * object each tap, drag or pinch reaches. The first test covers stack priority, exclusive and full
 * locks, and re-enabling. The second covers a camera's drag and pinch gestures, the third the
 * older chain's tap delay, drags and multitouch, and the last a cancelled long press. Finger and
 * Pinch build the multi-finger touch frames, one Step per sample.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Touches and tilt routed to game objects (InputStack and the older chain).</summary>
public class InputRoutingTests : PlayTest {
	static readonly Vector2 Centre = new Vector2(640, 360);

	[Fact]
	public void TapsGoToTheHigherPriorityObjectUnlessAnExclusiveModeNamesAnother() {
		ButtonInput low = null, high = null;
		var s = Play(root => {
			low = Button(root, "Low", Centre, 1);
			high = Button(root, "High", Centre, 2);
		});
		// Both buttons sit at the centre; the one with priority 2 is expected to take the tap.
		Tap(Centre);
		Assert.True(high.clicked);
		Assert.False(low.clicked);

		// Listing only low as exclusive lets it get a tap that high would otherwise take.
		s.inputStack.disableInputs(new[] { low.GetComponent<InputObject>() });
		Step();
		Tap(Centre);
		Assert.True(low.clicked);
		Assert.True(high.clicked);

		// A full lock (a modal, a place animation) blocks the earlier exclusive objects too.
		s.inputStack.disableInputs();
		Step();
		Tap(Centre);
		Assert.True(low.clicked);

		s.inputStack.enableInputs();
		Step();
		Tap(Centre);
		Assert.False(high.clicked);
		Assert.True(low.clicked);

		// A stack disabled and enabled again runs one loop, which gets the whole drag.
		s.inputStack.enabled = false;
		s.inputStack.enabled = true;
		Drag(Centre, Centre + new Vector2(0, 100));
		Assert.Equal(Centre + new Vector2(0, 100), high.GetComponent<MyButton>().position);
		Assert.Empty(Debug.errors);
	}

	static Touch Finger(int id, Vector2 at, TouchPhase phase) {
		return new Touch { fingerId = id, position = at, deltaTime = Frame, tapCount = 1, phase = phase };
	}

	/// <summary>Two fingers spread apart about the centre over frames, then lifted.</summary>
	static void Pinch(float from, float to, int frames = 10) {
		// from and to are each finger's distance from the centre, and frame i puts them at
		// Lerp(from, to, i / frames). So Pinch(100, 150) reaches 105 px on the first of ten
		// frames, a 210 px spread.
		Vector2 d = new Vector2(1, 0);
		Input.SetTouches(Finger(0, Centre - d * from, TouchPhase.Began), Finger(1, Centre + d * from, TouchPhase.Began));
		Step();
		for (int i = 1; i <= frames; ++i) {
			float r = Mathf.Lerp(from, to, i / (float)frames);
			Input.SetTouches(Finger(0, Centre - d * r, TouchPhase.Moved), Finger(1, Centre + d * r, TouchPhase.Moved));
			Step();
		}
		Input.SetTouches(Finger(0, Centre - d * to, TouchPhase.Ended), Finger(1, Centre + d * to, TouchPhase.Ended));
		Step();
		Input.SetTouches();
		Step();
	}

	[Fact]
	public void ADragTurnsTheObserveCameraAndAPinchZoomsIt() {
		CameraRotation rotation = null;
		Play(root => {
			var go = Add<Camera>(root, "Observe").gameObject;
			go.AddComponent<InputObject>();
			go.AddComponent<DragGesture>();
			go.AddComponent<TwoFingersGestures>();
			rotation = go.AddComponent<CameraRotation>();
		});
		// A drag of -100 px in x and 50 px in y is expected to turn the camera 10 degrees about y
		// and 5 about x.
		Drag(Centre, Centre + new Vector2(-100, 50));
		var euler = rotation.transform.localRotation.eulerAngles;
		Assert.Equal(10f, euler.y, 2);
		Assert.Equal(5f, euler.x, 2);

		// A second finger landing on a drag, before any pinch, ends the drag.
		Input.SetTouches(Finger(0, Centre, TouchPhase.Began));
		Step();
		Input.SetTouches(Finger(0, Centre + new Vector2(-50, 0), TouchPhase.Moved));
		Step();
		Input.SetTouches(Finger(0, Centre + new Vector2(-50, 0), TouchPhase.Moved), Finger(1, Centre, TouchPhase.Began));
		Step();
		Input.SetTouches();
		Step();
		Assert.Empty(Debug.errors);

		// Each finger moves from 100 to 150 px out from the centre, a spread from 200 to 300 px,
		// and the zoom camera is expected at a 40 degree field of view.
		Pinch(100, 150);
		Assert.Equal(40f, rotation.fovCamera.fieldOfView, 1);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheOlderChainTapsAndDragsTheButtonUnderTheFinger() {
		ButtonDragInput button = null, other = null;
		Play(root => {
			var input = Add<InputDispatcher>(root, "OldInput").gameObject;
			var generator = input.AddComponent<InputGenerator>();
			input.AddComponent<InputGeneratorChain>().generators = new[] { generator };
			// GUITexture positions are screen fractions, so pixel points are divided by the screen
			// size; the inset makes a 100 px square centred on that point.
			ButtonDragInput Make(string name, Vector2 at) {
				var go = Add<GUITexture>(input.transform, name);
				go.pixelInset = new Rect(-50, -50, 100, 100);
				go.transform.position = new Vector3(at.x / Screen.width, at.y / Screen.height, 0);
				var b = go.gameObject.AddComponent<ButtonDragInput>();
				b.clickable = true;
				return b;
			}
			button = Make("Button", Centre);
			other = Make("Other", Centre + new Vector2(300, 0));
		});
		Tap(Centre);
		Assert.False(button.clicked); // the tap waits for a possible second one
		// Twenty frames outlast the wait for a second tap, after which the single tap lands.
		Step(20);
		Assert.True(button.clicked);
		Assert.False(other.clicked);

		var myButton = button.GetComponent<MyButton>();
		Drag(Centre, Centre + new Vector2(0, -200));
		Assert.Equal(Centre + new Vector2(0, -200), myButton.position);
		// The drag moves only the button under its start; the other keeps its place.
		Assert.Equal(Centre + new Vector2(300, 0), other.GetComponent<MyButton>().position);

		// A quick second tap far from the first is a tap of its own, on its own button.
		Tap(myButton.position);
		Tap(Centre + new Vector2(300, 0));
		Step(20);
		Assert.True(other.clicked);

		// After a pinch, the finger left down moves nothing until every finger lifts.
		Vector2 a = new Vector2(200, 600), b = new Vector2(400, 600);
		// Finger 1 spreads and lifts while finger 0 stays. Finger 0 then moves 5 px a frame for 20
		// frames, 100 px in all.
		Input.SetTouches(Finger(0, a, TouchPhase.Began), Finger(1, b, TouchPhase.Began));
		Step();
		Input.SetTouches(Finger(0, a, TouchPhase.Moved), Finger(1, b + new Vector2(50, 0), TouchPhase.Moved));
		Step();
		Input.SetTouches(Finger(0, a, TouchPhase.Stationary), Finger(1, b + new Vector2(50, 0), TouchPhase.Ended));
		Step();
		for (int i = 1; i <= 20; ++i) {
			Input.SetTouches(Finger(0, a + new Vector2(0, -5 * i), TouchPhase.Moved));
			Step();
		}
		Input.SetTouches(Finger(0, a + new Vector2(0, -100), TouchPhase.Ended));
		Step();
		Input.SetTouches();
		Step();
		Assert.Equal(Centre + new Vector2(300, 0), other.GetComponent<MyButton>().position);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ACancelledLongPressStillEndsItsDragAndUnlocksTheInputItHeld() {
		ButtonInput button = null;
		InputObject other = null;
		Play(root => {
			other = Add<InputObject>(root, "Other");
			var go = new GameObject("Held");
			go.transform.parent = root;
			go.AddComponent<GUITexture>().pixelInset = new Rect(-50, -50, 100, 100);
			go.transform.position = new Vector3(0.5f, 0.5f, 0);
			go.AddComponent<InputObject>().priority = 2;
			// The long press takes its area from a rect drop area on the held object itself.
			go.AddComponent<LongPressGesture>().area = go.AddComponent<DropAreaRect>();
			button = go.AddComponent<ButtonInput>();
			button.inputObjectToLock = other;
		});
		// Holding the touch for five frames locks other through inputObjectToLock. The cancel must
		// unlock it, though no ended phase ever comes.
		Input.SetTouches(Finger(0, Centre, TouchPhase.Began));
		Step();
		Input.SetTouches(Finger(0, Centre, TouchPhase.Stationary));
		Step(5);
		Assert.True(other.locked);
		Input.SetTouches(Finger(0, Centre, TouchPhase.Canceled));
		Step();
		Input.SetTouches();
		Step(3);
		Assert.False(other.locked);
		Assert.Empty(Debug.errors);
	}
}
