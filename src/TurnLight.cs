/*
 * Toggles the lighted flag on child and forces it to refresh, whether the call comes as an area
 * action or through the sprite trigger interface.
 */
using UnityEngine;

public class TurnLight : AreaActionBase, TriggerActionSprite.Act {
	public GenerateChildren child;
	public ButtonDragInput button;
	public BarDragInfo bar;
	
	//BarDragInput type
	public override InputHighlighterButton.DraggingType type { get { return InputHighlighterButton.DraggingType.Use; } }

	//AreaActionBase
	public override void act ()
	{
		child.lighted = !child.lighted;
		child.forceUpdate = true;
	}

	//TriggerActionSprite.Act
	void TriggerActionSprite.Act.act()
	{
		act ();
	}
}
