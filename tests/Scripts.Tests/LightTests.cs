/*
 * Tests the room generator's lighting by reading the wall material's _MixFactor and main texture,
 * the lamp and sun objects, and the info flags. The first test checks this at night, while a hand
 * drag on the lamp switch turns the light on and off. The second test checks it at three hours of
 * the day.
 */
using UnityEngine;
using Xunit;

/// <summary>The lamp is turned on and off; the room mixes its day and night looks by the clock.</summary>
public class LightTests : RoomTest {
	GenerateChildren room;
	Material walls;
	GameObject lamp, sun;
	ButtonInput hand;
	/// <summary>
	/// One-pixel textures registered under the day and light paths for the walls; the tests
	/// identify them by reference with Assert.Same.
	/// </summary>
	readonly Texture2D day = new Texture2D(1, 1), lit = new Texture2D(1, 1);

	/// <summary>The room generator (at a fixed hour) with its baby, walls, lamp light and daylight.</summary>
	void BuildRoom(Transform root, float hour) {
		Resources.Register("stanzetta/boy/day/walls", day);
		Resources.Register("stanzetta/boy/light/walls", lit);
		var areas = Add<DropAreaCollection>(root, "Drop");
		room = Nursery(areas, hour);
		var wall = Add<MeshRenderer>(root, "Walls");
		wall.sharedMaterial = new Material("_MixFactor");
		room.renderers = new Renderer[] { wall };
		room.textures = new[] { "walls" };
		// The material instance is kept so the tests read the values the generator writes to the
		// wall.
		walls = wall.material;
		lamp = Add<Light>(root, "Lamp").gameObject;
		room.ligthLights = new[] { lamp.GetComponent<Light>() };
		sun = Add<Light>(root, "Sun").gameObject;
		room.dayNightLights = new[] { sun.GetComponent<Light>() };

		var switcher = Box(areas.transform, "LampSwitch", new Vector3(0, 0, 10));
		switcher.AddComponent<DropAreaCollider>();
		// TurnLight on the switch box acts on the room generator, whose lights and wall texture
		// names are set just above.
		switcher.AddComponent<TurnLight>().child = room;
		bar = Bar(root, areas);
		hand = Icon(bar.transform, "3 Hand", InputHighlighterButton.DraggingType.Use, bar);
	}

	/// <summary>
	/// Drags the hand icon to the screen centre, where the lamp switch box was placed, so each call
	/// toggles the lamp once.
	/// </summary>
	void Turn() { Drag(hand.GetComponent<MyButton>().position, new Vector2(640, 360)); }

	[Fact]
	public void AtNightTheHandOnTheLampTurnsTheLightOnAndOff() {
		Room(root => BuildRoom(root, 22));
		Assert.Equal(1f, walls.GetFloat("_MixFactor"));
		Assert.Same(day, walls.mainTexture);
		Assert.False(lamp.activeSelf);
		Assert.True(sun.activeSelf);
		Assert.True(info.turnableLight);
		Assert.False(info.lighted);

		Turn();
		Assert.Equal(0f, walls.GetFloat("_MixFactor"));
		Assert.Same(lit, walls.mainTexture);
		Assert.True(lamp.activeSelf);
		Assert.False(sun.activeSelf);
		Assert.True(info.lighted);

		Turn();
		Assert.Equal(1f, walls.GetFloat("_MixFactor"));
		Assert.False(lamp.activeSelf);
		Assert.False(info.lighted);
		Assert.Empty(Debug.errors);
	}

	/// <summary>
	/// Each row gives the hour, the expected mix to three decimals, and whether the lamp can be
	/// turned. In all three rows the room counts as lighted exactly when the lamp is not turnable.
	/// </summary>
	[Theory]
	[InlineData(12, 0.126f, false)]
	[InlineData(7.5f, 0.985f, false)]
	[InlineData(3, 1f, true)]
	public void TheRoomMixesDayAndNightByTheHour(float hour, float mix, bool turnable) {
		Room(root => BuildRoom(root, hour));
		Assert.Equal(mix, walls.GetFloat("_MixFactor"), 3);
		Assert.Equal(turnable, info.turnableLight);
		Assert.Equal(!turnable, info.lighted);
		Assert.Empty(Debug.errors);
	}
}
