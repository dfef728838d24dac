/*
 * Drives a store scene with simulated taps and swipes to check buying with money and with coins,
 * buying premium, a store whose items are all owned, and the price fetch and restore done on
 * entering. Store builds one scene through Room: a swipeable viewer of two items, a buy button
 * whose BuyAction acts on the centred item, a failure box and a "buyObject" objective. Each test
 * marks SKUs as paid through IAP's test hooks, taps, then checks the in-memory ObjectsData and the
 * save file. The fields are filled inside Store's build callback, so they are only usable after
 * Store returns.
 */
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>Buying in the store (money, coins), prices and restore.</summary>
public class ShopJobsTests : ShopAreaTest {
	/// <summary>
	/// The crib's index and SKU go to Room together, so its ShopEntry and its ObjectViewerInfo
	/// share the index "crib".
	/// </summary>
	const string Crib = "crib", CribSku = "sku.crib";

	ObjectViewer viewer;
	ObjectViewerInfo crib, lamp;
	BuyAction buy;
	TextBoxShower box;
	ObjectiveSimple objective;

	/// <summary>The store: its viewer of buyable items, swiped, the buy button, the failure box (a
	/// tap closes it) and the objective the buy button completes, under an ObjectiveManager.</summary>
	SwapScene Store(bool withCoins, System.Action<Transform> more = null) {
		// Premium gets a shop entry here although Store adds no premium item; the premium test
		// appends that item itself.
		var scene = Room(root => {
			root.gameObject.AddComponent<InputOptions>();
			var camera = Make<Camera>("StoreCamera", root);
			viewer = Make<ObjectViewer>("StoreViewer", root);
			viewer.objectsToExpand = viewer.gameObject.AddComponent<ReorderableListBoxCollider>();
			viewer.GetComponent<ObjectViewerInput>().viewer = viewer;
			viewer.expansionCamera = viewer.referenceCamera = camera;
			viewer.reference = Make<SphereCollider>("StoreSign", root);
			viewer.buyMode = true;
			var swipe = viewer.gameObject.AddComponent<SwipeGesture>();
			// Swipe drags from x=1000 to x=300, a leftward move, which this list accepts.
			swipe.directions = new[] { EasyTouch.SwipeDirection.Left, EasyTouch.SwipeDirection.Right };
			crib = Item(root, Crib);
			lamp = Item(root, "lamp");

			// Objective makes this a day-long base objective, so a successful buy can complete it
			// at any simulated hour.
			objective = Objective(Objectives(root), "buyObject");

			viewer.textArea = Make<Transform>("StoreTexts", root);
			buy = Make<TMPro.TextMeshPro>("Buy", viewer.textArea).gameObject.AddComponent<BuyAction>();
			buy.gameObject.AddComponent<SimpleButton>();
			var rect = buy.gameObject.AddComponent<DropAreaRect>();
			// The rect spans x 590 to 690 and y 40 to 100. TapBuy's point (640, 70) is its exact
			// centre, so the tap lands on the buy button.
			rect.rect = new Rect(590, 40, 100, 60);
			buy.gameObject.AddComponent<TouchGesture>().area = rect;
			// These two inputs are what the input stack must hold as exclusive once the failure
			// box is closed, and the tests compare against them.
			viewer.permanentInputs = new[] { swipe.GetComponent<InputObject>(), buy.GetComponent<InputObject>() };
			buy.scene = root.GetComponent<SwapScene>();
			buy.viewers = new[] { viewer };
			buy.withCoins = withCoins;
			buy.objective = objective;
			// Tests read box.gui.enabled as the sign that a buy was refused.
			buy.textBox = box = Box(root);
			box.gameObject.AddComponent<TouchGesture>();
			if (more != null)
				more(root);
		}, (Crib, CribSku, false), ("lamp", "sku.lamp", false), ("premium", "sku.premium", false));
		// The viewer is expanded only after the scene is live. The 30 steps that follow run before
		// any test reads expanded or centralObject.
		viewer.expand();
		Step(30);
		return scene;
	}

	/// <summary>
	/// Each item costs 500 parent points or 30 coins. Items are appended in call order, so the crib
	/// is index 0 and the lamp index 1.
	/// </summary>
	ObjectViewerInfo Item(Transform root, string index) {
		var item = Make<BoxCollider>(index, root);
		item.size = Vector3.one;
		var info = item.gameObject.AddComponent<ObjectViewerInfo>();
		info.index = index;
		info.parentPoints = 500;
		info.coinPrice = 30;
		viewer.objectsToExpand.list.Add(item);
		return info;
	}

	static void TapBuy() {
		// Taps the centre of the buy button's rect.
		Tap(new Vector2(640, 70));
		Step(5);
	}

	static void Swipe() {
		// A leftward drag over 8 steps, then 40 steps. In the money test this moves centralObject
		// from 0 to 1.
		Drag(new Vector2(1000, 360), new Vector2(300, 360), 8);
		Step(40);
	}

	[Fact]
	public void BuyingWithMoneyFailsUnpaidAndOwnsTheItemOncePaid() {
		// The label is blanked first, so the "500" checked below can only come from the store.
		InternationalizationNamedParameter.setupValue("store_points", "");
		var scene = Store(withCoins: false);
		Assert.True(viewer.expanded);
		Assert.Equal(crib, viewer.objectsToExpand.list[viewer.centralObject].GetComponent<ObjectViewerInfo>());
		// The labels over the buy button.
		Assert.Equal("500", InternationalizationNamedParameter.getValue("store_points"));
		Assert.Equal("0", InternationalizationNamedParameter.getValue("store_coinsGiven"));

		// Nothing is paid yet, so the buy is refused: the box shows, and nothing is owned,
		// recorded or completed.
		TapBuy();
		Assert.True(box.gui.enabled);
		Assert.False(crib.owned);
		Assert.False(Data<ObjectsData>("objects").buyed.ContainsKey(Crib));
		Assert.False(objective.done);

		Tap(new Vector2(640, 360)); // closes it, back to the store's inputs
		Assert.Equal(viewer.permanentInputs, scene.inputStack.exclusiveObjects);
		// Points are read before the paid buy, so the later check can require a gain of at least
		// the crib's 500 points.
		int points = Data<BabyStatusData>("babyStatus").parentPoints;
		IAP.testSetPaid(CribSku);
		TapBuy();
		Assert.True(crib.owned);
		Assert.True(crib.inserted);
		// The bought and inserted counts are read from disk, which proves the buy was saved and
		// not only held in memory.
		Assert.Equal(1, (int)Saved("objects")["buyed"][Crib].n);
		Assert.Equal(1, (int)Saved("objects")["inserted"][Crib].n);
		Assert.True(objective.done);
		Assert.Equal("1", Saved("objectives")["objectives"]["buyObject"].str);
		Assert.True(Data<BabyStatusData>("babyStatus").parentPoints >= points + crib.parentPoints);
		Swipe(); // the store still takes input
		Assert.Equal(1, viewer.centralObject);
		NoErrors();
	}

	void BuyCentred(ObjectViewerInfo info) {
		// IndexOf returns -1 for an item that is not in the viewer's list.
		viewer.centralObject = viewer.objectsToExpand.list.IndexOf(info.GetComponent<BoxCollider>());
		TapBuy();
	}

	[Fact]
	public void CoinsWonAndBoughtAreSpentOnceAndAPriceAboveThemIsRefused() {
		Store(withCoins: true, root => {
			viewer.coinPriceAction = buy;
			viewer.coinPriceSyncronizer = buy.gameObject.AddComponent<SyncronizeOverText>();
			crib.changeCoins = lamp.changeCoins = true;
			// Turning withCoins off on the lamp makes it sold for money, and coinReceived is what
			// it adds.
			lamp.withCoins = false; // a pack of 20 coins, bought with money
			lamp.coinReceived = 20;
			// Completing the objective adds these 15 coins.
			objective.coins = 15;
			Nursery(root, 12 * 3600, lamp);
		});
		var objects = Data<ObjectsData>("objects");
		var label = buy.GetComponent<TMPro.TMP_Text>();
		crib.alwaysBuyable = true; // still offered once owned
		Assert.Equal(buy.endColor, label.color); // 30 coins, none yet

		// With 0 coins against a 30-coin price, the buy is refused and usedCoins stays 0.
		TapBuy();
		Assert.True(box.gui.enabled);
		Assert.False(crib.owned);
		Assert.Equal(0, objects.usedCoins);

		Tap(new Vector2(640, 360));
		IAP.testSetPaid("sku.lamp");
		Swipe();
		// After this, 20 coins from the lamp plus 15 from the objective give 35.
		TapBuy(); // 20 coins bought, 15 won by the objective
		Assert.True(objective.done);
		// This swipe centres the crib again, as the owned crib after the next buy confirms.
		Swipe();
		// The label switches to startColor once the 35 coins cover the 30-coin price.
		Assert.Equal(buy.startColor, label.color);
		TapBuy();
		Assert.True(crib.owned);
		Assert.Equal(30, objects.usedCoins);
		// 35 minus the 30 spent leaves 5 unused.
		Assert.Equal(5, objects.unusedCoins);
		Assert.Equal(30, (int)Saved("objects")["usedCoins"].n);
		Assert.Equal(1, (int)Saved("objects")["buyed"][Crib].n);

		// alwaysBuyable keeps the crib on offer, but it is not consumable, so this buy is refused
		// and spends nothing.
		TapBuy(); // owned, not consumable
		Assert.True(box.gui.enabled);
		Assert.Equal(30, objects.usedCoins);
		NoErrors();
	}

	[Fact]
	public void AStoreWithEverythingOwnedOpensEmptyAndTakesItsInputs() {
		var scene = Store(withCoins: true, root => {
			viewer.coinPriceAction = buy;
			viewer.coinPriceSyncronizer = buy.gameObject.AddComponent<SyncronizeOverText>();
			// With both items already owned, the viewer has nothing to show, yet it must still
			// hand its permanent inputs to the stack.
			crib.ownedObjects = lamp.ownedObjects = 1;
		});
		Assert.True(viewer.isEmpty);
		Assert.Equal(viewer.permanentInputs, scene.inputStack.exclusiveObjects);
		NoErrors();
	}

	[Fact]
	public void PremiumIsBoughtOnlyOncePaidAndThenGivesItsGift() {
		GenerateChildren nursery = null;
		ObjectViewerInfo teddy = null;
		Store(withCoins: false, root => {
			// The teddy stays out of the viewer and only joins the nursery's home list, so it can
			// only arrive as a gift.
			teddy = Make<BoxCollider>("teddy", root).gameObject.AddComponent<ObjectViewerInfo>();
			teddy.index = "teddy";
			teddy.giveAlwaisToPremium = true;
			nursery = Nursery(root, 12 * 3600, teddy);
			nursery.premiumObject.premiumMode = true;
			// The premium object gets a collider and joins the viewer, so BuyCentred can centre
			// it.
			viewer.objectsToExpand.list.Add(nursery.premiumObject.gameObject.AddComponent<BoxCollider>());
		});
		var objects = Data<ObjectsData>("objects");
		var premium = nursery.premiumObject;

		// This first buy is unpaid, so it fails and no gift is given.
		BuyCentred(premium);
		Assert.True(box.gui.enabled);
		Assert.False(objects.premium);
		Assert.Empty(nursery.giftList);

		Tap(new Vector2(640, 360));
		IAP.testSetPaid("sku.premium");
		// Once paid, the buy sets premium and premiumInserted, and gives the teddy as the first
		// saved gift.
		BuyCentred(premium);
		Assert.False(box.gui.enabled);
		Assert.True(objects.premium);
		Assert.True(Saved("objects")["premium"].b);
		Assert.True(Saved("objects")["premiumInserted"].b);
		Assert.Equal(new[] { teddy }, nursery.giftList);
		Assert.Equal("teddy", Saved("objects")["gifts"][0].str);
		NoErrors();
	}

	[Fact]
	public void EnteringTheStoreFetchesPricesAndTheInventoryAndRestoreRebuildsIt() {
		ShopLoader loader = null;
		InputObject buyInput = null;
		ChangeOptions restore = null;
		var scene = Room(root => {
			var swap = root.GetComponent<SwapScene>();
			((GameData)swap.data["game"].data).withTutorial = false;
			Make<Sequence>("Sequence", root).scene = swap;
			var camera = Make<Camera>("Camera", root);
			var button = Make<ButtonPositioningReference>("BuyButton", root);
			button.gameObject.AddComponent<MyButton>();
			button.reference = root;
			button.referenceCamera = camera;
			buyInput = button.gameObject.AddComponent<InputObject>();
			loader = Make<ShopLoader>("Store", root);
			loader.scene = swap;
			loader.buttons = new[] { button };
			loader.inputObjects = new[] { buyInput };
			loader.textBox = box = Box(root);
			restore = Make<ChangeOptions>("Restore", root);
			restore.scene = swap;
			restore.restorePurchases = true;
			restore.retrieveBox = Box(root);
		}, (Crib, CribSku, false), ("lamp", "sku.lamp", false), ("premium", "sku.premium", false));
		// Only the crib gets product info. The lamp and premium are marked paid, so entering the
		// store must record them.
		IAP.testSetProductInfo(CribSku, "Crib", "1,99 €", "EUR");
		IAP.testSetPaid("sku.lamp");
		IAP.testSetPaid("sku.premium");
		var objects = Data<ObjectsData>("objects");

		loader.SendMessage("endPlayAnimation", false); // from the store place's PlayAnimation
		// After 30 steps, the crib's entry holds its title and price, the paid lamp and premium
		// are recorded, and the unpaid crib is not.
		Step(30);
		Assert.Equal("Crib", scene.shop[Crib].title);
		Assert.Equal("1,99 €", scene.shop[Crib].price);
		Assert.True(objects.premium);
		Assert.True(Saved("objects")["premium"].b);
		Assert.Equal(1, (int)Saved("objects")["buyed"]["lamp"].n);
		Assert.False(Saved("objects")["buyed"][Crib]);
		Assert.True(buyInput.enabled);
		Assert.False(box.gui.enabled);

		IAP.testSetPaid(CribSku); // bought on another device
		// Restore is sent as the same message a menu option receives. Afterwards the retrieve box
		// is hidden, the exclusive mode is off, and the crib is recorded as bought.
		restore.SendMessage("ActionSelected");
		Step(10);
		Assert.False(restore.retrieveBox.gui.enabled);
		Assert.False(scene.inputStack.exclusiveMode);
		Assert.Equal(1, objects.buyed[Crib]);
		Assert.Equal(1, (int)Saved("objects")["buyed"][Crib].n);
		NoErrors();
	}
}
