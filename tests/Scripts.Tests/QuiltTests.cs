/*
 * Tests quilt changing. Viewer items carry quilt numbers from 2 upwards, and when dropped on the
 * crib they set the QuiltManager's pattern and save it. Saved numbers 0 and 1 are mapped by the
 * baby's sex.
 */
using UnityEngine;
using Xunit;

/// <summary>A quilt pattern dropped on the crib is applied and saved; 0 and 1 follow the baby's sex.</summary>
public class QuiltTests : RoomTest {
	QuiltManager quilt;

	/// <summary>
	/// Sets the sex and saved quilt in scene data before QuiltManager is added, since the theory
	/// checks the quilt it shows from them. Then it builds the viewer with SlotAccessories
	/// dragging.
	/// </summary>
	void BuildQuilts(Transform root, bool male, int saved) {
		(scene.data["baby"].data as BabyData).male = male;
		(scene.data["room"].data as RoomData).quiltNumber = saved;
		quilt = Add<MeshRenderer>(root, "Quilt").gameObject.AddComponent<QuiltManager>();
		BuildViewer(root, SwipeAction.Cathegory.None, SwipeAction.Cathegory.None);
		viewer.GetComponent<InputHighlighterButton>().type = InputHighlighterButton.DraggingType.SlotAccessories;
		for (int i = 0; i < items.Length; i++) {
			items[i].quiltMode = true;
			// Item i carries quilt i + 2, which leaves 0 and 1 to the sex-dependent pair. The
			// first item therefore gives quilt 2, whose texture the test registers.
			items[i].quiltNumber = i + 2;
			items[i].gameObject.AddComponent<QuiltChanger>().quiltManager = quilt;
		}
		var crib = Box(bar.dropArea.transform, "Crib", new Vector3(0, 0, 10)).AddComponent<SlotPositioningGames>();
		crib.viewer = viewer;
	}

	[Fact]
	public void AQuiltDroppedOnTheCribIsAppliedAndSaved() {
		var pattern = new Texture2D(4, 4);
		Resources.Register("quilts/2", pattern);
		Room(root => BuildQuilts(root, true, 0));

		Pick();
		Drag(IconPosition, new Vector2(640, 360));
		Assert.Equal(2, quilt.quilt);
		Assert.Same(pattern, quilt.GetComponent<Renderer>().material.mainTexture);
		// The room data stores the quilt number as a string.
		Assert.Contains("\"quiltNumber\":\"2\"", Saved("room"));
		Assert.True(items[0].selected);
		Assert.False(items[0].showed);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(true, 1, 0)]
	[InlineData(false, 0, 1)]
	[InlineData(false, 3, 3)]
	public void TheFirstTwoQuiltsFollowTheBabysSex(bool male, int saved, int shown) {
		Room(root => BuildQuilts(root, male, saved));
		Assert.Equal(shown, quilt.quilt);
	}
}
