/*
 * Passes drop queries on to the DropArea of a Character found under baby, or of a Reference child
 * whose number matches reference. The target is looked up lazily and cached.
 */
using UnityEngine;

public class DropAreaBaby : DropArea
{
	public Transform baby;
	public int reference = -1;
	protected Character child;
	protected DropArea childCollider;

	/// <summary>
	/// With no Character yet, returns negative infinity so collections sort this area last.
	/// </summary>
	public override float priority {
		get {
			if (!child)
				child = baby.GetComponentInChildren<Character> ();
			if (!child)
				return float.NegativeInfinity;
			if (!childCollider) {
				childCollider = child.transform.GetComponent<DropArea> ();
			}
			return childCollider.priority;

		}
	}

	protected void Start ()
	{
		base.Start ();
		rescan ();
	}
		
	/// <summary>
	/// A matching Reference gets this transform stored in referenced, and an AreaSelector on this
	/// object is pointed at the resolved target.
	/// </summary>
	public override void rescan ()
	{
		if (!child)
			child = baby.GetComponentInChildren<Character> ();
		if (!child)
			return;
		Transform childTransform = child.transform;
		if (reference >= 0) {
			Reference[] references = baby.GetComponentsInChildren<Reference> ();
			foreach (Reference r in references)
				if (r.reference == reference) {
					childTransform = r.transform;
					r.referenced = this.transform;
					break;
				}
		}
		if (!childCollider)
			childCollider = childTransform.GetComponent<DropArea> ();
		if (childCollider) {
			AreaSelector selector = GetComponent<AreaSelector> ();
			if (selector != null)
				selector.target = childCollider.transform;
		}
		childCollider.rescan ();
	}
	
	/// <summary>
	/// Each overload retries rescan once when no target is cached, since the Character may appear
	/// later.
	/// </summary>
	public override DropArea drop (Vector2 point)
	{
		if (childCollider == null) {
			rescan ();
			if (childCollider == null)
				return null;
		}
		return childCollider.drop (point);
	}
	
	/// <summary>
	/// Type filter as in the base class (empty types accepts any), but the point test and further
	/// filters are left to the target.
	/// </summary>
	public override DropArea drop (Vector2 point, InputHighlighterButton.DraggingType type)
	{
		if (childCollider == null) {
			rescan ();
			if (childCollider == null)
				return null;
		}
		foreach (InputHighlighterButton.DraggingType thisType in types) {
			if (thisType == type) {
				return childCollider.drop (point, type);
			}
		}
		if (types.Length == 0) {
			return childCollider.drop (point, type);
		}
		return null;
	}
	
	/// <summary>
	/// This area's own slotProperties are not consulted; the target applies its own property check.
	/// </summary>
	public override DropArea drop (Vector2 point, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
	{
		if (childCollider == null) {
			rescan ();
			if (childCollider == null)
				return null;
		}
		foreach (InputHighlighterButton.DraggingType thisType in types) {
			if (thisType == type) {
				return childCollider.drop (point, type, properties);
			}
		}
		if (types.Length == 0) {
			return childCollider.drop (point, type, properties);
		}
		return null;
	}
}
