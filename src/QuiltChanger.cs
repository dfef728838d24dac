/*
 * Starting this game applies the object's quilt number to the QuiltManager, then removes the
 * object from its slot positioning.
 */
using UnityEngine;

public class QuiltChanger : Game {
    public QuiltManager quiltManager;
    
    protected ObjectViewerInfo info;
    
    protected void Awake () {
        info = GetComponent<ObjectViewerInfo>();
    }
    
    public override void start (SlotPositioningGames slotPositioning) {
        quiltManager.quilt = info.quiltNumber;
        slotPositioning.removeObject();
    }
}
