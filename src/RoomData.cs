/*
 * Persists room state: a string dictionary filled by ObjectOwnerCollection instances, plus the
 * quilt's expanded flag and number. loadOwners hands the dictionary to each collection;
 * changedOwners rebuilds it from all collections and raises change.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomData : BaseData 
{
	public bool quiltExpanded;
	protected Dictionary<string, string> dict = new Dictionary<string, string> ();
	public int quiltNumber = 0;
	public bool loadingOwners = false;
	
	public RoomData()
	{
        quiltExpanded = true;
	}

	protected override void dataStream()
	{
		dataStringDictionary (ref dict, "objects", true);
		dataBool (ref quiltExpanded, "quilt", true);
		dataInt(ref quiltNumber, "quiltNumber", true);
	}

	public void reset()
    {
        quiltExpanded = true;
		dict = new Dictionary<string, string> ();
		quiltExpanded = true;
		quiltNumber = 0;
	}

	public void loadOwners(ObjectOwnerCollection[] collections)
	{
		// changedOwners returns early while this is set, so calls made during loading don't
		// rebuild dict.
		loadingOwners = true;
		foreach (ObjectOwnerCollection collection in collections)
			collection.load (dict);
		loadingOwners = false;
	}

	public void changedOwners(ObjectOwnerCollection[] collections)
	{
		if (loadingOwners)
			return;
		
		dict = new Dictionary<string, string> ();
		foreach (ObjectOwnerCollection collection in collections)
			collection.save (ref dict);
		
		change ();
	}
}
