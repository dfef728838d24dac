/*
 * Empty virtual init, start and stop hooks for subclasses, each given a SlotPositioningGames.
 */
using UnityEngine;

public class Game : MonoBehaviour {

	public virtual void init (SlotPositioningGames slotPositioning) {
	}

	public virtual void start (SlotPositioningGames slotPositioning) {
	}

	public virtual void stop (SlotPositioningGames slotPositioning) {
	}
}
