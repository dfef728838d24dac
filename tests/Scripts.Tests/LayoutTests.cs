/*
 * Tests three kinds of screen fitting, all checked in screen pixels through
 * cam.WorldToScreenPoint. The first covers full-screen planes and screen-anchored layout
 * components sized from Screen and the room camera. The second covers a book's page camera, which
 * copies the book view with a stretch taken from the page's UVs. The third covers an outline whose
 * edge mesh sits a fixed pixel distance from each corner of a card. Each test builds its objects
 * in the Room callback, then compares positions, scales and matrices against values derived from
 * the screen size, and ends with no logged errors.
 */
using UnityEngine;
using Xunit;

/// <summary>The layout helpers place and size their objects from the screen and the camera.</summary>
public class LayoutTests : RoomTest {
	[Theory]
	[InlineData(1280, 720)]
	[InlineData(1024, 768)]
	public void TheLayoutHelpersFitTheirObjectsToTheScreen(int width, int height) {
		// The screen size is set before Room builds the scene because the expected values below
		// are derived from width and height.
		Screen.width = width;
		Screen.height = height;
		MeshRenderer plane = null, back = null;
		screenPosition corner = null;
		GUIText label = null;
		Transform wide = null, tall = null;
		Room(root => {
			plane = Add<MeshRenderer>(root, "Fade", new Vector3(0, 0, 5));
			plane.transform.localRotation = Quaternion.Euler(-90, 0, 0);
			plane.localBounds = new Bounds(Vector3.zero, new Vector3(10, 0, 10));
			cam.gameObject.AddComponent<FullscreenPlane>().plane = plane;
			back = Add<MeshRenderer>(root, "Background", new Vector3(0, 0, 20));
			back.transform.localRotation = plane.transform.localRotation;
			back.localBounds = plane.localBounds;
			cam.gameObject.AddComponent<FullscreenPlaneBackground>().plane = back;
			corner = Add<Transform>(root, "Corner").gameObject.AddComponent<screenPosition>();
			corner.referenceCamera = cam;
			corner.x = 0.1f;
			corner.y = 0.2f;
			corner.z = 10;
			label = Add<Transform>(root, "Label").gameObject.AddComponent<GUIText>();
			label.fontSize = 24;
			label.gameObject.AddComponent<scaleFont>();
			wide = Add<Transform>(root, "Wide");
			wide.gameObject.AddComponent<scaleDimension>().direction = scaleDimension.Direction.Width;
			tall = Add<Transform>(root, "Tall");
			tall.localScale = new Vector3(1, 0.1f, 1);
			tall.gameObject.AddComponent<ResizeGUITexture>();
		});

		// The fade plane must cover the screen and may overrun it by up to 3% on each side. Its
		// lower-left corner lands at or below pixel 0, and its upper-right corner at or beyond the
		// screen size.
		var low = cam.WorldToScreenPoint(plane.bounds.min);
		var high = cam.WorldToScreenPoint(plane.bounds.max);
		Assert.InRange(low.x, -0.03f * width, 0);
		Assert.InRange(low.y, -0.03f * height, 0);
		Assert.InRange(high.x, width, 1.03f * width);
		Assert.InRange(high.y, height, 1.03f * height);
		// The background fills the screen exactly.
		Assert.InRange(((Vector2)cam.WorldToScreenPoint(back.bounds.min) - Vector2.zero).magnitude, 0, 0.1f);
		Assert.InRange(((Vector2)cam.WorldToScreenPoint(back.bounds.max) - new Vector2(width, height)).magnitude, 0, 0.1f);
		var at = cam.WorldToScreenPoint(corner.transform.position);
		// Both offsets scale by the screen height, not the width. At 1280x720 the corner lands at
		// pixel (72, 144), and at 1024x768 at (76.8, 153.6), in each case at depth 10.
		Assert.Equal(0.1f * height, at.x, 2);
		Assert.Equal(0.2f * height, at.y, 2);
		Assert.Equal(10, at.z, 3);
		// The font scales from a 480-pixel-high reference: 24/480*720 = 36, and 24/480*768 = 38.4,
		// which rounds to 38.
		Assert.Equal(Mathf.RoundToInt(24f / 480 * height), label.fontSize);
		// The width scale is 1 on a 16:9 screen (9/16*1280/720) and 0.75 on a 4:3 screen
		// (9/16*1024/768).
		Assert.Equal(9f / 16 * width / height, wide.localScale.x, 3);
		// The starting y scale of 0.1 is multiplied by the aspect ratio, giving about 0.1778 at
		// 1280x720 and 0.1333 at 1024x768.
		Assert.Equal(0.1f * width / height, tall.localScale.y, 4);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheBookPageCameraTakesTheBooksViewStretchedToThePageEachTimeItShows() {
		Camera view = null;
		BookCameraSyncronizer page = null;
		Room(root => {
			var book = Add<BookText>(root, "Book");
			book.pageCamera = Add<Camera>(book.transform, "PageCamera");
			book.page = book.gameObject.AddComponent<MeshRenderer>();
			view = book.gameObject.AddComponent<Camera>();
			page = Add<Camera>(book.transform, "PageView").gameObject.AddComponent<BookCameraSyncronizer>();
			page.bookCamera = cam;
			page.pageReference = Add<SkinnedMeshRenderer>(root, "Page", new Vector3(0, 0, 5));
			// The page spans half the picture's width: its view is stretched twice in x.
			page.pageReference.sharedMesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, 1, 0) }, uv = new[] { Vector2.zero, new Vector2(0.5f, 1) } };
		});
		// The page's UVs run from 0 to 0.5 in u. The expected page matrix is therefore the book
		// view's world-to-camera matrix multiplied on the right by a scale of 2 in x.
		var stretched = view.worldToCameraMatrix * Matrix4x4.Scale(new Vector3(2, 1, 1));
		Assert.Equal(stretched, page.GetComponent<Camera>().worldToCameraMatrix);
		// The matrix must still match after the page object is hidden and shown again.
		page.gameObject.SetActive(false);
		page.gameObject.SetActive(true);
		Assert.Equal(stretched, page.GetComponent<Camera>().worldToCameraMatrix);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheOutlineMovesEachCornerOfASharedMeshByItsPixelsOnScreen() {
		Border border = null;
		MeshFilter card = null;
		Room(root => {
			border = Add<Border>(root, "Outline");
			border.borderCamera = cam;
			border.borderPrefab = EngineLoop.Asset(() => new GameObject("Edge").AddComponent<MeshFilter>().gameObject);
			card = Add<MeshFilter>(root, "Card", new Vector3(0, 0, 5));
			// Two triangles sharing corners 0 and 2.
			card.mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
			border.meshes = new Renderer[] { card.gameObject.AddComponent<MeshRenderer>() };
		});
		// The edge is the first MeshFilter under the border, inactive children included. Its
		// vertices are matched to the card's vertices by index.
		var edge = border.GetComponentsInChildren<MeshFilter>(true)[0];
		Vector3[] from = card.mesh.vertices, to = edge.mesh.vertices;
		// For every corner, including corners 0 and 2 that both triangles share, the screen
		// distance between the card vertex and the edge vertex must equal border.pixels to two
		// decimals.
		for (int i = 0; i < from.Length; ++i)
			Assert.Equal(border.pixels, Vector2.Distance(cam.WorldToScreenPoint(card.transform.TransformPoint(from[i])), cam.WorldToScreenPoint(edge.transform.TransformPoint(to[i]))), 2);
		Assert.Empty(Debug.errors);
	}
}
