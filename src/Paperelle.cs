/*
 * Duck set that occupies a bath slot. init places it in a random free slot and records itself
 * there. draggable blocks drags once every slot is taken. objectiveSetup completes the objective
 * only while it is current.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(AudioSource))]
public class Paperelle : Game, ObjectViewer.Draggable {
    public SlotPositioning[] slots;
    protected System.Random r = new System.Random();
    public Objective objective;

    public void objectiveSetup() {
        if(objective != null && objective.current) {
            objective.done = true;
        }
    }

    /// <summary>
    /// The ducks can be dragged out of the viewer only while a bath slot is free.
    /// </summary>
    public bool draggable() {
        return slots.Any(x => !x.withObject);
    }

    public override void init(SlotPositioningGames slotPositioning) {
        // Each free slot gets a random sort key, which shuffles them. With no free slot, init
        // returns and leaves slotPositioning unchanged.
        var freeSlots = slots.Where(x => !x.withObject)
            .OrderBy(x => r.Next(0, slots.Length))
            .ToArray();
        if(freeSlots.Length == 0)
            return;
        freeSlots[0].withObject = true;
        freeSlots[0].paperelle = this;
        slotPositioning.slotPositioningRoute = freeSlots[0];
    }
}
