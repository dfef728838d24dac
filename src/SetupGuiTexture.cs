/*
 * Scales local y by screen width over height, then broadcasts generateRectMessage and after it
 * setupPushable to itself and its children.
 */
using UnityEngine;

public class SetupGuiTexture : MonoBehaviour {

	protected void Start() {
		Vector3 lscale = transform.localScale;
		lscale.y *= (float) Screen.width / (float) Screen.height;
		transform.localScale = lscale;
		BroadcastMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("setupPushable", SendMessageOptions.DontRequireReceiver);
	}
}
