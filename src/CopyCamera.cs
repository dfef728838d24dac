/*
 * Mirrors another camera's projection onto this object's camera: field of view, clip planes,
 * orthographic mode and size, aspect and viewport rect. It copies them once in Awake and again
 * every frame in LateUpdate.
 */
using UnityEngine;

public class CopyCamera : MonoBehaviour {
	public Camera cameraToCopy;

	protected void Awake () {
		LateUpdate ();
	}

	void LateUpdate () {
		GetComponent<Camera>().fieldOfView = cameraToCopy.fieldOfView;
		GetComponent<Camera>().nearClipPlane = cameraToCopy.nearClipPlane;
		GetComponent<Camera>().farClipPlane = cameraToCopy.farClipPlane;
		GetComponent<Camera>().orthographicSize = cameraToCopy.orthographicSize;
		GetComponent<Camera>().orthographic = cameraToCopy.orthographic;
		GetComponent<Camera>().aspect = cameraToCopy.aspect;
		GetComponent<Camera>().rect = cameraToCopy.rect;
	}
}
