/*
 * Accepts points inside rect, which must use the same coordinates as the points passed in.
 */
using System;
using UnityEngine;


public class DropAreaRect : DropArea
{
	public Rect rect;
	public override float priority {
		get {
			return priorityValue;
		}
	}
	
	public float priorityValue;
	
	public override DropArea drop (Vector2 point)
	{
		return rect.Contains (point) ? this : null;
	}
}
