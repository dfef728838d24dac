/*
 * Builds a small room GUI with a drop-area shelf and two bar icons, then changes GUIInfo and
 * checks which inputs and areas end up live. BuildGui fills the shared fields, and each test reads
 * them after Room has run it. Both tests call change on the info and then step frames so the GUI
 * settles before the asserts. The first test leaves the room and comes back. The theory sets one
 * gating rule on the second icon in each case.
 */
using UnityEngine;
using Xunit;

/// <summary>A GUIInfo change switches on exactly the icons, inputs and drop areas whose GUIState matches.</summary>
public class GuiTests : RoomTest {
	ButtonInput icon;
	GUIState iconState;
	ShowObjectDragged action;
	ButtonInput toys;

	/// <summary>
	/// The shelf sits 10 units ahead, so a drag to the screen centre lands on its collider. Its
	/// GUISync ties the shelf's area actions and colliders to the SlotAccessories drag type, which
	/// the first icon carries, and its GUIState limits it to the room.
	/// </summary>
	void BuildGui(Transform root) {
		var areas = Add<DropAreaCollection>(root, "Areas");
		var shelf = Box(areas.transform, "Shelf", new Vector3(0, 0, 10));
		shelf.AddComponent<DropAreaCollider>();
		action = shelf.AddComponent<ShowObjectDragged>();
		action.target = new GameObject("Shown");
		action.target.SetActive(false);
		action.wait = shelf.AddComponent<SequenceWait>();
		var areaSync = shelf.AddComponent<GUISync>();
		areaSync.addAreaActions = areaSync.activeAreaObjects = areaSync.addCollidersWithAreas = true;
		areaSync.areaTypes = new[] { InputHighlighterButton.DraggingType.SlotAccessories };
		shelf.AddComponent<GUIState>().places = new[] { GUIState.Place.Room };

		bar = Bar(root, areas);
		toys = Icon(bar.transform, "1 Toys", InputHighlighterButton.DraggingType.SlotAccessories, bar);
		icon = Icon(bar.transform, "2 Gated", InputHighlighterButton.DraggingType.Observe, bar);
		var sync = icon.gameObject.AddComponent<GUISync>();
		sync.clickable = sync.draggable = true;
		iconState = icon.gameObject.AddComponent<GUIState>();
	}

	/// <summary>
	/// Steps ten frames after the change so fades and toggles finish; the first test expects the
	/// icon's alpha to be exactly zero right after.
	/// </summary>
	void GoTo(GUIState.Place place) {
		info.place = place;
		info.change();
		Step(10);
	}

	[Fact]
	public void LeavingTheRoomSwitchesOffTheRoomsIconsAndDropAreas() {
		Room(root => {
			BuildGui(root);
			iconState.places = new[] { GUIState.Place.Room };
		});
		Assert.True(icon.clickable && icon.draggable);
		Assert.True(icon.GetComponent<InputObject>().enabled);

		GoTo(GUIState.Place.HighChair);
		Assert.False(icon.clickable || icon.draggable);
		Assert.False(icon.GetComponent<InputObject>().enabled);
		Assert.Equal(0f, icon.GetComponent<GUITexture>().color.a);
		Assert.False(action.activedArea);
		// Dragging the accessories icon to the centre aims at the shelf; with its area off, the
		// shown target must stay hidden.
		Drag(toys.GetComponent<MyButton>().position, new Vector2(640, 360));
		Assert.False(action.target.activeSelf);

		GoTo(GUIState.Place.Room);
		Assert.True(icon.clickable && action.activedArea);
		Assert.True(icon.GetComponent<GUITexture>().color.a > 0);
		Drag(toys.GetComponent<MyButton>().position, new Vector2(640, 360));
		Assert.True(action.target.activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData("premium", false)]
	[InlineData("objective", true)]
	[InlineData("objective done", false)]
	[InlineData("refused objective", false)]
	[InlineData("light", true)]
	[InlineData("dark", false)]
	[InlineData("dresses locked", false)]
	public void AnIconIsOnOnlyWhileItsStateMatches(string rule, bool on) {
		Objective objective = null;
		Room(root => {
			BuildGui(root);
			iconState.info = info;
			objective = Objectives(root, "play").GetComponentInChildren<Objective>(true);
			switch (rule) {
			case "premium": iconState.requirePremium = true; break;
			case "objective": case "objective done": iconState.requiredObjectives = new[] { objective }; break;
			case "refused objective": iconState.refusedObjectives = new[] { objective }; break;
			case "light": info.lighted = true; break;
			case "dark": info.lighted = false; break;
			case "dresses locked":
				iconState.dressesLockedRequired = iconState.dressesLocked = true;
				iconState.childForManageDresses = Add<CharacterManageDresses>(root, "Baby").transform;
				break;
			}
		});
		// Done is set only after the build, so the state sees it on the next change. The data
		// expects a required objective that is done to switch the icon off, while one that is not
		// done keeps it on.
		if (rule == "objective done")
			objective.done = true;
		info.change();
		Step(10);
		Assert.Equal(on, icon.clickable);
		Assert.Equal(on, icon.GetComponent<InputObject>().enabled);
		Assert.Empty(Debug.errors);
	}
}
