/*
 * Holds the current GUI flags and place for a scene, which GUIState compares against in match.
 * change broadcasts updateSync to children and then asks the rescan DropArea, if any, to rescan.
 * baby finds a CharacterBase in children on first use and caches it.
 */
using UnityEngine;

public class GUIInfo : MonoBehaviour
{
	public bool turnableLight = true;

	public GUIState.Place place;

	public bool feed;
	public bool wash;
	public bool drLive;
	public bool gifts;
	public bool lighted;
	public bool quiltUp;
	public bool sleeping;
	public bool awake;
	public bool inHugAction;
	public bool washActived;

	public bool cameraActived;
	public bool cameraReseted = true;
	public bool subCamera;
	public bool withPhotos;

	public DropArea rescan;

	protected CharacterBase characterBase;

	public CharacterBase baby
	{
		get
		{
			if(characterBase == null)
				characterBase = GetComponentInChildren<CharacterBase>();

			return characterBase;
		}
	}

	protected void Start()
	{
		change();
	}

	public GUIState.Place getPlace()
	{
		// The feed and wash flags turn the Hug and Dress places into Feed and Wash.
		if(feed && place == GUIState.Place.Hug)
			return GUIState.Place.Feed;

		if(wash && place == GUIState.Place.Dress)
			return GUIState.Place.Wash;

		return place;
	}

	protected void updateGUIInfo()
	{
		change();
	}

	protected void rescanAllAreas()
	{
		BroadcastMessage("rescanAreas", SendMessageOptions.DontRequireReceiver);
	}

	public void change()
	{
		BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);

		if(rescan != null)
			rescan.rescan();
	}
}
