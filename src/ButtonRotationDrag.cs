/*
 * Area action that forwards act() to the linked ButtonRotation's drag mode, typed as Observe.
 */
using UnityEngine;

public class ButtonRotationDrag : AreaActionBase
{
	public ButtonRotation rotation;

	public override InputHighlighterButton.DraggingType type 
	{
		get { return InputHighlighterButton.DraggingType.Observe; }
	}

	public override void act()
	{
		rotation.doDragAction();
	}
}
