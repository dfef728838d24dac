using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>J16-J18: buying in the store (money, coins), prices and restore.</summary>
public class ShopJobsTests : ShopAreaTest {
	const string Crib = "crib", CribSku = "sku.crib";

	ObjectViewer viewer;
	ObjectViewerInfo crib;
	BuyAction buy;
	TextBoxShower box;
	ObjectiveSimple objective;

	/// <summary>The store: its viewer of buyable items, the buy button, the failure box and the
	/// objective the buy button completes, under an ObjectiveManager.</summary>
	SwapScene Store(bool withCoins, System.Action<Transform> more = null) {
		var scene = Room(root => {
			var camera = Make<Camera>("StoreCamera", root);
			viewer = Make<ObjectViewer>("StoreViewer", root);
			viewer.objectsToExpand = viewer.gameObject.AddComponent<ReorderableListBoxCollider>();
			viewer.GetComponent<ObjectViewerInput>().viewer = viewer;
			viewer.expansionCamera = viewer.referenceCamera = camera;
			viewer.reference = Make<SphereCollider>("StoreSign", root);
			viewer.buyMode = true;
			crib = Item(root, Crib);
			Item(root, "lamp");

			objective = Objective(Objectives(root), "buyObject");

			viewer.textArea = Make<Transform>("StoreTexts", root);
			buy = Make<TMPro.TextMeshPro>("Buy", viewer.textArea).gameObject.AddComponent<BuyAction>();
			buy.scene = root.GetComponent<SwapScene>();
			buy.viewers = new[] { viewer };
			buy.withCoins = withCoins;
			buy.objective = objective;
			buy.textBox = box = Box(root);
			if (more != null)
				more(root);
		}, (Crib, CribSku, false), ("lamp", "sku.lamp", false), ("premium", "sku.premium", false));
		viewer.expand();
		Step(30);
		return scene;
	}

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

	[Fact]
	public void BuyingWithMoneyFailsUnpaidAndOwnsTheItemOncePaid() {
		InternationalizationNamedParameter.setupValue("store_points", "");
		Store(withCoins: false);
		Assert.True(viewer.expanded);
		Assert.Equal(crib, viewer.objectsToExpand.list[viewer.centralObject].GetComponent<ObjectViewerInfo>());
		// The labels over the buy button.
		Assert.Equal("500", InternationalizationNamedParameter.getValue("store_points"));
		Assert.Equal("0", InternationalizationNamedParameter.getValue("store_coinsGiven"));

		buy.SendMessage("ActionSelected");
		Step(5);
		Assert.True(box.gui.enabled);
		Assert.False(crib.owned);
		Assert.False(Data<ObjectsData>("objects").buyed.ContainsKey(Crib));
		Assert.False(objective.done);

		((TouchGesture.ITouchGesture)box).act(); // the tap that closes it (J06)
		int points = Data<BabyStatusData>("babyStatus").parentPoints;
		IAP.testSetPaid(CribSku);
		buy.SendMessage("ActionSelected");
		Step(5);
		Assert.True(crib.owned);
		Assert.True(crib.inserted);
		Assert.Equal(1, (int)Saved("objects")["buyed"][Crib].n);
		Assert.Equal(1, (int)Saved("objects")["inserted"][Crib].n);
		Assert.True(objective.done);
		Assert.Equal("1", Saved("objectives")["objectives"]["buyObject"].str);
		Assert.True(Data<BabyStatusData>("babyStatus").parentPoints >= points + crib.parentPoints);
		NoErrors();
	}

	void BuyCentred(ObjectViewerInfo info) {
		viewer.centralObject = viewer.objectsToExpand.list.IndexOf(info.GetComponent<BoxCollider>());
		buy.SendMessage("ActionSelected");
		Step(5);
	}

	[Fact]
	public void BuyingWithCoinsSpendsThePriceOnceAndRefusesWhatCannotBeBoughtWithCoins() {
		Store(withCoins: true);
		var objects = Data<ObjectsData>("objects");
		crib.alwaysBuyable = true; // still offered once owned

		BuyCentred(crib);
		Assert.False(box.gui.enabled);
		Assert.True(crib.owned);
		Assert.Equal(30, objects.usedCoins);
		Assert.Equal(30, (int)Saved("objects")["usedCoins"].n);
		Assert.Equal(1, (int)Saved("objects")["buyed"][Crib].n);
		Assert.True(objective.done);

		BuyCentred(crib); // owned, not consumable
		Assert.True(box.gui.enabled);
		Assert.Equal(30, objects.usedCoins);

		((TouchGesture.ITouchGesture)box).act();
		var lamp = viewer.objectsToExpand.list[1].GetComponent<ObjectViewerInfo>();
		lamp.coinPrice = -1; // money only
		BuyCentred(lamp);
		Assert.True(box.gui.enabled);
		Assert.False(lamp.owned);
		Assert.Equal(30, objects.usedCoins);
		NoErrors();
	}

	[Fact]
	public void PremiumIsBoughtOnlyOncePaidAndThenGivesItsGift() {
		GenerateChildren nursery = null;
		ObjectViewerInfo teddy = null;
		Store(withCoins: false, root => {
			teddy = Make<BoxCollider>("teddy", root).gameObject.AddComponent<ObjectViewerInfo>();
			teddy.index = "teddy";
			teddy.giveAlwaisToPremium = true;
			nursery = Nursery(root, 12 * 3600, teddy);
			nursery.premiumObject.premiumMode = true;
			viewer.objectsToExpand.list.Add(nursery.premiumObject.gameObject.AddComponent<BoxCollider>());
		});
		var objects = Data<ObjectsData>("objects");
		var premium = nursery.premiumObject;

		BuyCentred(premium);
		Assert.True(box.gui.enabled);
		Assert.False(objects.premium);
		Assert.Empty(nursery.giftList);

		((TouchGesture.ITouchGesture)box).act();
		IAP.testSetPaid("sku.premium");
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
		IAP.testSetProductInfo(CribSku, "Crib", "1,99 €", "EUR");
		IAP.testSetPaid("sku.lamp");
		IAP.testSetPaid("sku.premium");
		var objects = Data<ObjectsData>("objects");

		loader.SendMessage("endPlayAnimation", false); // from the store place's PlayAnimation (J31)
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
		restore.SendMessage("ActionSelected");
		Step(10);
		Assert.False(restore.retrieveBox.gui.enabled);
		Assert.False(scene.inputStack.exclusiveMode);
		Assert.Equal(1, objects.buyed[Crib]);
		Assert.Equal(1, (int)Saved("objects")["buyed"][Crib].n);
		NoErrors();
	}
}
