/*
 * Divides local x and y by the parent's scale (0.5 under scale 2 gives 0.25), then broadcasts
 * generateRectMessage.
 */
using UnityEngine;

public class RepositionGUITexture : MonoBehaviour {
	
	protected void Start() {
		Vector3 l = transform.localPosition;
		Vector3 s = transform.parent.localScale;
		l.x /= s.x;
		l.y /= s.y;
		transform.localPosition = l;
		BroadcastMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
	}
}
