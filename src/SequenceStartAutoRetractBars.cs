/*
 * Sequence step that starts auto-retract on each bar. It first expands the bar instantly when
 * alwaysStartExpanded is set or the game data has neither an account nor a tutorial.
 */
using UnityEngine;
using System.Collections;

public class SequenceStartAutoRetractBars : SequenceAction {
	public BarDragInfo[] bars;
	public string gameDataString = "game";
	public bool alwaysStartExpanded = true;

	public override IEnumerator act(SwapScene scene) {
		GameData gameData = scene.data [gameDataString].data as GameData;
		foreach (BarDragInfo bar in bars) {
			if (alwaysStartExpanded || (!gameData.withAccount && !gameData.withTutorial))
				bar.instantExpansion (true);
			bar.startAutoRetract ();
		}
		yield break;
	}
}
