/*
 * Builds a room through RoomTest's helpers with one shelf drop area taking SlotAccessories and a
 * bar holding one such icon, then drags and taps by screen position. The drag test reads the
 * shelf's _HighlightFactor during the drag and the ShowObjectDragged target after the drop; the
 * bar tests read bar.expansion, 1 when out and 0 when retracted.
 */
using UnityEngine;
using Xunit;

/// <summary>Icon bars expand and retract; a dragged icon lights the areas that take it and a drop runs their actions.</summary>
public class BarTests : RoomTest {
	ButtonInput icon;
	Material shelfLook;
	GameObject shown;

	/// <summary>
	/// Fills icon, shelfLook, shown and the inherited bar; every test calls it inside its Room
	/// builder.
	/// </summary>
	void BuildBar(Transform root) {
		var areas = Add<DropAreaCollection>(root, "Areas");
		var shelf = Box(areas.transform, "Shelf", new Vector3(0, 0, 10));
		shelf.AddComponent<DropAreaCollider>();
		shelf.AddComponent<AreaSelector>().highlightTypes = new[] { InputHighlighterButton.DraggingType.SlotAccessories };
		shelfLook = Highlightable(shelf);
		shown = new GameObject("Shown");
		// Starts inactive, so its activation is what shows the drop ran the shelf's action.
		shown.SetActive(false);
		var show = shelf.AddComponent<ShowObjectDragged>();
		show.target = shown;
		show.wait = shelf.AddComponent<SequenceWait>();
		bar = Bar(root, areas);
		icon = Icon(bar.transform, "1 Toys", InputHighlighterButton.DraggingType.SlotAccessories, bar);
	}

	[Fact]
	public void DraggingAnIconLightsTheAreaThatTakesItAndTheDropRunsItsAction() {
		Room(BuildBar);
		var from = icon.GetComponent<MyButton>().position;
		var to = new Vector2(640, 360);

		DragAndCheck(from, to, () => {
			Assert.Equal(0.5f, shelfLook.GetFloat("_HighlightFactor"));
			Assert.False(shown.activeSelf);
		});

		Assert.True(shown.activeSelf);
		Assert.True(shelfLook.GetFloat("_HighlightFactor") == 0);
		Assert.Equal(from, icon.GetComponent<MyButton>().position);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(typeof(BarInput))]
	[InlineData(typeof(BarDragInput))]
	public void DraggingTheBarUpRetractsItAndDraggingItDownExpandsIt(System.Type input) {
		Room(root => {
			BuildBar(root);
			bar.gameObject.AddComponent<DragGesture>().area = bar.GetComponent<DropAreaRect>();
			bar.gameObject.AddComponent(input);
			Add<SequenceStartAutoRetractBars>(root.Find("Sequence"), "01 Bars").bars = new[] { bar };
		});
		var start = new Vector2(1160, 350);
		var look = icon.GetComponent<GUITexture>();
		EngineLoop.RunFor(2.5f, Frame);

		// +320 in screen y is upward; it retracts the bar and hides the icon's GUITexture, and
		// -320 below expands it again.
		Drag(start, start + new Vector2(0, 320));
		Step(60);
		Assert.Equal(0f, bar.expansion);
		Assert.False(look.enabled);

		Drag(start, start - new Vector2(0, 320));
		Step(60);
		Assert.Equal(1f, bar.expansion);
		Assert.True(look.enabled);
		EngineLoop.RunFor(31, 0.5f); // and it retracts by itself again
		Assert.Equal(0f, bar.expansion);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ABarDraggedOnlyUpAndDownIgnoresASidewaysDrag() {
		Room(root => {
			BuildBar(root);
			bar.gameObject.AddComponent<DirectionalDragGesture>().area = bar.GetComponent<DropAreaRect>();
			bar.gameObject.AddComponent<BarDragInput>();
		});
		var start = new Vector2(1160, 350);
		EngineLoop.RunFor(2.5f, Frame);

		// The -420 sideways part is larger than the 320 upward part, and the directional gesture
		// leaves the bar out; a straight drag of the same height then retracts it.
		Drag(start, start + new Vector2(-420, 320));
		Step(60);
		Assert.Equal(1f, bar.expansion);

		Drag(start, start + new Vector2(0, 320));
		Step(60);
		Assert.Equal(0f, bar.expansion);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheBarRetractsByItselfThirtySecondsAfterAnIconIsTapped() {
		Room(root => {
			BuildBar(root);
			var step = Add<SequenceStartAutoRetractBars>(root.Find("Sequence"), "01 Bars");
			step.bars = new[] { bar };
		});
		EngineLoop.RunFor(2.5f, Frame);
		Tap(icon.GetComponent<MyButton>().position);

		// 29 seconds after the tap the bar is still out; 3 more, 32 in all, pass the thirty-second
		// mark and it retracts.
		EngineLoop.RunFor(29, 0.5f);
		Assert.Equal(1f, bar.expansion);
		EngineLoop.RunFor(3, 0.5f);
		Assert.Equal(0f, bar.expansion);
		Assert.Empty(Debug.errors);
	}
}
