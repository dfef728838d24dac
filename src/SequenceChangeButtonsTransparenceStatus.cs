/*
 * Sequence step that applies one skipTransparence value to every listed button, then waits a
 * frame.
 */
using UnityEngine;
using System.Collections;

public class SequenceChangeButtonsTransparenceStatus : SequenceAction {
	public MyButton[] buttons;
	public bool skipTransparence;

	public override IEnumerator act(SwapScene scene) {
		foreach (MyButton b in buttons)
			b.skipTransparence = skipTransparence;
		yield return null;
	}
}
