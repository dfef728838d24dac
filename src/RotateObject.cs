/*
 * Spins the object by eulerAngles degrees per second, starting from identity rotation each time it
 * is enabled.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
	
	public Vector3 eulerAngles = new Vector3(0, 10, 0);
	
	protected void OnEnable() {
		transform.localRotation = Quaternion.identity;
	}
	
	protected void Update() {
		transform.Rotate(eulerAngles * Time.deltaTime);
	}
}
