using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The slots of one room, the ObjectOwners below this object. RoomData keeps their placements in
/// its "objects" dictionary as owner name -> object index.
/// </summary>
public class ObjectOwnerCollection : MonoBehaviour
{
	public void save(ref Dictionary<string, string> dict)
	{
		foreach (ObjectOwner owner in GetComponentsInChildren<ObjectOwner>(true))
			if (owner.owned != null)
				dict[owner.name] = owner.owned.index;
	}

	/// <summary>
	/// Places each saved object back in its slot, taking it from the slot's viewer list. RoomData
	/// sets loadingOwners meanwhile, so the slots neither play their sound nor save again.
	/// </summary>
	public void load(Dictionary<string, string> dict)
	{
		foreach (ObjectOwner owner in GetComponentsInChildren<ObjectOwner>(true))
		{
			string index;
			if (!dict.TryGetValue(owner.name, out index))
				continue;

			SlotPositioning slot = owner.GetComponent<SlotPositioning>();
			foreach (BoxCollider item in slot.viewer.GetComponent<ReorderableListBoxCollider>().list)
			{
				ObjectViewerInfo info = item.GetComponent<ObjectViewerInfo>();
				if (info != null && info.index == index)
				{
					slot.addObject(item.GetComponent<ConnectedPrefab>());
					break;
				}
			}
		}
	}
}
