/*
 * Initializing this game passes the Resources prefab named by rockingChair to RockingChairAction
 * and plays the linked animation.
 */
using UnityEngine;

public class RockingChair : Game {
    public PlayAnimation playAnimation;
    public RockingChairAction rockingChairAction;
    public string rockingChair;
    
    public override void init (SlotPositioningGames slotPositioning) {
        rockingChairAction.setup(Resources.Load<GameObject>(rockingChair));
        playAnimation.act();
    }
}
