/*
 * Accepts screen points inside a UI RectTransform, optionally clipped by areaRect, using the
 * parent Canvas's camera.
 */
using UnityEngine;


public class DropAreaRectTransform : DropArea
{
	public RectTransform rectTransform;
	public RectTransform areaRect;
	public override float priority {
		get {
			return priorityValue;
		}
	}
	
	public float priorityValue;
	
	protected Camera canvasCamera;
	
	/// <summary>
	/// worldCamera is null for an overlay canvas, and RectangleContainsScreenPoint treats a null
	/// camera as overlay space.
	/// </summary>
	protected void Awake(){
		canvasCamera = GetComponentInParent<Canvas> ().worldCamera;
	}
	
	public override DropArea drop (Vector2 point)
	{
		if (rectTransform == null)
			rectTransform = GetComponent<RectTransform> ();
		
		// A point outside areaRect is rejected even if it lies inside rectTransform.
		if (areaRect != null && !RectTransformUtility.RectangleContainsScreenPoint(areaRect, point, canvasCamera) )
		    return null;
		
		if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, point, canvasCamera))
			return this;
		else
			return null;
	}
}
