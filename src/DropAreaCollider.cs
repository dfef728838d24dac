/*
 * Accepts a drop when a ray from the camera through the screen point hits its collider. The camera
 * defaults to Camera.main, and the collider comes from this object or a child.
 */
using UnityEngine;


public class DropAreaCollider : DropArea
{
	public Collider colliderObject;
	public Camera cam;
	public float priorityValue;
	
	public override float priority {
		get {
			return priorityValue;
		}
	}
	
	public override DropArea drop (Vector2 point)
	{
		if (cam == null)
			cam = Camera.main;
		if (colliderObject == null)
			colliderObject = GetComponent<Collider> ();
		if (colliderObject == null)
			colliderObject = GetComponentInChildren<Collider> ();
		Ray ray = cam.ScreenPointToRay (point);
		RaycastHit hit;
		if (colliderObject.Raycast (ray, out hit, Mathf.Infinity)) {
			return this;
		} else {
			return null;
		}
	}
}
