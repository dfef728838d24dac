/*
 * Tracks a dragged button over drop areas that the bar looks up from the button's position, this
 * button's type and its properties. While dragging, it highlights the area under the button
 * through its AreaSelector, but only if that selector lists this type. It also tells an
 * AreaActionDispatcher with partial actions when the button enters or leaves the area. On release,
 * the highlight is cleared and the area under the button receives the full action. The two
 * handlers share oldArea, the area from the previous drag message.
 */
using UnityEngine;
using System;

public class InputHighlighterButton: MonoBehaviour
{
	public enum DraggingType
	{
		Observe,
		Object,
		Use,
		Food,
		Dress,
		SlotRoom,
		SlotAccessories,
		Wash,
		Other,
		Water,
		HighChair,
		Illness
	};

	public DraggingType type;
	public BarDragInfo bar;
	public SlotObject.Property[] properties;

	protected DropArea oldArea;
	protected ObjectViewer viewer;

	protected void Start()
	{
		viewer = GetComponent<ObjectViewer>();
	}

	/// <summary>
	/// Does nothing if the area, its selector or its enabled flag is missing, or if the selector's
	/// highlightTypes lack this type.
	/// </summary>
	protected void selectArea(DropArea area, bool sel)
	{
		if (area == null) return;

		AreaSelector selector = area.GetComponent<AreaSelector>();

		if (selector == null) return;

		if (!selector.enabled) return;

		foreach(InputHighlighterButton.DraggingType t in selector.highlightTypes)
		{
			if (t == type)
			{
				selector.selectArea(sel);
				return;
			}
		}
	}

	/// <summary>
	/// Drop handler: both the previous and the current areas are unhighlighted before acting.
	/// </summary>
	protected void ButtonDragged(MyButton.DragInfo info)
	{
		DropArea area = bar.getArea(info.button.GetComponent<MyButton>().position, type, properties);

		selectArea(oldArea, false);
		selectArea(area, false);

		if (area != oldArea)
		{
			if (oldArea != null)
			{
				AreaActionDispatcher dispatcher = oldArea.GetComponent<AreaActionDispatcher>();
				if (dispatcher != null)
				{
					dispatcher.dispatchPartialAction(type, false);
				}
			}
		}
		// Cleared so the next drag starts without a previous area.
		oldArea = null;

		if (area != null)
		{
			AreaActionDispatcher dispatcher = area.GetComponent<AreaActionDispatcher>();

			if (dispatcher != null)
			{
				dispatcher.dispatchAction(type);
			}

			if (viewer != null)
			{
				// Set only when the drop landed on an area.
				viewer.draggableStatus = false;
			}
		}
	}

	protected void ButtonContinueDragging(MyButton.DragInfo info)
	{
		DropArea area = bar.getArea(info.button.GetComponent<MyButton>().position, type, properties);

		selectArea(oldArea, false);
		selectArea(area, true);

		// Partial actions fire only on a change of area: leaving sends false to the old area and
		// entering sends true to the new one.
		if (area != oldArea)
		{
			if (oldArea != null)
			{
				AreaActionDispatcher dispatcher = oldArea.GetComponent<AreaActionDispatcher>();
				if (dispatcher != null)
				{
					dispatcher.dispatchPartialAction(type, false);
				}
			}

			if (area != null)
			{
				AreaActionDispatcher dispatcher = area.GetComponent<AreaActionDispatcher>();

				if (dispatcher != null)
				{
					dispatcher.dispatchPartialAction(type, true);
				}
			}
		}
			
		
		oldArea = area;
	}
}
