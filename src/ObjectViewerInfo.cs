/*
 * Holds the shop and placement settings of one viewable item and answers state questions about it
 * from counters and shared scene data. Counts of owned, bought, selected and inserted copies are
 * kept as fields. Properties such as owned, buyed, selected, inserted, showed and buyable combine
 * these counts, and in premium mode the bought count and the inserted flag come from the scene's
 * ObjectsData instead. The BabyStatusData, ObjectsData and RoomData entries are looked up lazily
 * through SwapScene.GetScene and cached. Inserting an item raises the inserted count and, when
 * asked, adds parentPoints to the baby status and calls change on it.
 */
using UnityEngine;

public class ObjectViewerInfo : MonoBehaviour {
	public int parentPoints = 1000;
	public int maximumObjects = 1;
	public bool generable = true;
	public SwipeAction.Cathegory swipeCathegory; 
	public int ownedObjects;
	public int buyedObjects;
	public bool premiumMode = false;
	public int selectedObjects;
	public int insertedObjects;
	public string babyStatusDataString = "babyStatus";
	public string objectsDataString = "objects";
	public string roomDataString = "room";
	[HideInInspector]
	public bool partialBuy = false;
	public bool isGeneratedRandom = false;
	public string nameIndex; 
	public string placeIndex;
	public bool giveAlways = false;
	public bool giveAlwaisToPremium = false;
	public bool canBeBuyed = true;
	public bool giveAsGift = true;
	public int coinPrice = -1;
	public GUIState.Place[] places;
	public float ordering;
	public bool outdoor;
	public int coinReceived;
	public bool feedBonus;
	public bool stableFeedBonus;
	public float feedCenter = 10;
	public float feedHalfSize = 3;
	public bool permanentFeedBonus = true;
	public bool draggable = true;
	public string index;
	
	public int totalObjects{
		// Calls setupBuyed first, so in premium mode buyedObjects matches the ObjectsData premium
		// flag before the sum is taken: 0 owned with premium true gives 1.
		get{
			setupBuyed();
			return ownedObjects + buyedObjects;
		}
	}
	protected BabyStatusData babyStatus = null;
	public bool owned{
		get{
			// In premium mode nothing counts as owned, even when buyedObjects is 1.
			if(premiumMode) return false;
			return totalObjects > 0;
		}
		set{
			if(value) ownedObjects ++;
			else ownedObjects --;
			// Clamped to 0..maximumObjects. With maximumObjects 1, setting true twice still leaves
			// 1, and setting false at 0 stays at 0.
			ownedObjects = Mathf.Clamp(ownedObjects,0,maximumObjects);
		}
	}
	
	protected ObjectsData objectsData = null;
	public bool selected{
		get{
			// In quilt mode, selected means this quilt's number equals the room's current
			// quiltNumber, and the counters are ignored.
			if (quiltMode) {
				if(roomData == null){
					roomData = SwapScene.GetScene(transform).data[roomDataString].data as RoomData;
				}
				return roomData.quiltNumber == quiltNumber;
			}
			// True when every copy is selected. With no copies at all (total 0) this is also true.
			return selectedObjects >= totalObjects;
		}
		set{
			if(value) selectedObjects ++;
			else selectedObjects --;
			selectedObjects = Mathf.Clamp(selectedObjects,0,maximumObjects);
		}
	}
	public bool testGift = true;
	
	public void setupBuyed(){
		// Touches buyedObjects only in premium mode, overwriting it with 1 or 0 from the
		// ObjectsData premium flag. Outside premium mode the count set through buyed is kept.
		if(premiumMode){
			if(objectsData == null) objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
			buyedObjects = objectsData.premium ? 1 : 0;
		}
	}
	
	public void consume(){
		if(objectsData == null) objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
		objectsData.consumeObject(this);
	}
	
	public bool buyed{
		get{
			setupBuyed();
			// Bought means purchases cover the copies not already owned. With maximumObjects 3 and
			// ownedObjects 1, buyedObjects must be at least 2. When ownedObjects equals
			// maximumObjects this is true even with 0 purchases.
			return buyedObjects >= maximumObjects - ownedObjects;
		}
		set{
			if(value) buyedObjects ++;
			else buyedObjects --;
			buyedObjects = Mathf.Clamp(buyedObjects,0,maximumObjects);
		}
	}
	
	public string connectedObjectiveParameter = "";
	public bool inserted{
		get{
			if(premiumMode){
				if(objectsData == null) objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
				// In premium mode, insertion is a single shared flag in ObjectsData, which
				// tryPrimitiveInsert sets.
				return objectsData.premiumInserted;
			}
			return insertedObjects >= totalObjects;
		}
		set{
			// Setting true goes through insert with points, so it does nothing in premium mode.
			// Setting false only decrements, floored at 0, and never takes points back.
			if(value) insert(true);
			else{
				insertedObjects --; 
				insertedObjects = Mathf.Max(0,insertedObjects);
			}
		}
	}
	
	public void addObject(){
		// Inserts first: this awards points for any consumable, or for a non-consumable not yet
		// fully inserted. It then raises the selected count, capped at totalObjects rather than
		// maximumObjects.
		tryInsert(false);
		selectedObjects = Mathf.Clamp(selectedObjects+1,0,totalObjects);
	}
	
	public void removeObject(){
		selectedObjects = Mathf.Clamp(selectedObjects-1,0,totalObjects);
	}
	
	public void tryInsert(bool skipIfConsumable = false){
		// Consumables award points on every call unless skipIfConsumable is set, and they never
		// change insertedObjects. Other items are inserted only while not every copy is inserted.
		if(consumable){
			if(!skipIfConsumable) consumableInsert();
		}
		else if(!inserted) insert(true);
	}
	
	public void tryPrimitiveInsert(){
		// In premium mode the buyed and inserted checks here have already cached objectsData,
		// which the following lines use.
		if(buyed && !inserted){
			// primitiveInsert is called rather than insert, because insert returns early in
			// premium mode.
			primitiveInsert(true);
			objectsData.premiumInserted = true;
			objectsData.change();
		}
		
	}
	
	public void tryPremiumInsert(){
		if(premiumMode){
			tryPrimitiveInsert();
		}
	}
	
	public void primitiveInsert(bool addPoints = false){
		// Stops once every copy is inserted, so points are awarded at most once per copy.
		if(insertedObjects >= totalObjects) return;
		insertedObjects ++;
		if(!addPoints) return;
		if(babyStatus == null) babyStatus = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
		babyStatus.parentPoints += parentPoints;
		babyStatus.change();	
	}
	
	public void consumableInsert(){
		if(babyStatus == null) babyStatus = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
		babyStatus.parentPoints += parentPoints;
		babyStatus.change();
	}
	
	public void insert(bool addPoints = false){
		if(premiumMode) return;
		primitiveInsert(addPoints);
	}
	
	public string dirGift = "gifts";
	public string endGift = "_Reg";
	public int removeDirs = 1;
	public int layer = -1;
	public string giftTransformString;
	public string giftTransform{
		get{
			// Unless an explicit path is set, the gift path is built from the ConnectedPrefab
			// name. Its first removeDirs segments are dropped and the rest are placed under
			// dirGift, with endGift appended. With '/' separators, "items/toys/ball" and
			// removeDirs 1 give gifts/toys/ball_Reg. Removing more segments than exist makes
			// RemoveAt throw.
			if (giftTransformString != "") {
				return giftTransformString;
			}
			var splitted = new System.Collections.Generic.List<string>(GetComponent<ConnectedPrefab>().prefabName.Split(new char[]{System.IO.Path.DirectorySeparatorChar}, System.StringSplitOptions.RemoveEmptyEntries));
			for(var i = 0; i < removeDirs; i++) splitted.RemoveAt(0);
			var dir = dirGift;
			foreach(var s in splitted){
				dir = System.IO.Path.Combine(dir,s);
			}
			return dir + endGift;
		}
	}
	
	public bool canBeOwned = true;
	public bool ownable{
		get{
			// An item that is selected or owned is not ownable. Otherwise the sex filter applies,
			// and a missing baby record counts as male.
			if(!canBeOwned) return false;
			if(selected) return false;
			if(owned) return false;
			if(sex == Sex.Both) return true;
			BaseData babyData = scene.data["baby"].data;
			bool male = true;
			if(babyData != null)
				male = ((BabyData) scene.data["baby"].data).male;
			if(male && sex == Sex.Male) return true;
			if(!male && sex == Sex.Female) return true;
			return false;
		}
	}
	
	public bool transformGift = true;
	
	public enum Sex{
		Male,
		Female,
		Both,
	}
	
	public Sex sex = Sex.Both;
	
	public enum Cathegory{
		Home,
		Games,
		Dresses,
	}
	
	public Cathegory cathegory;
	
	public ObjectOwnerCollection[] owners;
	
	public bool forBaby{
		get{
			// Rejects the item when a hairSetup is assigned and its hairColors lack the baby's
			// normalized hair number. It then applies the same sex filter as ownable, with a null
			// baby counted as male.
			if(scene == null) scene = SwapScene.GetScene(transform);
			BabyData baby = scene.data["baby"].data as BabyData;
			if(hairSetup != null)if(System.Array.IndexOf(hairSetup.hairColors, CharacterGenerateChild.normalizedHairNumber(baby)) <= -1) return false;
			if(sex == Sex.Both) return true;
			bool male = true;
			if(baby != null) male = ((BabyData) scene.data["baby"].data).male;
			if(male && sex == Sex.Male) return true;
			if(!male && sex == Sex.Female) return true;
			return false;
		}
	}
	
	public bool hairCurrent{
		get{
			if(scene == null) scene = SwapScene.GetScene(transform);
			BabyData baby = scene.data["baby"].data as BabyData;
			// True when the item suits the baby and its hairList contains the baby's normalized
			// hair number.
			return forBaby && System.Array.IndexOf(hairList, CharacterGenerateChild.normalizedHairNumber(baby)) > -1;
		}
	}
	public int[] hairList = new int[0];
	
	public CharacterHairSetup hairSetup = null;
	
	public CharacterHairSetup canBeHair(CharacterHairSetup[] setups){
		if(scene == null) scene = SwapScene.GetScene(transform);
		// An item with no hair in its hairList is no hair for any setup.
		if(!forBaby || hairList.Length == 0) return null;
		// Setups are tried in array order, so the earliest match wins.
		foreach(CharacterHairSetup setup in setups){
			// Only the first hairList entry is matched.
			if(System.Array.IndexOf(setup.hairColors, hairList[0]) > -1){
				return setup;
			}
		}
		return null;
	}
	
	public bool consumable = false;
	
	public bool quiltMode = false;
	public int quiltNumber = 0;
	public bool buyableQuilt = false;
	
	protected RoomData roomData = null;
	public bool showed{
		get{
			// An item is offered while some copy is still unselected. In quilt mode it is offered
			// while it is not the room's current quilt, and a buyable quilt only after purchase.
			// Both paths also require forBaby.
			if (quiltMode) {
	            if (roomData == null) {
	                roomData = SwapScene.GetScene(transform).data[roomDataString].data as RoomData;
	            }
	            if (buyableQuilt && !buyed)
	                return false;
	            return (roomData.quiltNumber != quiltNumber) && forBaby;
			}
            return (selectedObjects < totalObjects) && forBaby;
        }
	}
	public string productName = "";
	public int buyQuantity = 1;
	
	public string[] extraProductNames;
	public int[] extraProductQuantities;
	
	public bool alwaysBuyable = false;
	public bool buyable{
		get{
			// alwaysBuyable overrides every other check. A quilt stays buyable only until it is
			// bought. Other items are buyable while fewer than maximumObjects copies are held.
			if(alwaysBuyable) return true;
			if(quiltMode) return buyableQuilt && !buyed && canBeBuyed;
			return (totalObjects < maximumObjects) && forBaby && canBeBuyed;
		}
	}
	
	public bool withCoins = true;
	public bool changeCoins = false;
	public bool worksWithExclusiveMode = false;
	
	public SwapScene scene;
	
	public Objective objective;
}
