/*
 * Base for drop targets. Each subclass tests a screen point and returns the area that accepted it,
 * or null. Overloads stack filters: every given property must appear in slotProperties, then the
 * type must match, then the point test runs. priority lets collections order their areas.
 */
using UnityEngine;
using System;
using System.Linq;

public abstract class DropArea : MonoBehaviour
{
	public InputHighlighterButton.DraggingType[] types;
	public SlotObject.Property[] slotProperties;


	public abstract float priority {
		get;
	}
	
	public abstract DropArea drop (Vector2 point);
	
	public virtual DropArea drop (Vector2 point, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
	{
		foreach (SlotObject.Property property in properties) {
			bool found = false;
			foreach (SlotObject.Property sp in slotProperties) {
				if (sp == property) {
					found = true;
					break;
				}
			}
			if (!found)
				return null;
		}
		return drop (point, type);
	}
	
	public virtual DropArea drop (Vector2 point, InputHighlighterButton.DraggingType type)
	{
		// An empty types array accepts every dragging type.
		if (types.Length == 0 || types.Contains (type))
			return drop (point);
		else
			return null;
	}
	
	public virtual void rescan ()
	{
	}
	
	protected void Start ()
	{
	}
}
