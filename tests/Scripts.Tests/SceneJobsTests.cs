/*
 * Drives the start's loader through scene swaps by replacing the builders of its two next scenes
 * with small scenes made here. FadedScene gives each of them a fade, an enable step and a named
 * content child, and the step and lookup helpers find these parts by name. The other builders hang
 * an intro video, a nursery baby, a tutorial dialogue, a back-stack helper or a menu on that
 * content. Each test steps the engine until a scene is shown and then checks fades, loaded scenes,
 * saved data and input state. SaveWithAccount and EngineLoop.Reset let a test begin from a second
 * start that finds an account in the save.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Scene swaps, intro video, new game, tutorial sequence, back, modal boxes.</summary>
public class SceneJobsTests : GameTest {
	/// <summary>
	/// This is null while no scene is current, which is why StepUntilShown checks it first.
	/// </summary>
	static SwapScene Current { get { return MySceneManager.getCurrent(); } }

	/// <summary>A scene root with a FadeScene step on a fullscreen fade camera (level 0) and an
	/// EnableInScene step (level 1) that turns on its inactive "content" child.</summary>
	protected static GameObject FadedScene(string name) {
		// Returns the content so that builders can add to it. Builders reach the scene root
		// through content.transform.parent.
		var scene = Scenes.SceneRoot(name);
		var fadeObject = new GameObject(name + " fade");
		fadeObject.transform.parent = scene.transform;
		var fade = fadeObject.AddComponent<FullscreenFade>();
		fade.plane = new GameObject("plane").AddComponent<MeshRenderer>();
		fade.plane.transform.parent = fadeObject.transform;
		fade.plane.sharedMaterial = new Material("_Color");
		var step = scene.gameObject.AddComponent<FadeScene>();
		step.fadeEffect = fade;
		// One second of fade. The intro test's timing window adds this to the video length.
		step.fadeTime = 1;
		scene.gameObject.AddComponent<EnableInScene>().level = 1;
		var content = new GameObject(name + " content");
		content.transform.parent = scene.transform;
		// The content starts inactive, so GameObject.Find cannot see it until the scene's enable
		// step turns it on.
		content.SetActive(false);
		return content;
	}

	/// <summary>
	/// Found by the name FadedScene gave it.
	/// </summary>
	static FullscreenFade Fade(string scene) { return GameObject.Find(scene + " fade").GetComponent<FullscreenFade>(); }

	/// <summary>The loader of the start, whose SwapSceneAfterTime goes on to the new-game scene;
	/// the given builders replace the start's two next scenes.</summary>
	protected static MySceneManager LoaderGoingTo(System.Action newGame, System.Action room = null) {
		var manager = Loader();
		// Registered after Loader, so these builders are in place when the start swaps on.
		SceneManager.Register(Scenes.NewGame, newGame);
		if (room != null)
			SceneManager.Register(Scenes.Continue, room);
		return manager;
	}

	protected static void StepUntilShown(string scene) {
		// GameObject.Find only sees active objects, so this also waits for the enable step to
		// activate the content.
		StepUntil(() => Current != null && Current.sceneName == scene && Current.enabled
			&& GameObject.Find(scene + " content") != null);
	}

	[Fact]
	public void LoadSceneFadesTheSceneOutDestroysItAndFadesTheNextInUnderTheManager() {
		var manager = LoaderGoingTo(
			() => FadedScene(Scenes.NewGame).AddComponent<LoadScene>().sceneName = Scenes.Continue,
			() => FadedScene(Scenes.Continue));
		// The spinner hangs under the loader's "Wait" object. Its activeSelf shows whether the
		// loading indicator is up.
		var spinner = new GameObject("spinner");
		spinner.transform.parent = GameObject.Find("Wait").transform;
		StepUntilShown(Scenes.NewGame);
		// The fade factor reaches 0 once the scene has fully faded in.
		StepUntil(() => Fade(Scenes.NewGame).factor == 0);
		var first = Current;
		Assert.False(spinner.activeSelf);

		// The ActionSelected message fires the LoadScene that the NewGame builder added.
		GameObject.Find(Scenes.NewGame + " content").SendMessage("ActionSelected");
		StepUntil(() => Fade(Scenes.NewGame).factor == 1);
		Assert.True(spinner.activeSelf);
		StepUntilShown(Scenes.Continue);
		StepUntil(() => Fade(Scenes.Continue).factor == 0);

		// Unity's overloaded == makes a destroyed object equal null. Assert.Null would not see
		// that, so the old scene is checked this way.
		Assert.True(first == null);
		// The new scene is parented under the manager, as the first one was.
		Assert.Equal(manager.transform, Current.transform.parent);
		Assert.False(spinner.activeSelf);
		// Exactly the two scenes were loaded, in this order.
		Assert.Equal(new[] { Scenes.NewGame, Scenes.Continue }, SceneManager.loaded);
		Assert.Empty(Debug.errors);
	}

	/// <summary>A first start whose save gets an account; the next start will go on to Room.</summary>
	protected static void SaveWithAccount() {
		// EngineLoop.Reset ends this start, so the next Loader reads the saved account as a fresh
		// start would.
		Loader();
		var game = Current.data["game"].data as GameData;
		game.withAccount = true;
		game.change();
		EngineLoop.Reset();
	}

	[Fact]
	public void SwapSceneAfterTimeGoesToTheContinueSceneWithAnAccount() {
		// With an account in the save, the start goes straight to Continue and never builds
		// NewGame.
		SaveWithAccount();
		LoaderGoingTo(() => FadedScene(Scenes.NewGame), () => FadedScene(Scenes.Continue));
		StepUntilShown(Scenes.Continue);
		Assert.DoesNotContain(Scenes.NewGame, SceneManager.loaded);
	}

	/// <summary>The intro: a video (with its sound) that swaps to the room when it ends or on a
	/// touch (SwapSceneAfterTouch, level 2), and a skip arrow.</summary>
	static void IntroScene(bool arrowOnCloudLoad) {
		var content = FadedScene(Scenes.NewGame);
		var root = content.transform.parent.gameObject;
		root.AddComponent<InputStack>();
		var touch = root.AddComponent<SwapSceneAfterTouch>();
		touch.sceneName = Scenes.Continue;
		touch.level = 2;
		var video = new GameObject("video");
		video.transform.parent = content.transform;
		var player = video.AddComponent<MediaPlayerCtrl>();
		player.autoPlay = false;
		// The 5 s clip length sets when the video ends, which the intro test times.
		player.clipLength = 5;
		video.AddComponent<AudioSource>();
		video.AddComponent<AudioVideoPlay>();
		video.AddComponent<SwapAfterVideo>();
		var arrow = new GameObject("arrow");
		arrow.transform.parent = content.transform;
		arrow.SetActive(false);
		var skip = content.AddComponent<SkipArrow>();
		skip.activateObjects = new[] { arrow };
		// The arrow comes 3 s in. With skipInLoadingData set, it can instead come at once after
		// the loader's cloud load.
		skip.seconds = 3;
		skip.skipInLoadingData = arrowOnCloudLoad;
	}

	/// <summary>
	/// The arrow starts inactive, so Find returns it only once SkipArrow has activated it.
	/// </summary>
	static bool Arrow() { return GameObject.Find("arrow") != null; }

	[Fact]
	public void TheIntroVideoPlaysWithItsSoundShowsTheArrowAndLoadsTheNextSceneAtItsEnd() {
		LoaderGoingTo(() => IntroScene(false), () => FadedScene(Scenes.Continue));
		StepUntilShown(Scenes.NewGame);
		// Three steps after the content shows, the video's AudioSource is expected to be playing.
		Step(3);
		Assert.True(GameObject.Find("video").GetComponent<AudioSource>().isPlaying);
		float shown = Time.time;
		StepUntil(Arrow);
		// The time is measured from when the content was seen, so the arrow can come slightly
		// before 3 s: 2 to 3.1 s.
		Assert.InRange(Time.time - shown, 2f, 3.1f);
		Assert.DoesNotContain(Scenes.Continue, SceneManager.loaded);

		// The video ends at 5 s, then the intro fades out (1 s) before the next scene loads.
		StepUntil(() => SceneManager.loaded.Contains(Scenes.Continue));
		// Worked example: 5 s of video plus 1 s of fade gives about 6 s, hence the window of 5.9
		// to 6.3.
		Assert.InRange(Time.time - shown, 5.9f, 6.3f);
		StepUntilShown(Scenes.Continue);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATouchSkipsTheIntroWhoseArrowTheLoadersCloudLoadShowsAtOnce() {
		DataSync.atLeastOneLoad = false; // static: as in a fresh process
		LoaderGoingTo(() => IntroScene(true), () => FadedScene(Scenes.Continue));
		StepUntilShown(Scenes.NewGame);
		float shown = Time.time;
		// The loader's cloud load has set the flag by the time the intro shows, so the arrow
		// appears on the next step instead of after 3 s.
		Assert.True(DataSync.atLeastOneLoad);
		Step();
		Assert.True(Arrow());

		// Any tap reaches SwapSceneAfterTouch on the scene root.
		Tap(new Vector2(640, 360));
		StepUntil(() => SceneManager.loaded.Contains(Scenes.Continue));
		// The touch skips the intro well before the video's 5 s end.
		Assert.InRange(Time.time - shown, 0f, 2f);
	}

	/// <summary>The nursery: a baby whose Character takes its model from CharacterAddInstance and
	/// idles through CharacterNurseryMovements while its CharacterBase (room only) stays off.</summary>
	static void NurseryScene() {
		var content = FadedScene(Scenes.NewGame);
		// The model is an asset with a pose clip and three 3 s clips. Only "yawn" and "look" are
		// quiet by default, and "kick" is used only by the single-clip test.
		var model = EngineLoop.Asset(() => {
			var go = new GameObject("baby model");
			var animation = go.AddComponent<Animation>();
			animation.clip = new AnimationClip("pose", 1);
			foreach (var name in new[] { "yawn", "look", "kick" })
				animation.AddClip(new AnimationClip(name, 3), name);
			return go;
		});
		var baby = new GameObject("baby");
		baby.transform.parent = content.transform;
		var character = baby.AddComponent<Character>();
		character.animationBaby = baby.AddComponent<Animation>();
		var instance = baby.AddComponent<CharacterAddInstance>();
		// CharacterAddInstance instantiates this model, so Idle looks for the clone under the name
		// Unity gives a copy, "baby model(Clone)".
		instance.model = model.transform;
		instance.skipTransforms = true;
		instance.priority = 1;
		var movements = baby.AddComponent<CharacterNurseryMovements>();
		movements.quietAnimations = new[] { "yawn", "look" };
		movements.seedGenerator = baby.AddComponent<SeedGenerator>();
		movements.maximumTime = 5;
		var characterBase = baby.AddComponent<CharacterBase>();
		characterBase.environments = new[] { Character.Environment.Room };
		characterBase.nurseryMovements = movements;
		// CharacterBase works only in the Room environment and starts disabled here, so the
		// nursery idling comes from CharacterNurseryMovements.
		characterBase.enabled = false;
	}

	/// <summary>
	/// Returns the name of the last playing state with positive weight, or null when none plays.
	/// </summary>
	static string Idle() {
		var model = GameObject.Find("baby model(Clone)").GetComponent<Animation>();
		// An Animation enumerates its AnimationStates, hence the Cast.
		return model.Cast<AnimationState>().Where(s => s.enabled && s.weight > 0).Select(s => s.clip.name).LastOrDefault();
	}

	[Fact]
	public void NewAccountLoadsTheNurseryWhereTheBabyIdlesThroughQuietClips() {
		SaveWithAccount();
		// The Continue scene carries NewAccountAction, whose ActionSelected swaps back to NewGame,
		// that is, to the nursery.
		LoaderGoingTo(NurseryScene, () => {
			var content = FadedScene(Scenes.Continue);
			content.AddComponent<NewAccountAction>().swapScene = content.transform.parent.GetComponent<SwapScene>();
		});
		StepUntilShown(Scenes.Continue);

		GameObject.Find(Scenes.Continue + " content").SendMessage("ActionSelected");
		StepUntilShown(Scenes.NewGame);
		Step();
		string first = Idle();
		Assert.Contains(first, new[] { "yawn", "look" });
		// With two quiet clips, the idle clip is expected to change within 200 steps, and the new
		// clip is still one of the two.
		StepUntil(() => Idle() != first, 200);
		Assert.Contains(Idle(), new[] { "yawn", "look" });
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void WithASingleQuietClipTheNurseryBabyPlaysItAgain() {
		// No account is saved, so the start goes to NewGame and no Continue builder is needed.
		LoaderGoingTo(NurseryScene);
		StepUntilShown(Scenes.NewGame);
		// Replaced after the scene shows, so the clip chosen next can only be "kick".
		GameObject.Find("baby").GetComponent<CharacterNurseryMovements>().quietAnimations = new[] { "kick" };
		// Past two of the longest waits, so the clip has been drawn twice.
		Step(320);
		Assert.Equal("kick", Idle());
		Assert.Empty(Debug.errors);
	}

	/// <summary>A text of the loader's internationalization (its English branch, "Texts").</summary>
	protected static void Text(string key, string value) {
		// The entry is parented under the loader's "Texts", so Text must be called after
		// LoaderGoingTo has built the loader.
		var entry = new GameObject(key).AddComponent<InternationalizationValue>();
		entry.propertyName = key;
		entry.propertyValue = value;
		entry.transform.parent = GameObject.Find("Texts").transform;
	}

	static T Part<T>(Transform parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		// The later GetComponent calls for InputObject and Animation on these parts rely on
		// components that AddComponent brings along with T.
		return go.AddComponent<T>();
	}

	/// <summary>The first scene of a new game: a tutorial Sequence ("sequence") whose step "01"
	/// is a SequenceDialogue; its text types out on "text" (SkipFontAnimation, first tap) and the
	/// page turns on the next tap (WaitForNextMessage on "next"); step "02" goes on to Room.</summary>
	static SequenceDialogue TutorialScene() {
		var content = FadedScene(Scenes.NewGame);
		var root = content.transform.parent;
		root.gameObject.AddComponent<InputStack>();
		var sequence = Part<Sequence>(content.transform, "sequence");
		sequence.scene = root.GetComponent<SwapScene>();
		// Example: baseString "intro{0}" maps pages 0 and 1 to the keys intro0 and intro1, which
		// the tests supply through Text.
		sequence.firstWait = 0.5f;
		sequence.tutorialOff = true;
		var dialogue = Part<SequenceDialogue>(sequence.transform, "01");
		dialogue.tutorial = true;
		dialogue.baseString = "intro{0}";
		// Pose 1 is checked later as sprites[1] on the drlive image.
		dialogue.pose = 1;
		dialogue.drLive = Part<DrLiveChange>(content.transform, "drlive");
		dialogue.drLive.sprites = new[] { new Sprite(), new Sprite() };
		dialogue.textBox = Part<HideDrLive>(content.transform, "box");
		dialogue.textBox.GetComponent<Animation>().AddClip(new AnimationClip("showDrLive", 0.5f), "showDrLive");

		var text = Part<TMPro.TextMeshPro>(content.transform, "text").gameObject;
		text.GetComponent<MeshRenderer>().sharedMaterial = new Material("_Color") { name = "text" };
		var formatter = text.AddComponent<FontFormatterTextPro>();
		formatter.teleType = true;
		// At one second per character, the first page shows only 0 to 2 characters after 15 steps,
		// so the first tap must complete it.
		formatter.characterTime = 1;
		dialogue.syncronizer = text.AddComponent<SyncronizeText>();
		dialogue.syncronizer.formatter = formatter;
		dialogue.firstWait = formatter.anim = text.AddComponent<SkipFontAnimation>();
		text.AddComponent<TouchGesture>();
		// The skip input and the next-page input both start disabled.
		dialogue.firstWait.enabled = text.GetComponent<InputObject>().enabled = false;

		var next = Part<WaitForNextMessage>(content.transform, "next");
		next.gameObject.AddComponent<TouchGesture>();
		next.enabled = next.GetComponent<InputObject>().enabled = false;
		dialogue.wait = next;
		dialogue.secondWait = next;
		dialogue.behavioursToDisable = new MonoBehaviour[] { next };
		var change = Part<SequenceChangeScene>(sequence.transform, "02");
		// The final step swaps through the root's FadeScene to Continue.
		change.swapSceneAction = root.GetComponent<FadeScene>();
		change.sceneName = Scenes.Continue;
		return dialogue;
	}

	static TMPro.TextMeshPro Page() { return GameObject.Find("text").GetComponent<TMPro.TextMeshPro>(); }

	[Fact]
	public void TheTutorialDialogueTurnsPagesOnTapsThenItsEndSavesTheAccountAndChangesScene() {
		LoaderGoingTo(() => TutorialScene(), () => FadedScene(Scenes.Continue));
		Text("empty", "");
		Text("intro0", "Hello there");
		Text("intro1", "Now feed the baby");
		StepUntilShown(Scenes.NewGame);
		StepUntil(() => Page().text == "Hello there");
		Step(15);
		var image = GameObject.Find("drlive").GetComponent<UnityEngine.UI.Image>();
		Assert.Same(GameObject.Find("drlive").GetComponent<DrLiveChange>().sprites[1], image.sprite);
		Assert.True(GameObject.Find("box").GetComponent<HideDrLive>().completed);
		// The teletype is still on its first characters.
		Assert.InRange(Page().maxVisibleCharacters, 0, 2);

		var centre = new Vector2(640, 360);
		// The first tap shows the whole page at once: the visible count equals the character
		// count.
		Tap(centre);
		Assert.Equal("Hello there", Page().text);
		Assert.Equal(Page().textInfo.characterCount, Page().maxVisibleCharacters);
		Tap(centre);
		StepUntil(() => Page().text == "Now feed the baby", 10);
		// The next tap completes the second page, and the one after ends the dialogue. Ending it
		// saves withAccount on and withTutorial off.
		Tap(centre);
		Tap(centre);
		var game = Current.data["game"].data as GameData;
		StepUntil(() => !game.withTutorial, 30);
		Assert.True(game.withAccount);
		// Data.getData drops the hash line of save0 and leaves its JSON.
		var saved = new JSONObject(Data.getData(System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "save0"))));
		Assert.True(saved["game"]["withAccount"].b);
		Assert.False(saved["game"]["withTutorial"].b);
		StepUntilShown(Scenes.Continue);
		Assert.Empty(Debug.errors);
	}

	/// <summary>The tutorial dialogue with arrows; its last page's text has its own font.</summary>
	[Fact]
	public void TheDialogueGivesItsTextBackTheMaterialItHadOnceAPageFontIsDone() {
		LoaderGoingTo(() => {
			var dialogue = TutorialScene();
			dialogue.fontFormatter = dialogue.syncronizer.formatter;
			((FontFormatterTextPro)dialogue.fontFormatter).arrowNumbers = new[] { 0, 1 };
		}, () => FadedScene(Scenes.Continue));
		Text("empty", "");
		Text("intro0", "Hello there");
		Text("intro1", "Now feed the baby");
		// Only the second page has its own font, the material named "bold".
		GameObject.Find("intro1").GetComponent<InternationalizationValue>().font = new Material("_Color") { name = "bold" };
		StepUntilShown(Scenes.NewGame);
		var centre = new Vector2(640, 360);
		StepUntil(() => Page().text == "Hello there<sprite=0>");
		Tap(centre);
		Tap(centre);
		StepUntil(() => Page().text == "Now feed the baby<sprite=0>", 10);
		Assert.Equal("bold", Page().GetComponent<MeshRenderer>().sharedMaterial.name);
		Tap(centre);
		Tap(centre);
		// Accessing renderer.material makes an instance named "<name> (Instance)", so this proves
		// that the original "text" material is back.
		Assert.Equal("text (Instance)", Page().GetComponent<MeshRenderer>().sharedMaterial.name);
		Assert.Empty(Debug.errors);
	}

	/// <summary>The tutorial dialogue under shared defaults, keeping its own references, with its
	/// keys joined into one text cut into pages of 5 units by 1 line, each ended by an arrow.</summary>
	[Fact]
	public void AJoinedDialogueKeepsItsOwnReferencesAndFillsEachPageUpToItsArrow() {
		LoaderGoingTo(() => {
			var dialogue = TutorialScene();
			dialogue.transform.parent.gameObject.AddComponent<SequenceDialogueDefault>();
			var formatter = (FontFormatterTextPro)dialogue.syncronizer.formatter;
			dialogue.fontFormatter = dialogue.textForTest = formatter;
			formatter.arrowNumbers = new[] { 0, 1, 2 };
			// Worked example: the first page ends with the continue arrow, "aaa bbb<sprite=2>",
			// and the last page ends with "<sprite=0>".
			formatter.continueArrow = 2;
			dialogue.syncronizer.updateWithString = true;
			var page = formatter.GetComponent<TMPro.TextMeshPro>();
			page.fontSize = 10;
			page.wrapWidth = 5;
			page.pageHeight = 1.2f;
		}, () => FadedScene(Scenes.Continue));
		Text("intro0", "aaa bbb");
		Text("intro1", "ccc ddd");
		StepUntilShown(Scenes.NewGame);
		var centre = new Vector2(640, 360);
		StepUntil(() => Page().text.StartsWith("aaa"));
		Assert.Equal("aaa bbb<sprite=2>", Page().text);
		Tap(centre);
		Tap(centre);
		StepUntil(() => Page().text == "ccc ddd<sprite=0>", 10);
		Assert.Empty(Debug.errors);
	}

	/// <summary>A tappable object (InputObject and TouchGesture without area, which catch a tap
	/// anywhere) of the given priority.</summary>
	static GameObject Tappable(Transform parent, string name, float priority) {
		// TouchGesture brings an InputObject along, and its priority decides which tappable takes
		// a tap when several catch it.
		var go = Part<TouchGesture>(parent, name).gameObject;
		go.GetComponent<InputObject>().priority = priority;
		return go;
	}

	/// <summary>A TextBoxShower, hidden, closed by a tap anywhere.</summary>
	static TextBoxShower Box(Transform parent, string name) {
		var go = Tappable(parent, name, 0);
		var box = go.AddComponent<TextBoxShower>();
		box.gui = go.AddComponent<GUITexture>();
		box.text = Part<MeshRenderer>(go.transform, name + " text");
		box.input = go.GetComponent<InputObject>();
		// The GUI, the text and the input all start off. Shown reads the GUI's enabled flag.
		box.gui.enabled = box.text.enabled = box.input.enabled = false;
		return box;
	}

	static bool Shown(string box) { return GameObject.Find(box).GetComponent<GUITexture>().enabled; }

	/// <summary>A scene with an InputStack, the "exit" fallback box and a Sequence "helper" that
	/// runs ad hoc steps; "marker" is turned on by the step after a wait.</summary>
	static Transform BackScene() {
		var content = FadedScene(Scenes.NewGame);
		var root = content.transform.parent;
		root.gameObject.AddComponent<InputStack>();
		// The box shows when back finds nothing to undo.
		root.GetComponent<SwapScene>().boxFallback = Box(content.transform, "exit");
		Part<Sequence>(content.transform, "helper").scene = root.GetComponent<SwapScene>();
		Part<SequenceWait>(content.transform, "wait");
		var marker = Part<SequenceActivateDeactivate>(content.transform, "marker");
		// The marker step activates its own inactive object, so Marker() turns true only once this
		// step has run.
		marker.gameObj = marker.gameObject;
		marker.activate = true;
		marker.gameObject.SetActive(false);
		return content.transform;
	}

	/// <summary>The helper runs "wait" then "marker" with back: it is the top of the back stack.</summary>
	static SequenceWait RunHelperWithBack() {
		var helper = GameObject.Find("helper").GetComponent<Sequence>();
		var wait = GameObject.Find("wait").GetComponent<SequenceWait>();
		helper.withBack = true;
		// GameObject.Find cannot see the inactive marker, so it is reached with Transform.Find,
		// which does see inactive children.
		helper.executeActions(new SequenceAction[] { wait, GameObject.Find(Scenes.NewGame + " content").transform.Find("marker").GetComponent<SequenceAction>() });
		Step();
		return wait;
	}

	static bool Marker() { return GameObject.Find("marker") != null; }

	static void Back() {
		Input.PressKey(KeyCode.Escape);
		// Two steps let the input stack act on the Escape key.
		Step(2);
	}

	[Fact]
	public void TheBackKeyUndoesTheTopOfTheBackStackThenShowsTheFallbackBox() {
		LoaderGoingTo(() => BackScene());
		StepUntilShown(Scenes.NewGame);
		GameObject.Find("helper").GetComponent<Sequence>().tutorialOff = true;
		var wait = RunHelperWithBack();

		// Back while the wait runs undoes the helper. After the wait ends, the marker step still
		// does not run and no fallback box shows.
		Back();
		wait.terminated = true;
		Step(3);
		Assert.False(Marker());
		Assert.False(Shown("exit"));
		StepUntil(() => !(Current.data["game"].data as GameData).withTutorial, 90); // the helper's own steps still end

		// The back stack is now empty, so back falls to the "exit" box.
		Back();
		Assert.True(Shown("exit"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheBackButtonWorksInTheTutorialOnlyOnceASequencePermitsIt() {
		LoaderGoingTo(() => {
			// Priority 1 puts the back button above the priority-0 "exit" box, and as a tappable
			// without area it takes a tap anywhere.
			var button = Tappable(BackScene(), "back", 1);
			var input = button.AddComponent<ButtonInput>();
			input.clickable = true;
			input.unclickedOnClick = true;
			button.AddComponent<BackButton>();
			Part<SequencePermitBackButton>(button.transform, "permit").button = button.GetComponent<BackButton>();
		});
		StepUntilShown(Scenes.NewGame);
		var wait = RunHelperWithBack();
		var centre = new Vector2(640, 360);

		// In the tutorial, without permission, the tap does nothing: the helper goes on and the
		// marker turns on.
		Tap(centre);
		wait.terminated = true;
		Step(2);
		Assert.True(Marker());
		Assert.False(Shown("exit"));

		GameObject.Find("marker").SetActive(false);
		wait.terminated = false;
		RunHelperWithBack();
		var permit = GameObject.Find("permit").GetComponent<SequencePermitBackButton>();
		// The permit step is run directly on the current scene, and after it the same tap undoes
		// the helper.
		permit.StartCoroutine(permit.act(Current));
		Tap(centre);
		wait.terminated = true;
		Step(2);
		Assert.False(Marker());

		// A tap with nothing left to undo shows no box, and the button's input is found disabled.
		Tap(centre);
		Assert.False(Shown("exit"));
		Assert.False(GameObject.Find("back").GetComponent<InputObject>().enabled);
	}

	[Fact]
	public void EscapeClosesATextPageOpenedFromTheMenuAndGivesTheInputsBack() {
		LoaderGoingTo(() => {
			var content = BackScene();
			var page = Tappable(content, "terms", 0);
			var entry = Part<ShowTextAction>(content, "terms entry");
			entry.page = page;
			// The page's own input is handed over, and the page starts inactive until the entry
			// opens it.
			entry.pageInputs = new[] { page.GetComponent<InputObject>() };
			page.AddComponent<GoBackShowText>().caller = entry;
			page.SetActive(false);
		});
		StepUntilShown(Scenes.NewGame);
		var input = Current.inputStack;

		GameObject.Find("terms entry").SendMessage("ActionSelected");
		Step();
		Assert.True(GameObject.Find("terms") != null);
		// An open page puts the input stack in exclusive mode. Escape closes the page and leaves
		// that mode.
		Assert.True(input.exclusiveMode);

		Back();
		Assert.True(GameObject.Find("terms") == null);
		Assert.False(input.exclusiveMode);
		Assert.Empty(Debug.errors);
	}

	/// <summary>A menu of two SelectableText entries that exclude each other: "music" takes taps,
	/// "about" opens the "info" box.</summary>
	static void MenuScene() {
		var content = FadedScene(Scenes.NewGame);
		content.transform.parent.gameObject.AddComponent<InputStack>();
		var music = Tappable(content.transform, "music", 1);
		var about = new GameObject("about");
		about.transform.parent = content.transform;
		foreach (var go in new[] { music, about })
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material("_Color");
		var musicText = music.AddComponent<SelectableText>();
		music.AddComponent<SimpleButton>();
		// Music starts selected. Each entry lists the other in disableTexts, so selecting one
		// deselects the other.
		musicText.activated = true;
		var aboutText = about.AddComponent<SelectableText>();
		about.AddComponent<ShowBoxAction>().box = Box(content.transform, "info");
		musicText.disableTexts = new[] { aboutText };
		aboutText.disableTexts = new[] { musicText };
	}

	static bool Selected(string entry) { return GameObject.Find(entry).GetComponent<SelectableText>().activated; }

	[Fact]
	public void AMenuEntryShowsAModalBoxThatTakesTheNextTapAndCloses() {
		LoaderGoingTo(MenuScene);
		StepUntilShown(Scenes.NewGame);

		GameObject.Find("about").SendMessage("ActionSelected");
		Step();
		// Selecting "about" deselects music and shows the info box with its text.
		Assert.True(Selected("about") && !Selected("music"));
		Assert.True(Shown("info"));
		Assert.True(GameObject.Find("info text").GetComponent<MeshRenderer>().enabled);

		var centre = new Vector2(640, 360);
		// The box's input takes the tap and closes the box. Music stays deselected until a later
		// tap.
		Tap(centre);
		Assert.False(Shown("info"));
		Assert.False(Selected("music"));

		// With the box gone, the tap reaches music at priority 1. After 40 steps the colours read
		// white for the selected entry and gray for the other.
		Tap(centre);
		Step(40);
		Assert.True(Selected("music") && !Selected("about"));
		Assert.Equal(Color.white, GameObject.Find("music").GetComponent<MeshRenderer>().material.color);
		Assert.Equal(Color.gray, GameObject.Find("about").GetComponent<MeshRenderer>().material.color);
		Assert.Empty(Debug.errors);
	}
}
