using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>An item dragged out of the viewer is placed in a room slot; a Use drop on it takes it away.</summary>
public class SlotTests : RoomTest {
	SlotPositioning shelf;
	ButtonInput hand;
	Objective placeToy;

	/// <summary>A shelf slot (and a floor slot) of the room, owned by the room's collection.</summary>
	void BuildSlots(Transform root) {
		BuildViewer(root, SwipeAction.Cathegory.Shelf, SwipeAction.Cathegory.Shelf);
		// The items carry Scaffale only, so the shelf slot (Scaffale) takes them and the floor
		// slot (Pavimento) does not; the second test depends on that mismatch.
		viewer.gameObject.AddComponent<SlotObject>().properties = new[] { SlotObject.Property.Scaffale };
		Prefab("toys/0");
		Prefab("toys/1");
		var areas = bar.dropArea.transform;
		// Added before the slots are built, because Slot reads this collection into each slot's
		// owners.
		areas.gameObject.AddComponent<ObjectOwnerCollection>();
		shelf = Slot(areas, "Shelf", new Vector3(-2, 0, 10), SlotObject.Property.Scaffale);
		Slot(areas, "Floor", new Vector3(2, 0, 10), SlotObject.Property.Pavimento);
		// Placed at the shelf's own position, so a Use drop aimed at the shelf lands on this
		// remover.
		var remove = Box(shelf.transform, "Remove", new Vector3(0, 0, 0));
		remove.AddComponent<DropAreaCollider>().types = new[] { InputHighlighterButton.DraggingType.Use };
		remove.AddComponent<RemoveFromSlot>();
		var sound = new GameObject("RemoveSound");
		sound.tag = "removeSound";
		sound.AddComponent<AudioSource>();
		hand = Icon(bar.transform, "3 Hand", InputHighlighterButton.DraggingType.Use, bar);
		placeToy = Objectives(root, "placeToy").GetComponentInChildren<Objective>(true);
		items[0].objective = placeToy;
	}

	SlotPositioning Slot(Transform areas, string name, Vector3 position, SlotObject.Property property) {
		var slot = Box(areas, name, position).AddComponent<SlotPositioning>();
		var drop = slot.GetComponent<DropAreaCollider>();
		drop.types = new[] { InputHighlighterButton.DraggingType.SlotRoom };
		drop.slotProperties = new[] { property };
		slot.GetComponent<AreaSelector>().highlightTypes = new[] { InputHighlighterButton.DraggingType.SlotRoom };
		slot.gameObject.AddComponent<ObjectOwner>();
		slot.viewer = viewer;
		slot.owners = new[] { areas.GetComponent<ObjectOwnerCollection>() };
		return slot;
	}

	Transform Placed(Component slot) {
		// The first child named like a placed toy prefab, such as "toys-0(Clone)"; null while the
		// slot is empty.
		return slot.transform.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("toys-"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnItemDroppedOnASlotIsPlacedInsertedAndSavedAndAUseDropRemovesIt(bool removeSound) {
		Room(BuildSlots);
		// Removal has to work, with no errors logged, whether or not the tagged remove sound
		// exists.
		if (!removeSound)
			Object.DestroyImmediate(GameObject.FindWithTag("removeSound"));
		var target = OnScreen(shelf);
		int points = Status.parentPoints;

		Pick();
		DragAndCheck(IconPosition, target, () => Assert.Equal("toys-0(Clone)", Placed(shelf).name));
		Assert.NotNull(Placed(shelf).GetComponent<ConnectedObject>());
		Assert.True(items[0].inserted && items[0].selected);
		Assert.True(placeToy.done);
		Assert.True(Status.parentPoints >= points + items[0].parentPoints);
		Assert.Contains("\"Shelf\":\"toy0\"", Saved("room"));

		DragAndCheck(hand.GetComponent<MyButton>().position, target, null);
		Step();
		// Compared with == because Unity's overloaded equality reports a destroyed object as null,
		// which Assert.Null would not see.
		Assert.True(Placed(shelf) == null);
		Assert.False(items[0].selected);
		Assert.DoesNotContain("Shelf", Saved("room"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ASlotWithoutTheItemsPropertyDoesNotTakeIt() {
		Room(BuildSlots);
		var floor = bar.dropArea.transform.Find("Floor");

		Pick();
		Drag(IconPosition, OnScreen(floor));
		Assert.Null(Placed(floor));
		Assert.False(items[0].inserted || items[0].selected);
		Assert.Empty(Debug.errors);
	}
}
