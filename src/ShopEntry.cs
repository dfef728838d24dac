/*
 * Holds one shop item's store ids and exposes them by position, preferring the Android id, then
 * the iOS id, then the GameObject name.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ShopEntry : MonoBehaviour, IEnumerable, IEnumerable<string>
{
	public string index;

	public string iOSId;

	public string androidId;

	public string[] extraIOSIds;

	public string[] extraAndroidIds;
	
	public bool consumable;
	
	public string title;
	
	public string price;
	
	public string currencyCode;

    /// <summary>
    /// Lists ids 0 through the longer extras array's length; with 2 iOS extras and 1 Android extra
    /// it yields ids 0, 1 and 2, where 2 comes from the iOS extras.
    /// </summary>
    IEnumerator<string> IEnumerable<string>.GetEnumerator()
	{
		for(int i = 0; i < Mathf.Max(extraIOSIds.Length, extraAndroidIds.Length) + 1; ++ i)
		{
			yield return getId(i);
		}
	}
		
	IEnumerator IEnumerable.GetEnumerator()
	{
		for(int i = 0; i < Mathf.Min(extraIOSIds.Length, extraAndroidIds.Length) + 1; ++ i)
		{
			yield return getId(i);
		}
	}
	
	protected string selectId(string id1, string id2)
	{
		if(id1 == string.Empty)
		{
			return id2;
		}
		
		return id1;
	}
	
	protected string resolveId(int i, string e0, string[] es)
	{
		if(i == 0)
		{
			return e0;
		}

		// Past the extras it yields empty, so selectId falls through to the other platform or the
		// name.
		if(i > es.Length)
		{
			return string.Empty;
		}

		return es[i - 1];
	}
	
	protected string resolveIOS(int i)
	{	
		return resolveId(i, iOSId, extraIOSIds);
	}
	
	protected string resolveAndroid(int i)
	{
		return resolveId(i, androidId, extraAndroidIds);
	}

	public string id
	{
        get
		{
            return getId(0);
		}
	}

    public string getId(int i)
	{
		string tid = selectId(resolveAndroid(i), resolveIOS(i)); 
		return selectId(tid, name);
	}
	
	/// <summary>
	/// Falls back to the GameObject name when index is empty.
	/// </summary>
	public string normalIndex
	{
		get {
			if(index == string.Empty)
			{
				return name;
			}
			
			return index;
		}
	}
}
