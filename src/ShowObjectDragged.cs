/*
 * Drag-area action for accessory slots: acting shows the target object and marks the wait step
 * terminated.
 */
using UnityEngine;

public class ShowObjectDragged : AreaActionBase {
    public GameObject target;
    
    public SequenceWait wait;
    
    public override InputHighlighterButton.DraggingType type {
        get {
	        return InputHighlighterButton.DraggingType.SlotAccessories;
        }
    }
    
    public override void act() {
        target.SetActive(true);
        wait.terminated = true;
    }
}
