using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pacifier, the bath ducks and the music box, used on the baby.</summary>
public class ToyTests : RoomTest {
	CharacterBase baby;
	SlotPositioning[] bath;
	ObjectiveManager objectives;

	/// <summary>
	/// The toys viewer (pacifier, ducks, music box) dropping on the games area before the baby, who
	/// has a mouth slot; the bath has two duck slots and the crib a slot for the music box.
	/// </summary>
	void BuildToys(Transform root, int shown, InputHighlighterButton.DraggingType type) {
		// Three items in order: 0 the pacifier, 1 the ducks, 2 the music box.
		BuildViewer(root, SwipeAction.Cathegory.None, SwipeAction.Cathegory.None, SwipeAction.Cathegory.None);
		// Shown picks which of the three is central and so picked.
		viewer.centralObject = shown;
		viewer.GetComponent<InputHighlighterButton>().type = type;
		objectives = Objectives(root, "cryPacifier", "duck", "cryHouse");
		var areas = bar.dropArea.transform;

		baby = Add<CharacterBase>(root, "Baby", new Vector3(0, 0, 10));
		var mouth = Add<SlotPositioning>(baby.transform, "Mouth");
		// Reference 3 here and on the pacifier must match, so that the pacifier goes to this mouth
		// slot.
		mouth.gameObject.AddComponent<Reference>().reference = 3;
		var pacifier = items[0].gameObject.AddComponent<Ciuccio>();
		pacifier.baby = baby.transform;
		pacifier.reference = 3;
		pacifier.viewer = viewer;
		Prefab("toys/0", go => go.AddComponent<OggettoCiuccio>());

		// Two bath slots, at x = -3 and -4, one per duck.
		bath = new[] { -3, -4 }.Select(x => Add<SlotPositioning>(root, "Bath", new Vector3(x, 0, 10))).ToArray();
		foreach (var slot in bath)
			slot.viewer = viewer;
		var ducks = items[1].gameObject.AddComponent<Paperelle>();
		ducks.slots = bath;
		// Index 1 follows the order of the names passed to Objectives, so this is "duck".
		ducks.objective = objectives.GetComponentsInChildren<Objective>(true)[1];
		Prefab("toys/1", go => { Touchable(go); go.AddComponent<Paperella>(); });

		Prefab("toys/2", go => { Touchable(go); go.AddComponent<CarillonAnimator>().target = go.transform; });
		var crib = Box(areas, "Crib", new Vector3(3, 0, 10)).AddComponent<SlotPositioning>();
		crib.viewer = viewer;
		var music = new GameObject("Music").AddComponent<AudioSource>();
		music.clip = new AudioClip(60);
		cam.gameObject.AddComponent<BackgroundAudio>().tracks = new[] { music };

		var games = Box(areas, "Games", new Vector3(0, 0, 10)).AddComponent<SlotPositioningGames>();
		games.viewer = viewer;
		// The games area takes only SlotAccessories drags, so the music box, dragged as SlotRoom,
		// goes to the crib instead.
		games.GetComponent<DropAreaCollider>().types = new[] { InputHighlighterButton.DraggingType.SlotAccessories };
	}

	/// <summary>A placed toy that takes taps on its box, with its sound.</summary>
	static void Touchable(GameObject go) {
		go.AddComponent<BoxCollider>();
		go.AddComponent<DropAreaCollider>();
		go.AddComponent<TouchGesture>().autoScanArea = true;
		go.AddComponent<AudioSource>().clip = new AudioClip(1);
	}

	void Cry() {
		var state = baby.state;
		state.crying = true;
		baby.state = state;
	}

	Objective Objective(string name) { return objectives.objectives[name]; }

	[Fact]
	public void ThePacifierStopsTheCryingAndIsTakenAwayAfterAWhile() {
		Room(root => BuildToys(root, 0, InputHighlighterButton.DraggingType.SlotAccessories));
		Cry();

		Pick();
		Drag(IconPosition, OnScreen(baby));
		Assert.True(baby.state.pacifier);
		Assert.False(baby.state.crying);
		Assert.True(Objective("cryPacifier").done);
		Assert.NotNull(baby.GetComponentInChildren<OggettoCiuccio>());

		// 181 steps of one second, just past three minutes.
		EngineLoop.RunFor(181, 1f);
		Assert.False(baby.state.pacifier);
		Assert.True(baby.GetComponentInChildren<OggettoCiuccio>() == null);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ADuckGoesToAFreeBathSlotAndSqueaksWhenTapped() {
		Room(root => BuildToys(root, 1, InputHighlighterButton.DraggingType.SlotAccessories));

		Pick();
		Drag(IconPosition, OnScreen(baby));
		// Single fails unless exactly one bath slot holds a duck after one drop.
		var slot = bath.Single(s => s.withObject);
		var duck = slot.GetComponentInChildren<Paperella>();
		Assert.False(Objective("duck").done);

		Tap(OnScreen(slot));
		Assert.True(Objective("duck").done);
		Assert.True(duck.GetComponent<AudioSource>().isPlaying);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheMusicBoxSpinsPlaysAndSoothesTheCrying() {
		Room(root => BuildToys(root, 2, InputHighlighterButton.DraggingType.SlotRoom));
		var crib = bar.dropArea.transform.Find("Crib");
		Pick();
		Drag(IconPosition, OnScreen(crib));
		var box = crib.GetComponentInChildren<CarillonAnimator>();
		Cry();

		Tap(OnScreen(crib));
		EngineLoop.RunFor(5, Frame);
		Assert.True(Objective("cryHouse").done);
		Assert.NotEqual(Quaternion.identity, box.transform.localRotation);
		EngineLoop.RunFor(30, 0.5f);
		Assert.False(baby.state.crying);
		Assert.True(baby.state.musicBox);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheDucksCannotBeDraggedOutOnceEveryBathSlotIsTaken() {
		AudioSource error = null;
		Room(root => {
			BuildToys(root, 1, InputHighlighterButton.DraggingType.SlotAccessories);
			// Three ducks owned against two bath slots, so the limit comes from the slots, not the
			// stock.
			items[1].ownedObjects = items[1].maximumObjects = 3;
			error = viewer.GetComponent<ButtonInput>().errorSound = new GameObject("Error").AddComponent<AudioSource>();
		});

		for (int i = 0; i < 2; i++) {
			Pick();
			Assert.True(items[1].draggable);
			Drag(IconPosition, OnScreen(baby));
		}
		Assert.All(bath, s => Assert.NotNull(s.GetComponentInChildren<Paperella>()));
		Assert.False(error.isPlaying);

		Pick();
		Assert.False(items[1].draggable);
		Drag(IconPosition, OnScreen(baby));
		Assert.True(error.isPlaying);
		// The refused third drag leaves the count at the two placed ducks.
		Assert.Equal(2, items[1].selectedObjects);
		Assert.Empty(Debug.errors);
	}
}
