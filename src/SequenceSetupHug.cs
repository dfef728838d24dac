/*
 * Sequence step that puts the hug baby to sleep and copies the stop-crying bounds, 3 and 30 by
 * default.
 */
using UnityEngine;
using System.Collections;

public class SequenceSetupHug : SequenceAction {
	public HugBaby hugBaby;
	public float minimumStopCrying = 3f;
	public float maximumStopCrying = 30f;

	public override IEnumerator act(SwapScene scene) {
		hugBaby.sleep = true;
		hugBaby.minimumStopCrying = minimumStopCrying;
		hugBaby.maximumStopCrying = maximumStopCrying;
		yield break;
	}
}
