/*
 * Sets the object's world Z to the given order plus correction, keeping X and Y.
 */
using UnityEngine;

public class SetupOrder : MonoBehaviour {
	public float correction;

	public void setOrder(float o) {
		transform.position = new Vector3 (transform.position.x, transform.position.y, o + correction);
	}
}
