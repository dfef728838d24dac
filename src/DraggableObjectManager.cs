/*
 * Places draggable objects on the surface of boxCollider by raycasting from the camera and rejects
 * placements that overlap other registered objects, extra boxes or the walker. Draggables call
 * move while being dragged, and overlap checks use flattened rectangles of the box colliders.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public class DraggableObjectManager : MonoBehaviour {

	public int segments = 16;
	public BoxCollider boxCollider;
	public Camera camera;
	public WalkerInGame walker;
	public BoxCollider[] extraBoxes;

	public List<DraggableObject> objects { get; protected set; }

	protected void Awake()
	{
		if(camera == null)
		{
			camera = Camera.main;
		}
		objects = new List<DraggableObject>();
	}

	public List<InputObject> add(GameObject prefab, Transform reference)
	{
		GameObject instance = (GameObject) Instantiate(prefab, reference.position, reference.rotation);
		// The prefab's DraggableObject may sit on a child, so it is reparented under reference and
		// wired to this manager before being registered.
		DraggableObject draggable = instance.getChild<DraggableObject>();
		
		draggable.transform.parent = reference;
		draggable.setup(this);

		objects.Add(draggable);

		return instance.getChildren<InputObject>();
	}

	public void deleteAll()
	{
		foreach(DraggableObject obj in objects)
		{
			// Destroys the linked target when set, otherwise the object itself, then rebuilds the
			// list from the children still present, inactive ones included.
			DestroyImmediate((obj.target == null) ? obj.gameObject : obj.target);
		}
		objects = new List<DraggableObject>(GetComponentsInChildren<DraggableObject>(true));
	}

	public void move(DraggableObject obj, Vector2 position, DraggableObject exclude)
	{
		Vector3 world = obj.transform.position;
		Vector2 screen = (Vector2) camera.WorldToScreenPoint(world);
		// Candidates run from the requested position back toward the object's current screen
		// position, for example with 16 segments, i = 0 is the target and i = 15 lies 15/16 of the
		// way back.
		float step = 1.0f / segments;

		for (int i = 0; i < segments; i++)
		{
			Vector2 pos = Vector2.Lerp(position, screen, step * i);
			Ray ray = camera.ScreenPointToRay(pos);
			RaycastHit hit;
			// A candidate whose ray misses the surface is skipped, and the object is not moved for
			// it.
			if(!boxCollider.Raycast(ray, out hit, float.PositiveInfinity))
			{
				continue;
			}
			
			obj.transform.position = hit.point;

			// True means overlap, so the candidate is rejected and the next one, closer to the
			// start, is tried.
			if(testPosition(obj.collider, exclude))
			{
				continue;
			}
			
			return;
		}

		// No candidate was both on the surface and free of overlap, so the object returns to where
		// it started.
		obj.transform.position = world;
	}

	/// <summary>
	/// Returns true when collider intersects anything it must not touch, and the walker is checked
	/// only when an exclude is given.
	/// </summary>
	public bool testPosition(BoxCollider collider, DraggableObject exclude = null)
	{
		foreach(DraggableObject obj in objects)
		{
			if(obj == exclude)
			{
				continue;
			}

			if(testColliders(obj.collider, collider))
			{
				return true;
			}
		}

		foreach(BoxCollider box in extraBoxes)
		{
			if(testColliders(box, collider))
			{
				return true;
			}
		}
		if(walker && (exclude != null))
		{
			if(testColliders(walker.collider, collider))
			{
				return true;
			}
		}
		if(walker && (exclude != null))
		{
			if(testColliders(walker.flatCollider, collider.flat()))
			{
				return true;
			}
		}

		return false;
	}

	protected bool testColliders(BoxCollider a, BoxCollider b)
	{
		// A collider never counts as overlapping itself.
		if(a == b)
		{
			return false;
		}
		return Utilities.Utilities.intersectingRects(a.flat(), b.flat());
	}

	protected bool testColliders(RotableRect a, RotableRect b)
	{
		return Utilities.Utilities.intersectingRects(a, b);
	}

	public Vector2 correction(DraggableObject obj, Vector2 position)
	{
		return position - (Vector2) camera.WorldToScreenPoint(obj.transform.position);
	}
}
