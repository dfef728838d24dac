/*
 * Scales local y by the screen aspect (1920×1080 multiplies it by about 1.78), then broadcasts
 * generateRectMessage.
 */
using UnityEngine;

public class ResizeGUITexture : MonoBehaviour {
	
	protected void Start() {
		Vector3 lscale = transform.localScale;
		lscale.y *= (float) Screen.width / (float) Screen.height;
		transform.localScale = lscale;
		BroadcastMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
	}
}
