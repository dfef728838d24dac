/*
 * Sequence step that acts only when endTutorial is set. It then expands the quilt while the
 * tutorial is still on, or otherwise restores the room data's saved quilt state.
 */
using UnityEngine;
using System.Collections;

public class SequenceSetupQuilt : SequenceAction {
	public DragAnimation quilt;
	public Transform baby;
	public bool endTutorial;
	public string gameDataString = "game";
	public string roomDataString = "room";

	public override IEnumerator act(SwapScene scene) {
		if (endTutorial) {
			GameData game = scene.data [gameDataString].data as GameData;
			RoomData room = scene.data [roomDataString].data as RoomData;
			if (game.withTutorial)
				quilt.expand (true, false, -1f);
			else
				quilt.expand (room.quiltExpanded, false, -1f);
		}
		yield break;
	}
}
