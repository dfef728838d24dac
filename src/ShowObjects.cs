/*
 * Deactivates every direct child except obj, then activates obj, which need not be a child.
 */
using UnityEngine;

public class ShowObjects : MonoBehaviour {
	public void showOnly(GameObject obj) {
		int id = obj.GetInstanceID ();
		foreach (Transform t in transform) {
			if (id != t.gameObject.GetInstanceID ())
				t.gameObject.SetActive (false);
		}
		obj.SetActive (true);
	}
}
