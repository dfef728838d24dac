/*
 * Finds the first child Reference, inactive ones included, whose number matches this component's
 * reference, and gives its SlotPositioningGames the configured viewer.
 */
using UnityEngine;

public class slotPositioningOperation : GenerateChildrenOperation {
	public ObjectViewer viewer;
	public ButtonDragInput button;
	public BarDragInfo bar;

	public int reference;

	public override void operate ()
	{
		Reference reference = null;
		foreach(Reference r in GetComponentsInChildren<Reference>(true))
		{
			if(r.reference==this.reference)
			{
				reference = r;
				break;
			}
		}

		SlotPositioningGames games = reference.GetComponent<SlotPositioningGames>();

		games.viewer = viewer;

	}
}
