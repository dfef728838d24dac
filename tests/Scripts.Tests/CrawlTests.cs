/*
 * Tests the crawl pad and the draggable floor toys. Slides builds a help slideshow that other
 * tests also use: a slide texture, a camera asset and a disabled input handed to the slides. The
 * pad test enters the pad three times. It checks that each entry counts a run for the day, that
 * the help shows only on the first, and that a third entry is refused. The drag test uses a
 * top-down camera so screen drags map onto the floor's x and z. It checks that a dragged toy stops
 * short of another toy and of the walker, and lands exactly on a free spot.
 */
using Utilities;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The crawl pad's run counter and help, and the draggable floor objects.</summary>
public class CrawlTests : PlayTest {
	/// <summary>The help slideshow's camera prefab (its plane is reference 20) and one slide.</summary>
	internal static HelpSlides Slides(Transform root, string slide) {
		// The slide's texture is registered under the same name the slides list.
		Resources.Register(slide, new Texture2D(4, 4));
		var slides = Add<HelpSlides>(root, "Help");
		slides.slides = new[] { slide };
		slides.slidesCamera = EngineLoop.Asset(() => {
			var cam = new GameObject("SlidesCamera").AddComponent<Camera>();
			var plane = Add<MeshRenderer>(cam.transform, "Plane");
			plane.sharedMaterial = new Material("_Color");
			plane.gameObject.AddComponent<Reference>().reference = 20;
			return cam.gameObject;
		}).GetComponent<Camera>();
		// The input is given priority 10 and a tap gesture and button, then disabled and handed to
		// the slides through inputs.
		var input = slides.gameObject.AddComponent<InputObject>();
		input.priority = 10;
		slides.gameObject.AddComponent<TouchGesture>();
		slides.gameObject.AddComponent<SimpleButton>();
		input.enabled = false;
		slides.inputs = new[] { input };
		return slides;
	}

	[Fact]
	public void ThePadCountsTheDaysRunsShowsItsHelpOnceAndRefusesARunPastTheLimit() {
		PlayAnimationUse pad = null;
		CrawlAction crawl = null;
		ObjectiveCrawling objective = null;
		CharacterBase baby = null;
		Play(root => {
			var gui = root.gameObject.AddComponent<GUIInfo>();
			var cam = Add<Camera>(root, "Camera");
			// Tagged MainCamera so Camera.main finds it.
			cam.tag = "MainCamera";
			baby = Add<CharacterBase>(root, "Baby");
			var manager = Add<ObjectiveManager>(root, "Objectives");
			manager.scene = root.GetComponent<SwapScene>();
			manager.baby = root;
			objective = Add<ObjectiveCrawling>(manager.transform, "crawl");
			objective.objectiveName = "crawl";
			objective.manager = manager;
			objective.baseObjective = objective.alwaysActive = objective.allDay = true;
			crawl = Add<CrawlAction>(root, "CrawlPad");
			crawl.child = baby.transform;
			crawl.objective = objective;
			crawl.slides = Slides(root, "slides/crawl");
			// The action and its slides refer to each other.
			crawl.slides.crawl = crawl;
			var room = Add<Animation>(root, "Room");
			var clip = new AnimationClip("toPad", 1);
			room.AddClip(clip, clip.name);
			pad = Add<PlayAnimationUse>(root, "ToPad");
			pad.objectToAnimate = room;
			pad.animationClip = clip;
			pad.endReceiver = crawl.gameObject;
			pad.cameraRotation = cam.gameObject.AddComponent<CameraRotation>();
			pad.objectiveCrawling = objective;
			pad.place = GUIState.Place.CrawlPad;
			pad.guiInfo = gui;
		});
		// Set after Play, before the first entry, so no tutorial runs on the pad.
		Data<GameData>("game").withTutorial = false;

		pad.act();
		StepUntil(() => baby.state.crawling, 100);
		// The first entry counts as one run for the day and marks the crawl help as done.
		Assert.Equal(1, objective.timesInTheDay);
		Assert.True(Data<ObjectsData>("objects").helpCrawlDone);
		StepUntil(() => crawl.terminateSlides, 10);
		// The test waits 40 frames before tapping, then waits for the help to close.
		Assert.True(baby.state.crawlingStop); // the baby holds still under the help
		Step(40);
		Tap(new Vector2(640, 360)); // past the only slide: the help closes
		StepUntil(() => !crawl.terminateSlides, 60);
		Assert.False(baby.state.crawlingStop);

		// Escape leaves the pad. The 40 extra frames let the exit finish before the next entry.
		void Back() {
			Input.PressKey(KeyCode.Escape);
			StepUntil(() => !baby.state.crawling, 100);
			Step(40);
		}
		Back();
		pad.act();
		StepUntil(() => baby.state.crawling, 100);
		// The help was already marked done, so the second entry shows no slides.
		Assert.False(crawl.terminateSlides);
		Assert.True(objective.done);
		// Two runs complete the objective, and the count is saved as the string "2" under "crawl".
		Assert.Equal("2", Data<ObjectiveManager.ObjectiveData>("objectives").objectives["crawl"]);
		Back();

		pad.act(); // over the day's runs without premium
		Step(60);
		// The third entry is refused: the baby never starts crawling and the day's count stays at
		// 2.
		Assert.False(baby.state.crawling);
		Assert.Equal(2, objective.timesInTheDay);
		Assert.Empty(Debug.errors);
	}

	/// <summary>
	/// A toy asset with a unit box. Its drag gesture drops onto the DropAreaCollider on the toy
	/// itself.
	/// </summary>
	static GameObject Toy() {
		return EngineLoop.Asset(() => {
			var toy = new GameObject("Toy");
			toy.AddComponent<BoxCollider>().size = Vector3.one;
			toy.AddComponent<DraggableObject>();
			toy.AddComponent<InputObject>();
			toy.AddComponent<DragGesture>().area = toy.AddComponent<DropAreaCollider>();
			return toy;
		});
	}

	[Fact]
	public void ADraggedToyStopsShortOfTheOtherToysAndTheWalker() {
		DraggableObjectManager manager = null;
		Camera cam = null;
		var s = Play(root => {
			cam = Add<Camera>(root, "Camera");
			cam.tag = "MainCamera";
			// Ten units up and turned 90° about x, the camera looks straight down, so screen
			// points map to x and z on the floor.
			cam.transform.position = new Vector3(0, 10, 0);
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			manager = Add<DraggableObjectManager>(root, "Floor");
			manager.boxCollider = manager.gameObject.AddComponent<BoxCollider>();
			// A flat 10 by 10 floor area centred on the manager.
			manager.boxCollider.size = new Vector3(10, 0, 10);
			var walker = manager.walker = Add<WalkerInGame>(root, "Walker");
			walker.collider = walker.gameObject.AddComponent<BoxCollider>();
			// The walker's 2 by 1 by 2 box is centred at x = 3 and turned 45°, so its footprint is
			// a diamond, not an axis-aligned square.
			walker.collider.size = new Vector3(2, 1, 2);
			walker.transform.position = new Vector3(3, 0, 0);
			walker.transform.rotation = Quaternion.Euler(0, 45, 0);
		});
		var prefab = Toy();
		// Toys are placed at x = -3 and x = 0. Each is instantiated under its spot and read back
		// from it.
		DraggableObject[] toys = new[] { -3f, 0f }.Select(x => {
			var spot = Add<Transform>(manager.transform, "Spot");
			spot.position = new Vector3(x, 0, 0);
			manager.add(prefab, spot);
			return spot.GetComponentInChildren<DraggableObject>();
		}).ToArray();
		// Rescans the input stack so the toys' new InputObjects can receive the drags.
		s.inputStack.rescan();
		Step();
		Vector2 Screen(Vector3 p) { return cam.WorldToScreenPoint(p); }

		// Toy 0 is aimed at a point beside toy 1. Both toys are 1 unit wide, so it must stop with
		// its centre at x ≤ -1 to keep the two footprints apart.
		Drag(Screen(toys[0].transform.position), Screen(new Vector3(0, 0, 0.5f)));
		Assert.False(Utilities.Utilities.intersectingRects(toys[0].collider.flat(), toys[1].collider.flat()));
		Assert.InRange(toys[0].transform.position.x, -1.5f, -1f);

		// Toy 1 is aimed at the walker's centre and must stop between x = 1 and x = 2, outside the
		// walker's flat footprint.
		Drag(Screen(toys[1].transform.position), Screen(new Vector3(3, 0, 0)));
		Assert.False(Utilities.Utilities.intersectingRects(toys[1].collider.flat(), manager.walker.flatCollider));
		Assert.InRange(toys[1].transform.position.x, 1f, 2f);

		// The drag ends on open floor, so the toy lands exactly on the target point.
		Drag(Screen(toys[1].transform.position), Screen(new Vector3(0, 0, -3)));
		Assert.Equal(0, toys[1].transform.position.x, 3);
		Assert.Equal(-3, toys[1].transform.position.z, 3);
		Assert.Empty(Debug.errors);
	}
}
