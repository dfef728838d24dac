/*
 * Groups descendant drop areas, or a fixed overrideAreas list, and asks them in descending
 * priority order. The first one that accepts wins, and with returnSelf the collection reports
 * itself instead. Null entries, the collection itself and disabled or inactive areas are skipped.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

public class DropAreaCollection : DropArea
{
	protected DropArea[] areas;
	public DropArea[] overrideAreas;
	public bool useOverriding;
	public float priorityValue;
	public bool returnSelf;	
	public bool ignoreProperties;
	public bool rescanAfterOneFrameAtStart;
	
	public override float priority {
		get {
			return priorityValue;
		}
	}

	/// <summary>
	/// With rescanAfterOneFrameAtStart set, Start also rescans every found area; otherwise it only
	/// rebuilds the list.
	/// </summary>
	protected void Start ()
	{
		base.Start ();
		if (rescanAfterOneFrameAtStart){
			rescan ();
		}
		else
			rescanAreas ();
	}
	
	/// <summary>
	/// Depth-first walk that skips the root's own components. A nested DropAreaCollection is
	/// yielded itself, but its descendants are not, so each collection owns its own subtree.
	/// </summary>
	protected IEnumerator getAreas (Transform t, bool first = true)
	{
		if (!first) {
			DropArea[] areas = t.GetComponents<DropArea> ();
			foreach (DropArea area in areas)
				yield return area;
			if (t.GetComponent<DropAreaCollection> () != null)
				yield break;
		}
		foreach (Transform child in t) {
			IEnumerator currentAreas = getAreas (child, false);
			while (currentAreas.MoveNext()) {
				yield return currentAreas.Current;
			}
		}
	}

	public override void rescan ()
	{
		rescanAreas ();
		foreach (DropArea area in areas) {
			area.rescan();
		}
	}
	
	public void rescanAreas ()
	{
		if (useOverriding) {
			areas = overrideAreas;
		} else {
			List<DropArea> tempAreas = new List<DropArea> ();
			IEnumerator e = getAreas (transform);
			while (e.MoveNext ()) {
				tempAreas.Add ((DropArea)e.Current);
			}
			areas = tempAreas.ToArray ();
		}
		// Negated comparison sorts highest priority first: 1, 5, 3 becomes 5, 3, 1.
		Array.Sort<DropArea> (areas, delegate(DropArea d1,DropArea d2) {return -d1.priority.CompareTo (d2.priority);});
	}
	
	public override DropArea drop (Vector2 point)
	{
		foreach (DropArea collider in areas) {
			if (collider != null && collider != this && collider.enabled && collider.gameObject.activeSelf) {
				DropArea res = collider.drop (point);
				if (res != null)
					return returnSelf ? this : res;
			}
		}
		return null;
	}
	
	/// <summary>
	/// This collection's own types are checked before any child is asked.
	/// </summary>
	public override DropArea drop (Vector2 point, InputHighlighterButton.DraggingType type)
	{
		bool typeAccepted = this.types.Length == 0;
		foreach (InputHighlighterButton.DraggingType thisType in this.types) {
			if (thisType == type) {
				typeAccepted = true;
				break;
			}
		}
		if (!typeAccepted)
			return null;
		foreach (DropArea collider in areas) {
			if (collider != null && collider != this && collider.enabled && collider.gameObject.activeSelf) {
				DropArea res = collider.drop (point, type);
				if (res != null)
					return returnSelf ? this : res;
			}
		}
		return null;
	}
	
	/// <summary>
	/// ignoreProperties drops the property filter and uses the type overload; otherwise children
	/// apply both filters themselves.
	/// </summary>
	public override DropArea drop (Vector2 point, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
	{
		if (ignoreProperties)
			return drop (point,type);
		foreach (DropArea collider in areas) {
			if (collider != null && collider != this && collider.enabled && collider.gameObject.activeSelf) {
				DropArea res = collider.drop (point, type, properties);
				if (res != null)
					return returnSelf ? this : res;
			}
		}
		return null;
	}
}
