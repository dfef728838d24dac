/*
 * Drives help slides and context help through sent messages and frame steps. Slides builds a
 * slides camera asset and a HelpSlides button whose single input forwards taps through a proxy.
 * The first two tests open, advance and close those slides, by taps or by a crawl pad's animation
 * messages. Element and Show build prioritised help elements whose actions turn on hidden tips.
 * The last test checks which element a click on the help button runs, and how the tutorial and the
 * current place change that.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Help slides, context help.</summary>
public class HelpJobsTests : ShopAreaTest {
	/// <summary>The slides' camera prefab: a plane (reference 20) that shows the slide, faded in.</summary>
	static HelpSlides Slides(Transform root, params string[] slides) {
		// HelpSlides gets the camera as a prefab. The plane's material starts at alpha 0, and the
		// tests expect it at 1 after the fade-in and back at 0 after closing.
		var camera = EngineLoop.Asset(() => {
			var cam = new GameObject("SlidesCamera").AddComponent<Camera>();
			var plane = Make<MeshRenderer>("Plane", cam.transform);
			plane.gameObject.AddComponent<Reference>().reference = 20;
			plane.sharedMaterial = new Material("_Color", "_MainTex") { color = new Color(1, 1, 1, 0) };
			return cam.gameObject;
		});
		// Each slide path is registered as a resource so HelpSlides can load it by name; the shown
		// texture is expected to carry that name plus (Clone).
		foreach (var s in slides)
			Resources.Register(s, new Texture2D(4, 4) { name = s });
		var help = Make<HelpSlides>("HelpButton", root);
		help.slidesCamera = camera.GetComponent<Camera>();
		help.slides = slides;
		help.inputs = new[] { Make<InputObject>("SlidesInput", root) };
		help.inputs[0].gameObject.AddComponent<HelpSlidesProxy>().helpSlides = help;
		// The input starts disabled. Opening the slides is expected to enable it and put it in the
		// stack's exclusive list, and closing them to disable it again.
		help.inputs[0].enabled = false;
		return help;
	}

	[Fact]
	public void TheSlidesOpenAdvanceOnEachTapAndCloseAfterTheLastHoldingInputMeanwhile() {
		HelpSlides help = null;
		var scene = Room(root => help = Slides(root, "help/feed1", "help/feed2"));
		var proxy = help.inputs[0].GetComponent<HelpSlidesProxy>();
		var plane = help.slidesCamera.GetComponentInChildren<Renderer>().sharedMaterial;

		help.SendMessage("ButtonClicked");
		var shown = scene.GetComponentsInChildren<Camera>().Single(c => c.name.StartsWith("SlidesCamera"));
		Assert.True(shown.enabled);
		Assert.Equal("help/feed1(Clone)", plane.mainTexture.name);
		Assert.True(scene.inputStack.exclusiveMode);
		Assert.Equal(help.inputs, scene.inputStack.exclusiveObjects);
		Assert.True(help.inputs[0].enabled);
		proxy.act(); // ignored while fading in
		// Forty frames let the fade-in reach alpha 1; only after that does a tap move past the
		// first slide.
		Step(40);
		Assert.Equal(1, plane.color.a);
		Assert.Equal("help/feed1(Clone)", plane.mainTexture.name);

		proxy.act();
		Assert.Equal("help/feed2(Clone)", plane.mainTexture.name);
		// A tap on the last slide closes them. After the fade-out the camera instance is
		// destroyed, which Unity's overloaded equality reports as null.
		proxy.act();
		Step(40);
		Assert.Equal(0, plane.color.a);
		Assert.True(shown == null);
		Assert.False(help.showed);
		Assert.False(help.inputs[0].enabled);
		Assert.False(scene.inputStack.exclusiveMode);
		NoErrors();
	}

	[Fact]
	public void TheSlidesOpenByThemselvesOnTheFirstCrawlOnlyAndThatIsSaved() {
		HelpSlides help = null;
		CrawlAction pad = null;
		Room(root => {
			help = Slides(root, "help/crawl");
			var nursery = Nursery(root, 12 * 3600);
			var objectives = Objectives(root);
			objectives.generateChildren = nursery;
			var crawling = Make<ObjectiveCrawling>("crawl", objectives.transform);
			crawling.objectiveName = "crawl";
			crawling.manager = objectives;
			crawling.baseObjective = crawling.alwaysActive = crawling.allDay = true;
			pad = Make<CrawlAction>("CrawlPad", root);
			pad.child = nursery.transform;
			pad.objective = crawling;
			pad.slides = help;
		});
		// The flag starts unset, so the first arrival at the pad opens the slides and saves the
		// flag at once.
		Assert.False(Data<ObjectsData>("objects").helpCrawlDone);

		pad.SendMessage("endPlayAnimationUse", false); // the pad's PlayAnimationUse has arrived
		Assert.True(help.showed);
		Assert.True(Saved("objects")["helpCrawlDone"].b);
		pad.SendMessage("startPlayAnimationUse", true); // going back closes them
		Assert.False(help.showed);

		// With the flag saved, a second arrival leaves the slides closed.
		pad.SendMessage("endPlayAnimationUse", false);
		Assert.False(help.showed);
		Step(2);
		NoErrors();
	}

	/// <summary>
	/// Needs a GUIInfo on root and a child named Sequence made beforehand. Find returns null when
	/// no child has that name, and GetComponent on null throws.
	/// </summary>
	static StandardHelpElement Element(Transform root, string name, int priority, params SequenceAction[] actions) {
		var e = Make<StandardHelpElement>(name, root);
		e.priority = priority;
		e.lighted = AnimationBoolean.BooleanValue.Ignored;
		e.guiInfo = root.GetComponent<GUIInfo>();
		e.sequence = root.Find("Sequence").GetComponent<Sequence>();
		e.actions = actions;
		return e;
	}

	/// <summary>
	/// The tip starts inactive, so its activeSelf shows whether the help ran this element's action.
	/// </summary>
	static SequenceActivateDeactivate Show(Transform root, string name) {
		var tip = new GameObject(name);
		tip.transform.parent = root;
		tip.SetActive(false);
		var show = Make<SequenceActivateDeactivate>("Show" + name, root);
		show.gameObj = tip;
		show.activate = true;
		return show;
	}

	[Fact]
	public void HelpRunsAValidElementOfTheHighestPriorityAndIsBlockedInTheTutorial() {
		HelpAction help = null;
		GameObject bars = null;
		SequenceWait wait = null;
		SequenceActivateDeactivate feedTip = null, sleepTip = null, otherTip = null, cryTip = null;
		Room(root => {
			root.gameObject.AddComponent<GUIInfo>().place = GUIState.Place.Room;
			Make<Sequence>("Sequence", root).scene = root.GetComponent<SwapScene>();
			var feed = Objective(Objectives(root), "feed");
			bars = new GameObject("Bars");
			bars.transform.parent = root;
			wait = Make<SequenceWait>("Wait", root);
			// The priorities are 9, 9, 5 and 1. Both nines are invalid here: sleep needs a
			// sleeping baby, and cry is barred while feeding is due. So the feed element at 5 is
			// expected to run and the one at 1 to stay off.
			var sleep = Element(root, "Sleep", 9, sleepTip = Show(root, "SleepTip"));
			sleep.sleeping = AnimationBoolean.BooleanValue.True; // the baby is awake
			var cry = Element(root, "Cry", 9, cryTip = Show(root, "CryTip"));
			cry.inactiveObjectives = new Objective[] { feed }; // not while feeding is due
			// The wait keeps the feed element running until it is terminated, holding drLive on
			// and the bars hidden meanwhile.
			var feeding = Element(root, "Feed", 5, feedTip = Show(root, "FeedTip"), wait);
			feeding.activeObjectives = new Objective[] { feed };
			feeding.places = new[] { GUIState.Place.Room };
			var other = Element(root, "Other", 1, otherTip = Show(root, "OtherTip"));
			other.places = new[] { GUIState.Place.Room };
			help = Make<MyButton>("DrLive", root).gameObject.AddComponent<HelpAction>();
			help.gameObject.AddComponent<ButtonInput>();
			help.elements = new HelpElement[] { sleep, cry, feeding, other };
			help.disableDuringHelp = new[] { bars };
		});
		var gui = help.GetComponentInParent<GUIInfo>();

		help.SendMessage("ButtonClicked"); // a new game starts in the tutorial
		Step(2);
		Assert.False(gui.drLive);
		Assert.False(feedTip.gameObj.activeSelf);

		// Turning the tutorial off in the saved game data lets the next click run the help.
		Data<GameData>("game").withTutorial = false;
		help.SendMessage("ButtonClicked");
		Step(2);
		Assert.True(feedTip.gameObj.activeSelf);
		Assert.False(sleepTip.gameObj.activeSelf || cryTip.gameObj.activeSelf || otherTip.gameObj.activeSelf);
		Assert.True(gui.drLive);
		Assert.False(bars.activeSelf);
		Assert.False(help.executed);

		wait.terminated = true;
		Step(2);
		Assert.False(gui.drLive);
		Assert.True(bars.activeSelf);
		Assert.True(help.executed);
		Assert.False(help.GetComponent<ButtonInput>().clicked);

		gui.place = GUIState.Place.Bed; // no element helps there: everything is shown again at once
		help.SendMessage("ButtonClicked");
		Step(2);
		Assert.False(gui.drLive);
		Assert.True(bars.activeSelf && help.executed);
		NoErrors();
	}
}
