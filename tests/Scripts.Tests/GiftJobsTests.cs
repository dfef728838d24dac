/*
 * Tests the gift queue of the nursery, using the base's Room and Nursery builders. Gaining parent
 * points past a threshold queues a gift, which is saved in the "objects" data under "gifts" and
 * shown by a marker. Expanding the gift viewer sends the expand to GiftAction, which unwraps the
 * gift. The gift then becomes owned and leaves the queue, and its prefab appears under the place.
 * The second test checks that a gift can be drawn from the nursery's other objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The gift queue and opening a gift.</summary>
public class GiftJobsTests : ShopAreaTest {
	/// <summary>
	/// A toy with a box collider and viewer info. It is marked as randomly generated and linked to
	/// the prefab "toys/&lt;index&gt;".
	/// </summary>
	static ObjectViewerInfo Toy(Transform root, string index) {
		var info = Make<BoxCollider>(index, root).gameObject.AddComponent<ObjectViewerInfo>();
		info.index = index;
		info.isGeneratedRandom = true;
		info.gameObject.AddComponent<ConnectedPrefab>().prefabName = "toys/" + index;
		return info;
	}

	[Fact]
	public void PointsEarnAGiftThatIsQueuedSavedAndOwnedOnceOpened() {
		GenerateChildren nursery = null;
		ObjectViewer giftViewer = null;
		ObjectViewerInfo rattle = null;
		Transform place = null;
		// Registered before Room, so opening the rattle can instantiate it. The instance is later
		// found under the place as "RattleGift(Clone)".
		Resources.Register("gifts/rattle_Reg", EngineLoop.Asset(() => new GameObject("RattleGift")));
		Room(root => {
			rattle = Toy(root, "rattle");
			nursery = Nursery(root, 12 * 3600, rattle);
			// There is one threshold, at 100 points, adding one gift. Adding 150 points crosses it
			// once, so exactly one gift is queued.
			nursery.giftPoints = new[] { 100 };
			nursery.giftAdded = new[] { 1 };
			nursery.giftMarkers = new[] { new GameObject("Marker") };
			nursery.giftMarkers[0].transform.parent = root;

			// The gift button opens a viewer of the wrapped box; GiftAction unwraps it.
			var camera = Make<Camera>("GiftCamera", root);
			giftViewer = Make<ObjectViewer>("GiftViewer", root.Find("Input"));
			giftViewer.objectsToExpand = giftViewer.gameObject.AddComponent<ReorderableListBoxCollider>();
			giftViewer.objectsToExpand.list.Add(Make<BoxCollider>("Box", root));
			giftViewer.GetComponent<ObjectViewerInput>().viewer = giftViewer;
			giftViewer.gameObject.AddComponent<TouchGesture>();
			giftViewer.expansionCamera = giftViewer.referenceCamera = camera;
			giftViewer.reference = Make<SphereCollider>("GiftSign", root);
			var gift = nursery.giftAction;
			// The viewer's messages also reach the GiftAction object. That is how expanding the
			// viewer leads to unwrapping.
			giftViewer.extraReceivers = new[] { gift.gameObject };
			gift.input = giftViewer.GetComponent<ObjectViewerInput>();
			gift.place = place = Make<Transform>("Place", root);
			gift.gift = gift.gameObject.AddComponent<Animation>();
			gift.gift.clip = new AnimationClip("unwrap", 1);
			gift.gift.AddClip(gift.gift.clip, "unwrap");
		});
		Step(5);
		Assert.Empty(Saved("objects")["gifts"].list);

		var status = Data<BabyStatusData>("babyStatus");
		status.parentPoints += 150;
		// change() is called after the points are raised, so the new total is passed on. The gift
		// is queued and saved within the next five frames.
		status.change();
		Step(5);
		Assert.Equal(new[] { rattle }, nursery.giftList);
		Assert.Equal("rattle", Saved("objects")["gifts"][0].str);
		Assert.True(nursery.giftMarkers[0].activeSelf);

		giftViewer.expand();
		// Sixty frames (2 s) outlast the 1 s unwrap clip.
		Step(60);
		Assert.True(rattle.owned);
		Assert.Empty(nursery.giftList);
		Assert.Equal("RattleGift(Clone)", place.GetChild(0).name);
		Assert.Empty(Saved("objects")["gifts"].list);
		Assert.Equal(1, (int)Saved("objects")["owned"]["rattle"].n);
		// A tap retracts the viewer, which takes the opened gift away.
		Tap(Vector2.zero);
		Step(60);
		Assert.Equal(0, place.childCount);
		NoErrors();
	}

	[Fact]
	public void AGiftMayComeFromTheOtherObjects() {
		GenerateChildren nursery = null;
		ObjectViewerInfo ball = null;
		Room(root => {
			nursery = Nursery(root, 12 * 3600);
			ball = Toy(root, "ball");
			// The nursery gets no toy of its own here, so the ball in otherObjects is the only
			// candidate for the gift.
			nursery.otherObjects.list.Add(ball.GetComponent<BoxCollider>());
			nursery.giftPoints = new[] { 100 };
			nursery.giftAdded = new[] { 1 };
			nursery.giftMarkers = new[] { new GameObject("Marker") };
		});
		Step(5);
		var status = Data<BabyStatusData>("babyStatus");
		status.parentPoints += 150;
		status.change();
		Step(5);
		Assert.Equal(new[] { ball }, nursery.giftList);
		NoErrors();
	}
}
