/*
 * On fade-in, sends startDataSync with force up the parent chain, which reaches MySceneManager
 * once the scene sits under it.
 */
using UnityEngine;
using System.Collections;

public class StartStopAutoSyncInFade : SwapSceneAction {
	public bool force = true;

	protected override IEnumerator fadeIn() {
		SendMessageUpwards("startDataSync", force, SendMessageOptions.DontRequireReceiver);
		yield return null;
	}
}
