/*
 * Animates a FullscreenFade factor over fadeTime seconds during a scene swap, from 1 to 0 on
 * fade-in and from 0 to 1 on fade-out, unless the flag for that direction is off.
 */
using UnityEngine;
using System.Collections;

public class FadeScene : SwapSceneAction {
	public int skipFrames = 0;
	public FullscreenFade fadeEffect;
	public bool fadeInFadeIn = true;
	public bool fadeInFadeOut = true;
	public float fadeTime = 2;
	
	public override IEnumerator fade(bool isFadeIn) {
		if ((isFadeIn && !fadeInFadeIn) || (!isFadeIn && !fadeInFadeOut)) {
			yield return null;
		} else {
			if (isFadeIn) {
				fadeEffect.factor = 1;
			}

			for(int i=0;i<skipFrames;i++) {
				yield return 1;
			}

			float baseTime = Time.time;
			do {
				yield return 1;
				// With fadeTime 2 and 0.5 s elapsed, fade-out sets 0.25 and fade-in sets 0.75; the
				// loop stops one frame after fadeTime has passed, leaving the clamped end value.
				float factor = (Time.time - baseTime) / fadeTime;
				if (isFadeIn) {
					factor = 1 - factor;
				}
				factor = Mathf.Clamp(factor, 0, 1);
				fadeEffect.factor = factor;
			} while(Time.time - baseTime <= fadeTime);
		}
		
		if (isFadeIn) {
			BroadcastMessage("sceneCompletelyShowed", SendMessageOptions.DontRequireReceiver);
		}
	}
}
