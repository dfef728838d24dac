/*
 * Decides whether a GUI element applies by checking its required flags against the scene's
 * GUIInfo. It also checks the baby's state, illness data, objectives, accepter components,
 * renderer states, premium data and dress lock, and finally the place list. match returns false at
 * the first check that fails. A flag takes part only when its require switch is set, and a list
 * only when it has entries. Awake finds the info through the scene and caches ObjectsData, which
 * the premium check reads.
 */
using UnityEngine;


[RequireComponent(typeof(GUISync))]
public class GUIState : MonoBehaviour
{
	public GUIInfo info;
	
	public Place[] places;

	public bool changeClick;
	public bool changeDrag;

	public bool feed = true;
	public bool wash = true;
	public bool washActived = true;
	public bool drLive = true;
	public bool gifts = true;
	public bool requireLight = true;
	public bool lighted = true;

	public bool requireFeed;
	public bool requireWash;
	public bool requireWashActived;
	public bool requireDrLive;
	public bool requireGift;

	public bool invertedPlace;
	public bool premium = true;
	public bool requirePremium;

	public bool requireQuiltUp;
	public bool quiltUp;
	public bool requireSleeping;
	public bool sleeping;
	public bool requireAwake;
	public bool awake;

	public bool inHugAction = true;
	public bool requireInHugAction;
	
	public bool requireTurnableLight;
	public bool turnableLight = true;

	public bool requireCameraActived;
	public bool cameraActived;
	public bool requireCameraReseted;
	public bool cameraReseted = true;

	public bool dressesLockedRequired;
	public bool dressesLocked;

	public bool requireSubCamera;
	public bool subCamera;

	public bool requireIllnessActive;
	public bool requireCureActive;

	public bool illnessActive = true;
	public bool cureActive;

	public bool requireWithPhotos;
	public bool withPhotos = true;

	public int[] illnesses;

	public ObjectViewerInfo[] draggableObjects;
	public Objective[] requiredObjectives;
	public Objective[] refusedObjectives;

	public MonoBehaviour[] accepters;
	public MonoBehaviour[] refusers;
	
	public Renderer[] requiredEnabled;
	public Renderer[] requiredDisabled;

	public bool clickable;
	public bool draggable;

	public bool quiltUpFromInfo;
	public Transform childForManageDresses;
	
	protected CharacterManageDresses manageDresses;

	public string objectsDataString = "objects";
	protected ObjectsData objectsData;

	public IllnessObjective illnessObjective;

	protected GUIInfo getInfo()
	{
		// With no scene it returns null and leaves objectsData as it was.
		var scene = SwapScene.GetScene(null);

		if(scene == null)
			return null;

		objectsData = scene.data[objectsDataString].data as ObjectsData;

		return scene.GetComponentInChildren<GUIInfo>();
	}

	protected void Awake()
	{
		// getInfo runs even when info is set in the inspector, so objectsData is loaded either
		// way.
		GUIInfo found = getInfo();
		if(info == null)
			info = found;
	}

	public bool match()
	{
		if(info == null)
			info = getInfo();

		if(requireFeed && feed != info.feed)
			return false;

		if(requireWash && wash != info.wash)
			return false;

		if(requireWashActived && washActived != info.washActived)
			return false;

		if(requireDrLive && drLive != info.drLive)
			return false;

		if(requireGift && gifts != info.gifts)
			return false;

		if(requireLight && lighted != info.lighted)
			return false;

		if(requireInHugAction && inHugAction != info.inHugAction)
			return false;

		if(requireTurnableLight && turnableLight != info.turnableLight)
			return false;

		// quiltUpFromInfo chooses between the info's quiltUp flag and the baby's state.
		if(requireQuiltUp && !quiltUpFromInfo)
		{
			if(quiltUp != info.baby.state.quiltUp)
				return false;
		}

		if(requireQuiltUp && quiltUpFromInfo)
		{
			if(quiltUp != info.quiltUp)
				return false;
		}
			
		if(requireSleeping)
		{
			if(sleeping != info.baby.state.sleeping)
				return false;
		}

		if(requireAwake)
		{
			if(awake != info.baby.state.awake)
				return false;
		}

		if(requireCameraActived && cameraActived != info.cameraActived)
			return false;

		if(requireCameraReseted && cameraReseted != info.cameraReseted)
			return false;

		if(requireSubCamera && subCamera != info.subCamera)
			return false;

		if(requireWithPhotos && withPhotos != info.withPhotos)
			return false;

		// Found once and cached; while none exists, the illness checks below are skipped.
		if(illnessObjective == null)
			illnessObjective = FindObjectOfType<IllnessObjective>();

		if(requireIllnessActive && illnessObjective != null)
		{
			// An illness counts as active when daysToIllness is zero and current is true.
			if(illnessActive != (illnessObjective.daysToIllness == 0 && illnessObjective.current))
				return false;
		}

		if(requireCureActive && illnessObjective != null)
		{
			// A cure counts as active when healtyAtTicks is zero or more.
			if(cureActive != (illnessObjective.healtyAtTicks >= 0))
				return false;
		}

		// Skipped when illnesses is empty or currentDisease is negative; illnesses {2,5} with
		// currentDisease 3 fails.
		if(illnesses.Length > 0 && illnessObjective != null && illnessObjective.currentDisease >= 0)
		{
			if(System.Array.IndexOf(illnesses, illnessObjective.currentDisease) < 0)
				return false;
		}

		foreach(var r in requiredObjectives)
		{
			if(!r.currentForSync)
				return false;
		}
		
		foreach(var r in refusedObjectives)
		{
			if(r.currentForSync)
				return false;
		}

		// Each entry is cast to IAccepter, so every component listed here and in refusers is
		// expected to implement it.
		foreach(var r in accepters)
		{
			var e = r as GUIState.IAccepter;

			if(!e.accepted())
				return false;
		}
		
		foreach(var r in refusers)
		{
			var e = r as GUIState.IAccepter;

			if(e.accepted())
				return false;
		}

		foreach(var r in requiredEnabled)
		{
			if(!r.enabled)
				return false;
		}

		foreach(var r in requiredDisabled)
		{
			if(r.enabled)
				return false;
		}

		if(requirePremium && premium != objectsData.premium)
			return false;

		// The dress manager is looked up once from childForManageDresses; dressesLockedRequired
		// depends on it.
		if(childForManageDresses != null && manageDresses == null)
		{
			manageDresses = childForManageDresses.GetComponentInChildren<CharacterManageDresses>();
		}

		if(dressesLockedRequired && dressesLocked != manageDresses.locked)
			return false;

		var place = info.getPlace();

		// An empty places list accepts any place.
		if(places.Length == 0)
			return true;

		// invertedPlace turns the list into exclusions: places {Bed} with current place Bed
		// returns false.
		if(invertedPlace)
		{
			foreach(var p in places)
			{
				if(p == place)
					return false;
			}

			return true;
		}
		else
		{
			foreach(var p in places)
			{
				if(p == place)
					return true;
			}

			return false;
		}
	}

	public enum Place
	{
		None,
		Room,
		Store,
		Bed,
		Hug,
		Feed,
		Wash,
		Dress,
		Library,
		Shelf,
		CrawlPad,
		HighChair,
		Walker,
		RockingChair,
		Birthday,
		Carpet
	};

	/// <summary>
	/// Implemented by components listed in accepters and refusers; accepted() decides their vote.
	/// </summary>
	public interface IAccepter
	{
		bool accepted();
	}
}
